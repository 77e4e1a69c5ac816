using UnityEngine;

/// <summary>
/// The light-off artifact. It places the switch that turns the light back on at the zone's
/// LIGHT_ON hole.
/// </summary>
public class SwitchBehaviour : MonoBehaviour
{
    public Vector3 turnOnPosition;

    public void SetTurnOnPosition(Vector3 position)
    {
        turnOnPosition = position;
    }

    public void CreateSwitchOnArtifact()
    {
        GameObject switchOn = Instantiate(SceneGenerator.instance.switchOnPrefab, turnOnPosition, SceneGenerator.instance.switchOnPrefab.transform.rotation);
        switchOn.GetComponent<SwitchOnBehaviour>().helper.gameObject.SetActive(GameController.instance.currentQuest.type == QuestType.SWITCH_LIGHT);
    }
}
