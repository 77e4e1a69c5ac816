using UnityEngine;

/// <summary>
/// Follows the player up and asks for the next zone whenever the player comes within a zone's
/// height of the top of the tower.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public static CameraMovement instance;
    public Vector3 offset;

    void Awake()
    {
        instance = this;
    }

    public void CenterCamera()
    {
        transform.position = new Vector3(0, PlayerBarBheaviour.instance.startHole.y, 0) + offset;
    }

    void Update()
    {
        float playerY = PlayerBarBheaviour.instance.transform.position.y;
        if (playerY + offset.y > transform.position.y)
        {
            transform.position = new Vector3(transform.position.x, playerY + offset.y, transform.position.z);
        }

        SceneGenerator generator = SceneGenerator.instance;
        if (generator.height > 0 && playerY > generator.height - generator.zones[generator.lastZoneID].ids.Count)
        {
            generator.CreateZoneForGame(-1, true);
        }
    }
}
