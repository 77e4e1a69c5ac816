using UnityEngine;

/// <summary>
/// The settings panel and the sound setting.
/// </summary>
public class AjustesManager : MonoBehaviour
{
    public static AjustesManager instance;
    public bool soundEnabled = true;
    public GameObject panel;

    void Awake()
    {
        instance = this;
    }

    public void Show()
    {
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }
}
