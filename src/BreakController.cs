using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The break after level-ups from level 3. Its end time is kept in PlayerPrefs "finishbreak", so a
/// relaunch during the break shows it again.
/// </summary>
public class BreakController : MonoBehaviour
{
    public static BreakController instance;
    public int breakSeconds = 300;
    public Text timeLeftLabel;

    void Awake()
    {
        instance = this;
    }

    public void InitializeStuck(bool show)
    {
        PlayerPrefs.SetString("finishbreak", DateTime.UtcNow.AddSeconds(breakSeconds).Ticks.ToString());
        if (show)
        {
            Config();
        }
    }

    /// <summary>
    /// Schedules the push that tells the player the break is over, then shows the break.
    /// </summary>
    public void OnGetBreak()
    {
        OneSignalController.instance.PostNotification(SecondsLeft());
        Config();
    }

    public void Config()
    {
        StartCoroutine(CountDown());
    }

    private int SecondsLeft()
    {
        var end = new DateTime(long.Parse(PlayerPrefs.GetString("finishbreak")), DateTimeKind.Utc);
        return (int)Math.Ceiling((end - DateTime.UtcNow).TotalSeconds);
    }

    private IEnumerator CountDown()
    {
        int left = SecondsLeft();
        if (left > 0)
        {
            UIController.instance.breakPanel.SetActive(true);
        }
        while (left > 0)
        {
            timeLeftLabel.text = TimeSpan.FromSeconds(left).ToString(@"mm\:ss");
            yield return new WaitForSeconds(1);
            left--;
        }
        PlayerPrefs.DeleteKey("finishbreak");
        UIController.instance.breakPanel.SetActive(false);
        UIController.instance.ShowMenu();
    }
}
