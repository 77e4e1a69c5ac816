/*
 * Stores the position passed to SetExit in a public field.
 */
using UnityEngine;

public class TeleportToPastBehaviour : MonoBehaviour
{
    public Vector3 exitPosition;

    public void SetExit(Vector3 position)
    {
        exitPosition = position;
    }
}
