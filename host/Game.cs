/*
 * Drives the game without a screen, one command at a time. The constructor clears the static
 * state, seeds randomness if asked, registers the scenes, loads scene 0 and runs three frames. Run
 * advances time in fixed 1/30 s steps through Player.Step. Do turns a command into a key press, a
 * tap, a button handler or plain waiting, runs the frames that let it act, and answers with
 * Status. Status reads the scene-1 singletons and the UI's active panels, so it only has game data
 * once the constructor has run and scene 1 is up.
 */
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
        // Static fields outlive scene loads, so each one is reset by reflection: value types get
        // their default (0, false) and reference types get null. This makes a second Game in one
        // process start like a fresh launch.
        foreach (FieldInfo f in typeof(StaticVars).GetFields())
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        if (seed is int s)
            UnityEngine.Random.InitState(s);
        Scenes.Register();
        Player.LoadScene(0);
        // Three steps of 1/30 s, which is 0.1 s, give scene 0 time to run.
        Run(Frame * 3);
    }

    public void Run(float seconds)
    {
        // Half a frame is taken off the limit so that float drift in t cannot add a step, and
        // seconds round to whole frames. For example, 1 gives 30 steps, and 0 or a negative value
        // gives none.
        for (float t = 0; t < seconds - Frame / 2; t += Frame)
            Player.Step(Frame);
    }

    /// <summary>Runs one command and answers with the status line.</summary>
    public string Do(string command)
    {
        // Every command needs at least one word, or words[0] throws. Program trims each line and
        // skips blank ones.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same in every locale. A missing or
                // unreadable number returns the usage text and runs no frames.
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "usage: wait SECONDS";
                Run(seconds);
                break;
            case "left":
            case "right":
                // The key press gets one frame of its own, then a quarter second more runs before
                // the status is read.
                Input.PressKey(words[0] == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
                Run(Frame);
                Run(0.25f);
                break;
            case "tap":
                // Only "tap left" taps at a quarter of the width. Every other form taps at three
                // quarters, so on an 800-wide screen x is 200 or 600, and y is half the height.
                Input.PressMouse(new Vector3(words.Length > 1 && words[1] == "left" ? Screen.width / 4f : Screen.width * 3 / 4f, Screen.height / 2f, 0));
                Run(Frame);
                Run(0.25f);
                break;
            case "click":
                if (words.Length < 2)
                    return "usage: click NAME";
                string refused = Click(words[1]);
                // A refused click returns its reason in place of the status, and no frame runs.
                if (refused != null)
                    return refused;
                Run(Frame);
                break;
            case "status":
                break;
            default:
                return "unknown command: " + command;
        }
        return Status();
    }

    /// <summary>Presses a button only while it is on screen, as a touch would; else answers why not.</summary>
    string Click(string button)
    {
        UIController ui = UIController.instance;
        // The menu buttons count as shown only while the menu panel is active and neither loading
        // panel covers it.
        bool menu = ui.menuPanel.activeSelf && !ui.loadingPanelBackground.gameObject.activeSelf && !ui.loadingPanelOnReset.gameObject.activeSelf;
        // The table is built on each call, so every button's visibility reflects the panels at
        // this moment.
        var buttons = new Dictionary<string, (bool shown, Action press)>
        {
            ["play"] = (menu, ui.OnClickStartPlay),
            ["levels"] = (menu, ui.ShowLevelPanel),
            ["settings"] = (menu, ui.OnClickAjustes),
            ["continue"] = (ui.newLevelPanel.activeSelf, ui.OnClickContinueAfterLevelUp),
            ["back"] = (AjustesManager.instance.panel.activeSelf, ui.OnClickBackFromAjustes),
            ["video"] = (ui.stuckPanel.activeSelf, ui.OnClickStuckVideo),
            ["novideo"] = (ui.stuckPanel.activeSelf, ui.OnClick_CancelVideo),
            ["forcelevel"] = (ui.devPanel.activeSelf, HelperPanel.instance.OnClickPanel),
        };
        if (!buttons.TryGetValue(button, out var b))
            return "no button " + button;
        if (!b.shown)
            return "not on screen: " + button;
        // The handler is called directly, as the UI would call it on a touch.
        b.press();
        return null;
    }

    public string Status()
    {
        var inv = CultureInfo.InvariantCulture;
        string line = string.Format(inv, "t={0:0.0} scene={1}", Time.time, Player.scene);
        GameController gc = GameController.instance;
        UIController ui = UIController.instance;
        // The Unity boolean test treats destroyed controllers like null. Outside scene 1, only
        // time and scene are reported.
        if (Player.scene != 1 || !gc || !ui)
            return line;
        Vector3 p = PlayerBarBheaviour.instance.transform.position;
        // Only UIController's own GameObject fields are listed, and only those whose object exists
        // and is active itself. Panels held by other components are added by hand below.
        var panels = typeof(UIController).GetFields()
            .Where(f => f.DeclaringType == typeof(UIController) && f.FieldType == typeof(GameObject) && f.GetValue(ui) is GameObject go && go && go.activeSelf)
            .Select(f => f.Name).ToList();
        if (AjustesManager.instance.panel.activeSelf)
            panels.Add("settings");
        if (HelperPanel.instance.panel.activeSelf)
            panels.Add("helperPanel");
        // Numbers use the invariant culture. Player coordinates show up to two decimals, so 1.5
        // prints "1.5" and 2 prints "2".
        return line + string.Format(inv, " state={0} level={1} top=\"{2}\" bar=\"{3}\" quest={4}/{5} player=({6:0.##},{7:0.##}) lights={8} panels={9}",
            gc.state, gc.currentLevel, ui.superiorZoneAmountLabel.text, ui.progressBarLabel.text, gc.currentQuestValue,
            gc.targetQuestValue, p.x, p.y, gc.lights ? "on" : "off", string.Join(",", panels));
    }
}
