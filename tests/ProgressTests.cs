/*
 * Drives whole runs through the harness to check what follows the end of a run. The cases are a
 * loss on time or a wall, a completed quest, the XP fill and level-ups, the break after a
 * level-up, the stuck panel and its video, the tutorial, the menu panels, the level-up screenshot
 * and the reports. Lose and CompleteWithACoin are the shared endings. Tests then let the timed
 * panels play out with game.Run and read labels, PlayerPrefs, StaticVars, OneSignal and the
 * reports collected per path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : Harness
{
    /// <summary>A first move, so the run is on, then a wall contact.</summary>
    void Lose()
    {
        // A wall contact before the first move does not lose (the state stays WAITING_TO_PLAY), so
        // a move in the current hole's upRight direction comes first.
        game.Do(Gc.currentHole.data.upRight ? "right" : "left");
        var wall = All<PieceBehaviour>().First(p => p.tag == "wall");
        Bar.gameObject.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
    }

    void CompleteWithACoin()
    {
        // Relies on zone 3 holding a coin hole, or Hole throws; with a quest target of 1, that one
        // coin completes the quest.
        Sg.CreateZoneForGame(3);
        StepOnto(Hole(h => h.pickup == PickUpType.COIN));
    }

    [Fact]
    public void RunningOutOfTimeLosesTheRunReportsItAndReloads()
    {
        Play();
        // Kept to show that losing reloads: a new GameController.instance replaces this one.
        var first = Gc;
        game.Do(Gc.currentHole.data.upRight ? "right" : "left");
        // 35 s after the first move the timer has run out; every loss here sends a report of type
        // 0.
        game.Run(35);
        Assert.Equal(1, StaticVars.tries);
        Assert.Equal("0", Reports("reportdata").Single().fields["type"]);
        Assert.NotSame(first, Gc);
        Assert.Equal(gameState.MENU, Gc.state);
    }

    [Fact]
    public void AWallContactLosesOnlyWhilePlaying()
    {
        Play();
        var wall = All<PieceBehaviour>().First(p => p.tag == "wall").GetComponent<Collider>();
        Bar.gameObject.SendMessage("OnTriggerEnter", wall);
        Assert.Equal(gameState.WAITING_TO_PLAY, Gc.state);
        Lose();
        Assert.Equal(gameState.MENU, Gc.state);
        Assert.Equal("0", Reports("reportdata").Single().fields["type"]);
        Assert.False(Bar.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void AfterALostRunTheXpPanelShowsCoinsAndCheckpointsThenTheMenu()
    {
        Play();
        Sg.CreateZoneForGame(3);
        StepOnto(Hole(h => h.pickup == PickUpType.COIN));
        Gc.OnTakenCheckpoint(5);
        Lose();
        game.Run(3);
        Assert.True(Ui.expPanel.activeSelf);
        // Worked numbers: the coin gives 5, checkpoint 5 gives 10 and the unfinished quest 0, so
        // the total is 15 with no multiplier, and 15 is saved once the menu returns.
        Assert.Equal("5<size=70>XP</size>", Ui.collectedExpLabel.text);
        Assert.Equal("10<size=70>XP</size>", Ui.collectedTimeExpLabel.text);
        Assert.Equal("0<size=70>XP</size>", Ui.missionExpLabel.text);
        Assert.Equal("15<size=100>XP</size>", Ui.totalExpLabel.text);
        Assert.Equal("Quest incomplete", Ui.resultQuestMessageLabel.text);
        Assert.False(Ui.multiplierText.gameObject.activeSelf);
        game.Run(2);
        Assert.False(Ui.expPanel.activeSelf);
        Assert.True(Ui.menuPanel.activeSelf);
        Assert.Equal(15, PlayerPrefs.GetInt("exp"));
    }

    [Fact]
    public void CompletingAQuestReportsResetsTriesReloadsAndAddsTheBonus()
    {
        Play(level: 6, target: 1);
        StaticVars.tries = 2;
        CompleteWithACoin();
        Assert.Equal("1", Reports("reportdata").Single().fields["type"]);
        Assert.Equal(0, StaticVars.tries);
        Assert.Equal(gameState.MENU, Gc.state);
        game.Run(3);
        // At level 6 the coin's 5 plus the quest's 150 makes 155, doubled by the X2 multiplier to
        // 310.
        Assert.Equal("150<size=70>XP</size>", Ui.missionExpLabel.text);
        Assert.Equal("310<size=100>XP</size>", Ui.totalExpLabel.text);
        Assert.Equal("<size=240>X</size>2", Ui.multiplierText.text);
        Assert.Equal("Quest complete!", Ui.resultQuestMessageLabel.text);
        Assert.Equal("happy", Bar.anim.lastPlayed);
    }

    [Fact]
    public void ALevelUpSavesAndReportsTheLevelAndShowsTheNewLevelPanel()
    {
        // At level 0 the coin and quest give 155 with no multiplier: 190 + 155 = 345 passes 200
        // and leaves 145.
        Play(exp: 190, target: 1);
        CompleteWithACoin();
        // The level-up is saved with exp 0, while the 145 left over waits in lastGainedExp until
        // continue and the fill.
        game.Run(4);
        Assert.Equal(1, Gc.currentLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("lvl"));
        Assert.Equal(0, PlayerPrefs.GetInt("exp"));
        Assert.Equal("1", Reports("reportnewlevel").Last().fields["lvl"]);
        Assert.Equal("1", OneSignal.tags["level"]);
        Assert.True(Ui.newLevelPanel.activeSelf);
        Assert.Equal(145, StaticVars.lastGainedExp);
        game.Do("click continue");
        game.Run(6);
        Assert.Equal(145, PlayerPrefs.GetInt("exp"));
        Assert.True(Ui.menuPanel.activeSelf);
    }

    [Fact]
    public void ATapDuringTheFillAddsTheRestAtOnce()
    {
        Play(exp: 100, target: 1);
        CompleteWithACoin();
        // At 3.2 s the fill is under way; a tap completes it at once and leaves 155 - (200 - 100)
        // = 55 for the next level.
        game.Run(3.2f);
        int exp = Gc.currentExp;
        Assert.InRange(exp, 0, 120);
        game.Do("tap left");
        Assert.Equal(1, Gc.currentLevel);
        Assert.Equal(155 - (200 - 100), StaticVars.lastGainedExp);
    }

    [Fact]
    public void ALevelUpFromLevelThreeEndsInABreakWithItsPushAndShowsItAgainOnLaunch()
    {
        Play(level: 2, exp: 390, target: 1);
        CompleteWithACoin();
        game.Run(4);
        Assert.True(PlayerPrefs.HasKey("finishbreak"));
        game.Do("click continue");
        game.Run(6);
        Assert.True(Ui.breakPanel.activeSelf);
        Assert.Equal("02:00", BreakController.instance.timeLeftLabel.text);
        // The push goes only to this device's id, with texts keyed en and es, and its send_after
        // lies more than 100 s ahead.
        var push = OneSignal.notifications.Last();
        var to = (List<string>)push["include_player_ids"];
        Assert.Equal(OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userId, to.Single());
        Assert.Equal(new[] { "en", "es" }, ((Dictionary<string, string>)push["contents"]).Keys);
        Assert.True(DateTime.Parse((string)push["send_after"]) > DateTime.UtcNow.AddSeconds(100));

        // A new Game on the same prefs file finds finishbreak and opens on the break rather than
        // the menu; after 125 s, past the 02:00 shown, the key is gone.
        game = new Game(2);
        game.Run(3);
        Assert.True(Ui.breakPanel.activeSelf);
        Assert.False(Ui.menuPanel.activeSelf);
        game.Run(125);
        Assert.False(Ui.breakPanel.activeSelf);
        Assert.True(Ui.menuPanel.activeSelf);
        Assert.False(PlayerPrefs.HasKey("finishbreak"));
    }

    [Fact]
    public void AfterThreeLossesTheVideoCountsTheQuest()
    {
        Play();
        // With tries at 2, this loss makes the stuck panel take the XP panel's place.
        StaticVars.tries = 2;
        Lose();
        game.Run(3);
        Assert.True(Ui.stuckPanel.activeSelf);
        Assert.False(Ui.expPanel.activeSelf);
        // The Advertisement stub is ready and reports Finished, so the video counts the quest: a
        // type 2 report, tries back to 0 and 150 mission XP.
        game.Do("click video");
        Assert.False(Ui.stuckPanel.activeSelf);
        Assert.Equal("2", Reports("reportdata").Last().fields["type"]);
        Assert.Equal("1", OneSignal.tags["videos_total"]);
        Assert.Equal(0, StaticVars.tries);
        Assert.Equal("150<size=70>XP</size>", Ui.missionExpLabel.text);
    }

    [Fact]
    public void TheStuckPanelShowsOnlyPastTwoTriesAndCancelGoesOn()
    {
        Play();
        StaticVars.tries = 1;
        Lose();
        game.Run(3);
        Assert.False(Ui.stuckPanel.activeSelf);
        game.Do("click play");
        game.Run(1.5f);
        Lose();
        game.Run(3);
        Assert.True(Ui.stuckPanel.activeSelf);
        game.Do("click novideo");
        Assert.Equal(0, StaticVars.tries);
        Assert.False(Ui.stuckPanel.activeSelf);
        Assert.Equal(1, Reports("reportdata").Count(r => r.fields["type"] == "0") - 1);
    }

    [Fact]
    public void TheTutorialAdvancesOnItsHolesAndStartsTheCountdownAfterStepFour()
    {
        // A new Game without Launch finds no tutorial key in the fresh prefs file, so it starts in
        // the tutorial.
        game = new Game(1);
        game.Run(3);
        for (int step = 1; step <= 3; step++)
        {
            game.Do(Gc.currentHole.data.upRight ? "right" : "left");
            Assert.Equal(step, Ui.tutorialPart);
            Assert.True(Ui.tutorialSteps[step].ui.activeSelf);
        }
        // During steps 1 to 3 the countdown is held; only after step 4 does it drop, by 2 over 2
        // s.
        int timer = Gc.timer;
        game.Run(2);
        Assert.Equal(timer, Gc.timer);
        game.Do(Gc.currentHole.data.upRight ? "right" : "left");
        Assert.Equal(4, Ui.tutorialPart);
        Assert.True(PlayerPrefs.HasKey("tutorial"));
        game.Run(2);
        Assert.Equal(timer - 2, Gc.timer);
    }

    [Fact]
    public void TheLevelListShowsTheCurrentLevelOnlyBeforePlay()
    {
        Launch(level: 2);
        game.Do("click levels");
        Assert.True(Ui.newLevelPanel.activeSelf);
        // At level 2, every level but the current one is dimmed to 0.3, and within 0.2 s the
        // scroll reaches page 2.
        Assert.Equal(new[] { 0.3f, 0.3f, 1f, 0.3f }, Gc.levels.Take(4).Select(l => l.item.GetComponent<CanvasGroup>().alpha));
        Assert.Equal("Level 2", Gc.levels[2].item.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        game.Run(0.2f);
        Assert.Equal(2, Ui.scrollView.CurrentPage);
        Ui.newLevelPanel.SetActive(false);
        game.Do("click play");
        game.Do("click levels");
        Assert.False(Ui.newLevelPanel.activeSelf);
    }

    [Fact]
    public void TheSettingsPanelOpensAndCloses()
    {
        Launch();
        Assert.Contains("settings", game.Do("click settings"));
        Assert.DoesNotContain("settings", game.Do("click back"));
    }

    [Fact]
    public void FromLevelTwelveTheDevPanelForcesLevelTen()
    {
        Launch(level: 12, exp: 50);
        Assert.True(Ui.devPanel.activeSelf);
        Assert.False(Ui.menuPanel.activeSelf);
        game.Do("click forcelevel");
        game.Run(3);
        Assert.Equal(10, Gc.currentLevel);
        Assert.Equal(0, PlayerPrefs.GetInt("exp"));
        Assert.False(PlayerPrefs.HasKey("qid"));
        Assert.True(Ui.menuPanel.activeSelf);
    }

    [Fact]
    public void TheLevelUpScreenshotShowsThePreviousLevelsCountersAndWritesAFile()
    {
        Launch(level: 1);
        // The level 1 screenshot shows the counters kept at index 0: a level label of 0 and the
        // monedas value of 3 set here. A levelUp_1_ PNG lands in the temporary working folder.
        HelperPanel.instance.datas[0].monedas = 3;
        Ui.StartCoroutine("TakeScreenShoot");
        game.Run(0.15f);
        Assert.True(HelperPanel.instance.panel.activeSelf);
        Assert.Equal("0", HelperPanel.instance.levelLabel.text);
        Assert.Equal("3", HelperPanel.instance.monedasLabel.text);
        game.Run(0.3f);
        Assert.False(HelperPanel.instance.panel.activeSelf);
        Assert.Single(Directory.GetFiles(".", "levelUp_1_*.png"));

        Gc.currentLevel = 0;
        Ui.StartCoroutine("TakeScreenShoot");
        game.Run(0.15f);
        Assert.True(HelperPanel.instance.panel.activeSelf);
    }

    [Fact]
    public void ReportsCarryTheirFieldsAndKeepTheStepTotal()
    {
        Play(level: 1, questId: 1);
        // With 10 steps saved and one move made, ReportData sends 1 step and saves 11;
        // ReportNewLevel then sends 11 and resets the total to 0.
        PlayerPrefs.SetInt("pasos", 10);
        game.Do(Gc.currentHole.data.upRight ? "right" : "left");
        Gc.ReportData(0);
        var data = Reports("reportdata").Single().fields;
        Assert.Equal(("1", "1", "0", "1"), (data["lvl"], data["quest"], data["type"], data["steps"]));
        Assert.Equal(11, PlayerPrefs.GetInt("pasos"));
        Gc.ReportNewLevel();
        Assert.Equal("11", Reports("reportnewlevel").Single().fields["pasos"]);
        Assert.Equal(0, PlayerPrefs.GetInt("pasos"));
        Gc.VideoNewLevel();
        Assert.Equal("1", Reports("videofornewlevel").Single().fields["lvl"]);
    }
}
