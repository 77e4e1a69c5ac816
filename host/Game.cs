using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The Unity player's part: launches the game (scene 0, which loads scene 1), runs frames of
/// 1/30 s, turns commands into input and prints what the screen shows.
/// </summary>
public class Game
{
    public const float Frame = 1 / 30f;

    public Game(int? seed = null)
    {
        Player.Reset();
        foreach (FieldInfo f in typeof(StaticVars).GetFields())
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        if (seed is int s)
            UnityEngine.Random.InitState(s);
        Scenes.Register();
        Player.LoadScene(0);
        Run(Frame * 3);
    }

    public void Run(float seconds)
    {
        for (float t = 0; t < seconds - Frame / 2; t += Frame)
            Player.Step(Frame);
    }

    /// <summary>Runs one command and answers with the status line.</summary>
    public string Do(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "left":
            case "right":
                Input.PressKey(words[0] == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
                Run(Frame);
                Run(0.25f);
                break;
            case "tap":
                Input.PressMouse(new Vector3(words.Length > 1 && words[1] == "left" ? Screen.width / 4f : Screen.width * 3 / 4f, Screen.height / 2f, 0));
                Run(Frame);
                Run(0.25f);
                break;
            case "click":
                Click(words[1]);
                Run(Frame);
                break;
            case "status":
                break;
            default:
                return "unknown command: " + command;
        }
        return Status();
    }

    void Click(string button)
    {
        UIController ui = UIController.instance;
        switch (button)
        {
            case "play": ui.OnClickStartPlay(); break;
            case "levels": ui.ShowLevelPanel(); break;
            case "continue": ui.OnClickContinueAfterLevelUp(); break;
            case "settings": ui.OnClickAjustes(); break;
            case "back": ui.OnClickBackFromAjustes(); break;
            case "video": ui.OnClickStuckVideo(); break;
            case "novideo": ui.OnClick_CancelVideo(); break;
            case "forcelevel": HelperPanel.instance.OnClickPanel(); break;
            default: Console.WriteLine("no button " + button); break;
        }
    }

    public string Status()
    {
        var inv = CultureInfo.InvariantCulture;
        string line = string.Format(inv, "t={0:0.0} scene={1}", Time.time, Player.scene);
        GameController gc = GameController.instance;
        UIController ui = UIController.instance;
        if (Player.scene != 1 || !gc || !ui)
            return line;
        Vector3 p = PlayerBarBheaviour.instance.transform.position;
        var panels = typeof(UIController).GetFields()
            .Where(f => f.DeclaringType == typeof(UIController) && f.FieldType == typeof(GameObject) && f.GetValue(ui) is GameObject go && go && go.activeSelf)
            .Select(f => f.Name).ToList();
        if (AjustesManager.instance.panel.activeSelf)
            panels.Add("settings");
        if (HelperPanel.instance.panel.activeSelf)
            panels.Add("helperPanel");
        return line + string.Format(inv, " state={0} level={1} top=\"{2}\" bar=\"{3}\" quest={4}/{5} player=({6:0.##},{7:0.##}) lights={8} panels={9}",
            gc.state, gc.currentLevel, ui.superiorZoneAmountLabel.text, ui.progressBarLabel.text, gc.currentQuestValue,
            gc.targetQuestValue, p.x, p.y, gc.lights ? "on" : "off", string.Join(",", panels));
    }
}
