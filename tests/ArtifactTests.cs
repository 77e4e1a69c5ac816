/*
 * Checks the artifacts that zones place on holes: teleports, the past teleport, the light switch,
 * slow walls, launchers and lava. Each test starts a run at a level with a quest saved, has
 * Spawned add zones until the artifact appears, and steps the bar onto its hole. It then advances
 * game time with game.Run and reads the result from the controller, the bar and the artifact's own
 * behaviour component.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArtifactTests : Harness
{
    /// <summary>
    /// Zone indices that Spawned tries in turn, stopping once a zone holds the artifact; if none
    /// does, Hole's First throws and the test fails.
    /// </summary>
    static readonly int[] teleportZones = { 1, 4, 7, 10, 13, 16, 19, 22, 25 };
    static readonly int[] lightZones = { 1, 3, 5, 7, 9, 11, 13, 15, 17 };

    [Fact]
    public void ATeleportTakesThePlayerToItsExitAndCountsForATeleportQuest()
    {
        // Level 4 is paired with quest 3, and the last assertions expect the finished teleport to
        // raise that quest's counter from 0 to 1.
        Play(level: 4, questId: 3);
        GameHoleData enter = Spawned(ArtifactType.TELEPORT_ENTER, teleportZones);
        Assert.NotNull(enter.helper);
        StepOnto(enter);
        Assert.True(Bar.usingTp);
        game.Run(1);
        Vector3 exit = enter.item.GetComponent<TeleportBehaviour>().exitPosition;
        // The third argument rounds both values to 3 decimals before comparing, so small float
        // drift on the way to the exit does not fail the test.
        Assert.Equal(exit.y, Bar.transform.position.y, 3);
        Assert.Equal(exit.x, Bar.transform.position.x, 3);
        Assert.Equal(1, Gc.currentQuestValue);
        Assert.False(Bar.usingTp);
        Assert.True(Gc.canMove);
    }

    [Fact]
    public void NothingKillsThePlayerWhileTeleporting()
    {
        Play(level: 4, questId: 3);
        StepOnto(Spawned(ArtifactType.TELEPORT_ENTER, teleportZones));
        // The lava is forced on with its surface at 999, far above the bar, yet the run must stay
        // PLAYING through 0.1 s because the bar is mid-teleport.
        LavaBehaviour.instance.activated = true;
        LavaBehaviour.instance.toHeight = 1000;
        LavaBehaviour.instance.lava.position = new Vector3(0, 999, 0);
        game.Run(0.1f);
        Assert.Equal(gameState.PLAYING, Gc.state);
    }

    [Fact]
    public void APastTeleportTakesThePlayerToItsExitAndCountsForItsQuest()
    {
        Play(level: 11, questId: 6);
        GameHoleData enter = Spawned(ArtifactType.TELEPORT_PAST_ENTER, 2, 5, 8, 11, 14, 17, 20, 23, 26);
        StepOnto(enter);
        // The entrance is used up at once: its hole's artifact reads NONE before any game time
        // passes.
        Assert.Equal(ArtifactType.NONE, enter.artifact);
        game.Run(1);
        Assert.Equal(enter.item.GetComponent<TeleportToPastBehaviour>().exitPosition.y, Bar.transform.position.y, 3);
        Assert.Equal(1, Gc.currentQuestValue);
    }

    [Fact]
    public void LightOffThenTheSwitchOnContactRestoresTheLightAndCounts()
    {
        Play(level: 7, questId: 4);
        GameHoleData off = Spawned(ArtifactType.LIGHT_OFF, lightZones);
        StepOnto(off);
        Assert.False(Gc.lights);
        Assert.Equal(1, Gc.mainLight.cullingMask);
        Assert.True(Gc.audio.mute);
        var on = All<SwitchOnBehaviour>().Single();
        Assert.Equal(off.item.GetComponent<SwitchBehaviour>().turnOnPosition.y, on.transform.position.y, 3);
        Assert.True(on.helper.gameObject.activeSelf);
        // SendMessage calls the bar's OnTriggerEnter with the switch's collider, standing in for
        // the contact the physics engine would report.
        Bar.gameObject.SendMessage("OnTriggerEnter", on.GetComponent<Collider>());
        Assert.True(Gc.lights);
        Assert.False(Gc.audio.mute);
        Assert.Equal(1, Gc.currentQuestValue);
        Assert.False(on.gameObject.activeSelf);
        Assert.Contains("lights=on", game.Do("status"));
    }

    [Fact]
    public void LeavingASlowWallOrLauncherHoleOntoAnOpenedHoleCounts()
    {
        Play(level: 1, questId: 1);
        GameHoleData slow = Spawned(ArtifactType.SLOW_WALL, 0, 2, 4, 6, 8, 10);
        StepOnto(slow);
        // The slow wall counts nothing by itself; the count comes on leaving it for an OPENED hole
        // two units higher.
        Assert.Equal(0, Gc.currentQuestValue);
        StepOnto(Hole(h => h.y == slow.y + 2 && h.data.type == HoleType.OPENED));
        Assert.Equal(1, Gc.currentQuestValue);
        Assert.False(slow.helper.gameObject.activeSelf);

        // A second Play in the same test builds a new Game on the same prefs folder, now at level
        // 9 with quest 5.
        Play(level: 9, questId: 5);
        GameHoleData launcher = Spawned(ArtifactType.LAUNCHER, 0, 3, 6, 9, 12, 15, 18);
        StepOnto(launcher);
        StepOnto(Hole(h => h.y == launcher.y + 2));
        Assert.Equal(1, Gc.currentQuestValue);

        // Landing where no hole is, from a launcher and with the tutorial on, counts nothing.
        Gc.tutorialEnabled = true;
        StepOnto(launcher);
        // A hole made here, not taken from holesInGame, stands for empty space two units up;
        // OnMove leaves no current hole and the count stays at 1.
        StepOnto(new GameHoleData(PickUpType.NONE, ArtifactType.NONE, null, 0, launcher.y + 2));
        Assert.Null(Gc.currentHole);
        Assert.Equal(1, Gc.currentQuestValue);
    }

    [Fact]
    public void ALauncherSpawnsABallPushedToItsSide()
    {
        Play(level: 9, questId: 5);
        var launcher = Spawned(ArtifactType.LAUNCHER, 0, 3, 6, 9, 12, 15, 18).item.GetComponent<LauncherBehaviour>();
        launcher.Launch();
        // The last ball in the pool is taken as the one Launch just fired.
        var ball = All<PoolData>().Last(p => p.type == PoolItemType.BALL).GetComponent<Rigidbody>();
        Assert.False(ball.isKinematic);
        Assert.Equal(launcher.right ? 1 : -1, ball.velocity.x);
        Assert.Equal(-0.8f, ball.transform.position.z, 3);
    }

    /// <summary>Adds zones, as the camera would, until one is a lava zone, and steps into it.</summary>
    GameHoleData EnterLava(int target)
    {
        Play(level: 3, questId: 2, target: target);
        // Zones are added with index -1 until fromHeight stops being negative.
        while (LavaBehaviour.instance.fromHeight < 0)
            Sg.CreateZoneForGame(-1, true);
        GameHoleData inZone = Hole(h => h.y > LavaBehaviour.instance.fromHeight && h.y < LavaBehaviour.instance.toHeight);
        StepOnto(inZone);
        game.Run(0.1f);
        return inZone;
    }

    [Fact]
    public void LavaRisesUnderThePlayerInALavaZoneAndKillsOnReachingThem()
    {
        GameHoleData inZone = EnterLava(1);
        LavaBehaviour lava = LavaBehaviour.instance;
        Assert.True(lava.helper.gameObject.activeSelf);
        Assert.True(lava.lava.gameObject.activeSelf);
        float start = lava.lava.position.y;
        // The lava starts 7 to 7.5 under the hole: for a hole at y = 20 it lies between 12.5 and
        // 13, below the bar at 19.5.
        Assert.InRange(start, inZone.y - 7.5f, inZone.y - 7f);
        game.Run(1);
        Assert.True(lava.lava.position.y > start);
        game.Run(8);
        Assert.Equal(gameState.MENU, Gc.state);
        Assert.Equal(1, StaticVars.tries);
    }

    [Fact]
    public void PassingTheLavaZoneCountsForALavaQuestOnlyPastItsTop()
    {
        EnterLava(2);
        LavaBehaviour lava = LavaBehaviour.instance;
        // Standing exactly at toHeight is not yet past the zone; 1.5 units higher, the lava
        // finishes and counts once.
        Bar.transform.position = new Vector3(1, lava.toHeight, 0);
        game.Run(0.1f);
        Assert.False(lava.finished);
        Assert.Equal(0, Gc.currentQuestValue);
        Bar.transform.position = new Vector3(1, lava.toHeight + 1.5f, 0);
        game.Run(0.1f);
        Assert.True(lava.finished);
        Assert.Equal(1, Gc.currentQuestValue);
        Assert.False(lava.helper.gameObject.activeSelf);
    }
}
