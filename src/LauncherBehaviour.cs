/*
 * Spawns pooled balls at this object's x and y, at a fixed depth, and pushes each one sideways in
 * a direction rolled when the object is enabled.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LauncherBehaviour : MonoBehaviour
{
    public GameObject ballPrefab;
    public bool right;

    private void OnEnable()
    {
        if (UnityEngine.Random.value > 0.5f)
        {
            right = true;
        }
        else
        {
            right = false;
        }
    }

    public void Launch()
    {
        PoolData pd = FenberioPool.instance.Spawn(PoolItemType.BALL, new Vector3(transform.position.x, transform.position.y, -0.8f), ballPrefab.transform.rotation);
        // Pooled balls can keep old velocity, so it is cleared before the impulse.
        pd.GetComponent<Rigidbody>().velocity = Vector3.zero;
        pd.GetComponent<Rigidbody>().isKinematic = false;
        pd.GetComponent<Rigidbody>().AddForce(right ? Vector3.right * 1f : Vector3.left * 1f, ForceMode.Impulse);
    }
}
