/*
 * Follows a run from launch to play: what the first launch stores and reports, menu versus
 * tutorial, the intro delay before input is accepted, stepping between holes, edge bounces, tower
 * growth and zone recycling, and coin and checkpoint pickups. Tests build state with Launch, Play
 * or a fresh Game. They advance time with game.Run, send input with game.Do, and then read the
 * fields of Gc, Ui, Bar and Sg.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : Harness
{
    [Fact]
    public void FirstLaunchStoresLevelZeroReportsItAndStartsTheTutorial()
    {
        // A fresh Game with no earlier launch reports scene 1 before any time passes. After 3
        // seconds it has stored level 0 and a qid, sent a single reportnewlevel with lvl "0", and
        // entered the tutorial.
        game = new Game(1);
        Assert.Equal(1, Player.scene);
        game.Run(3);
        Assert.Equal(0, PlayerPrefs.GetInt("lvl", -1));
        Assert.True(PlayerPrefs.HasKey("qid"));
        Assert.Equal("0", Reports("reportnewlevel").Single().fields["lvl"]);
        Assert.True(Gc.tutorialEnabled);
        Assert.Equal(gameState.WAITING_TO_PLAY, Gc.state);
        // The start hole carries tutorialID 1, and the first tutorial step's UI is shown.
        Assert.Equal(1, Bar.startHole.data.tutorialID);
        Assert.True(Ui.tutorialSteps[0].ui.activeSelf);
    }

    [Fact]
    public void ASecondLaunchShowsTheMenu()
    {
        // Launch lands in MENU, with the level label reading "Level 0".
        Launch();
        Assert.Equal(gameState.MENU, Gc.state);
        Assert.True(Ui.menuPanel.activeSelf);
        Assert.Equal("Level 0", Ui.superiorZoneAmountLabel.text);
    }

    [Fact]
    public void StartingARunSetsTheQuestAndTheTimerAndOpensInputAfterTheIntro()
    {
        Launch(level: 2);
        game.Do("click play");
        // At 0.7 seconds the run is still waiting with input locked; after another 0.5 seconds,
        // 1.2 in total, input is open.
        game.Run(0.7f);
        Assert.Equal(gameState.WAITING_TO_PLAY, Gc.state);
        Assert.False(Gc.canMove);
        // 10 plus the extras of levels 0, 1 and 2: 20 + 2 + 2.
        Assert.Equal(34, Gc.timer);
        // The progress label counts from 0 toward a quest target of 5.
        Assert.Contains("0/5", Ui.progressBarLabel.text);
        game.Run(0.5f);
        Assert.True(Gc.canMove);
    }

    [Fact]
    public void AKeyStepsOntoTheNextHoleUpAndAWalledStepIsRefused()
    {
        Play();
        GameHoleData start = Gc.currentHole;
        bool right = start.data.upRight;
        // The key follows the start hole's upRight flag, so the step is always an open one.
        string line = game.Do(right ? "right" : "left");
        Assert.Equal(gameState.PLAYING, Gc.state);
        Vector3 p = Bar.transform.position;
        // A step climbs two rows; the bar keeps the same 0.5 offset below the hole's y that is
        // used when it is placed on a hole further down.
        Assert.Equal(start.y + 2 - 0.5f, p.y, 3);
        // Assert.Same requires currentHole to be the very hole at the bar's rounded x, two rows
        // up.
        Assert.Same(Gc.currentHole, Hole(h => h.x == Mathf.RoundToInt(p.x) && h.y == start.y + 2));
        Assert.Contains("state=PLAYING", line);

        // A column-1 hole with upLeft false: stepping left leaves the bar's height unchanged, sets
        // stopped and leaves no queued directions.
        GameHoleData walled = Hole(h => h.x == 1 && !h.data.upLeft);
        Bar.transform.position = new Vector3(walled.x, walled.y - 0.5f, 0);
        Gc.currentHole = walled;
        game.Do("left");
        Assert.Equal(walled.y - 0.5f, Bar.transform.position.y, 3);
        Assert.True(Bar.stopped);
        Assert.Empty(Bar.directions);
    }

    [Fact]
    public void AStepOffTheEdgeBouncesBackIntoTheSameColumnTwoUp()
    {
        Play();
        // From an open column-3 hole, tapping right goes off the edge. The bar bounces back to x
        // 3, at edge.y - 0.5 + 2 = edge.y + 1.5.
        GameHoleData edge = Hole(h => h.x == 3 && h.data.upRight);
        Bar.transform.position = new Vector3(edge.x, edge.y - 0.5f, 0);
        Gc.currentHole = edge;
        game.Do("tap right");
        Assert.Equal(3, Bar.transform.position.x, 3);
        Assert.Equal(edge.y + 1.5f, Bar.transform.position.y, 3);
        // The bouncer is the BOUNCE pool item beyond x 4. Triggering it by SendMessage hides its
        // first child and leaves the state at PLAYING.
        var bouncer = All<PoolData>().First(p => p.type == PoolItemType.BOUNCE && p.transform.position.x > 4);
        Bar.gameObject.SendMessage("OnTriggerEnter", bouncer.GetComponent<Collider>());
        Assert.False(bouncer.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(gameState.PLAYING, Gc.state);
    }

    [Fact]
    public void TheTowerStartsOnAnEmptyHoleAndGrowsFromConnectedZonesAsThePlayerClimbs()
    {
        Play();
        GameHoleData start = Bar.startHole;
        // The start hole is above row 10, open and holds neither pickup nor artifact.
        Assert.True(start.y > 10 && start.pickup == PickUpType.NONE && start.artifact == ArtifactType.NONE);
        Assert.Equal(HoleType.OPENED, start.data.type);
        Assert.Equal(24, Sg.height);
        // Four steps take the height from 24 to 36. The newest zone must be listed among the
        // connectedZones of the zone that was last before the climb.
        int before = Sg.lastZoneID;
        for (int i = 0; i < 4; i++)
            game.Do(Gc.currentHole.data.upRight ? "right" : "left");
        Assert.Equal(36, Sg.height);
        Assert.Contains(Sg.lastZoneID, Sg.zones[before].connectedZones);
        // The new rows above 24 include a coin hole that has a helper.
        Assert.Contains(Sg.holesInGame, h => h.y > 24 && h.pickup == PickUpType.COIN && h.helper != null);
    }

    [Fact]
    public void TheFourthZoneRecyclesTheOldestAndThePoolReusesWhatWasRecycled()
    {
        Launch();
        // The first item of pool list 1 is kept to follow it through recycling.
        PoolData first = Sg.poolLists[1].items[0];
        Sg.CreateZoneForGame();
        Sg.CreateZoneForGame();
        // After two more zones there are still three pool lists, and the kept item is now in list
        // 0, still active.
        Assert.Equal(3, Sg.poolLists.Count);
        Assert.DoesNotContain(Sg.poolLists.Skip(1), l => l.items.Contains(first));
        Assert.Contains(first, Sg.poolLists[0].items);
        Assert.True(first.gameObject.activeSelf);

        for (int i = 0; i < 6; i++)
            Sg.CreateZoneForGame(-1, true);
        Assert.DoesNotContain(Sg.toRecicleItems, p => p.transform.position.y < Sg.height - 45);
    }

    [Fact]
    public void ACoinGivesFiveExperienceAndCountsForACoinQuest()
    {
        // Quest 0 with target 5: one coin adds 1 to the quest value and 5 experience, hides the
        // coin's item and clears its pickup.
        Play(questId: 0, target: 5);
        Sg.CreateZoneForGame(3);
        GameHoleData coin = Hole(h => h.pickup == PickUpType.COIN);
        StepOnto(coin);
        Assert.Equal(1, Gc.currentQuestValue);
        Assert.Equal(5, StaticVars.lastGainedExp);
        Assert.False(coin.item.gameObject.activeSelf);
        Assert.Equal(PickUpType.NONE, coin.pickup);
    }

    [Fact]
    public void ACheckpointGivesFiveSecondsAndTenExperience()
    {
        game = new Game(1);
        game.Run(3);
        // The checkpoint is taken from the tower of a first-launch game after 3 seconds.
        GameHoleData checkpoint = Hole(h => h.pickup == PickUpType.CHECKPOINT);
        int timer = Gc.timer;
        StepOnto(checkpoint);
        // Stepping on the checkpoint adds exactly 5 to the timer and 10 to lastCheckPoints.
        Assert.Equal(timer + 5, Gc.timer);
        Assert.Equal(10, StaticVars.lastCheckPoints);
        Assert.Equal("+5{", Ui.leftQuestLabel.text);
    }
}
