/*
 * Tests quest selection, the level-band experience multiplier and the rewarded-video gate. Each
 * test sets up a game with Launch or Play, then drives Gc and Ui directly through their public
 * fields and methods and checks the results.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class RulesTests : Harness
{
    [Fact]
    public void ANewQuestDiffersFromTheLastAboveLevelZeroAndItsTargetExcludesTheMax()
    {
        Launch(level: 1, questId: 0);
        Ui.completedQuest = true;
        // Thirty charges in a row with completedQuest set must each give a quest type different
        // from the one before.
        var targets = Enumerable.Range(0, 30).Select(_ =>
        {
            QuestType last = Gc.currentQuest.type;
            Gc.ChargeQuest();
            Assert.NotEqual(last, Gc.currentQuest.type);
            return Gc.targetQuestValue;
        }).ToList();
        // Distinct and OrderBy make the check independent of draw order: across 30 draws every
        // target from 1 to 5 must appear, and no other value may.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, targets.Distinct().OrderBy(t => t));

        // With completedQuest cleared, ChargeQuest must take the stored qid and qtarget rather
        // than draw a new quest, so qid 1 gives SLOW_WALL and the target stays 9.
        Ui.completedQuest = false;
        PlayerPrefs.SetInt("qid", 1);
        PlayerPrefs.SetInt("qtarget", 9);
        Gc.ChargeQuest();
        Assert.Equal((QuestType.SLOW_WALL, 9), (Gc.currentQuest.type, Gc.targetQuestValue));
    }

    [Fact]
    public void AfterALevelUpTheLevelsStartQuestIsTaken()
    {
        Launch(level: 3, questId: 0);
        Ui.justLeveled = true;
        Gc.ChargeQuest();
        // At level 3 with justLeveled set, the quest taken is LAVA_FLOOR and its id 2 is written
        // back to qid.
        Assert.Equal(QuestType.LAVA_FLOOR, Gc.currentQuest.type);
        Assert.Equal(2, PlayerPrefs.GetInt("qid"));

        Launch(level: 5, questId: 3);
        // Level 6's quest list loses entries 2 and 3 before OnLevelUp, and the quest taken after
        // the level-up must then be SLOW_WALL.
        Gc.levels[6].quests.RemoveRange(2, 2);
        Gc.OnLevelUp();
        Ui.justLeveled = true;
        Gc.ChargeQuest();
        Assert.Equal(QuestType.SLOW_WALL, Gc.currentQuest.type);
    }

    [Fact]
    public void ExperienceIsMultipliedByLevelBands()
    {
        Launch();
        // Each pair is a level and the experience expected from a base of 100: level 5 stays 100,
        // 6 to 9 doubles it, 10 to 15 triples it, 16 to 19 gives 400 and 20 drops back to 100.
        foreach (var (level, total) in new[] { (5, 100), (6, 200), (9, 200), (10, 300), (15, 300), (16, 400), (19, 400), (20, 100) })
        {
            Gc.currentLevel = level;
            StaticVars.lastGainedExp = 100;
            // Both statics are reset on each pass so nothing carries over from the previous band.
            StaticVars.lastCheckPoints = 0;
            Ui.ShowExpPanel();
            Assert.Equal(total, StaticVars.lastGainedExp);
        }
    }

    [Fact]
    public void AVideoThatIsNotReadyOrNotFinishedGrantsNothing()
    {
        Play();
        Ui.stuckPanel.SetActive(true);
        StaticVars.tries = 3;
        // The finally block restores ready and Finished on the static Advertisement fields, so
        // later tests still get a playable video even if an assert fails.
        try
        {
            Advertisement.ready = false;
            game.Do("click video");
            Assert.True(Ui.stuckPanel.activeSelf);
            Advertisement.ready = true;
            Advertisement.result = ShowResult.Skipped;
            game.Do("click video");
            Assert.True(Ui.stuckPanel.activeSelf);
            // After the not-ready case and the skipped case, tries is still 3 and no reportdata
            // entry has been sent.
            Assert.Equal(3, StaticVars.tries);
            Assert.Empty(Reports("reportdata"));
        }
        finally
        {
            Advertisement.ready = true;
            Advertisement.result = ShowResult.Finished;
        }
    }
}
