using UnityEngine;

/// <summary>
/// The switch that turns the light back on; touching it calls GameController.OnSwitch.
/// </summary>
public class SwitchOnBehaviour : MonoBehaviour
{
    public Transform helper;
}
