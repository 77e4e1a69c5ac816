using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists across scene loads and reuses spawned objects. prefabs holds one prefab per
/// PoolItemType, indexed by the type.
/// </summary>
public class FenberioPool : MonoBehaviour
{
    public static FenberioPool instance;
    public List<GameObject> prefabs;
    private List<PoolData> items = new List<PoolData>();

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Reuses an idle object of that type, or copies the prefab, then places and activates it.
    /// </summary>
    public PoolData Spawn(PoolItemType type, Vector3 position, Quaternion rotation)
    {
        PoolData pd = items.Find(p => p.type == type && !p.inUse);
        if (pd == null)
        {
            pd = Instantiate(prefabs[(int)type], transform).GetComponent<PoolData>();
            pd.type = type;
            items.Add(pd);
        }
        pd.inUse = true;
        pd.transform.position = position;
        pd.transform.rotation = rotation;
        pd.gameObject.SetActive(true);
        return pd;
    }

    public void Recycle(PoolData pd)
    {
        pd.inUse = false;
        pd.gameObject.SetActive(false);
    }

    public void RecycleAll()
    {
        foreach (PoolData pd in items)
        {
            Recycle(pd);
        }
    }
}
