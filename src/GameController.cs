/*
 * Runs one game session through a static instance that other scripts reach directly. Awake
 * restores the level, experience, tutorial flag and the saved quest from the PlayerPrefs keys
 * "lvl", "exp", "tutorial", "qid" and "qtarget". StartPlaying loads or draws a quest, sets the
 * countdown and enters WAITING_TO_PLAY; the first OnMove after that switches to PLAYING and starts
 * the timer. Each OnMove finds the hole under the player bar, applies its pickup or artifact, and
 * credits quest progress from the hole just left. OnLost and OnQuestComplete report the run,
 * return to MENU and reload scene 1 after two chained Invoke delays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, after the first-launch branch has already run.
    /// </summary>
    public static GameController instance;

    public int currentLevel;
    public int currentExp;
    public int currentPoints;
    /// <summary>
    /// Entry of levels[currentLevel].quests picked by the saved "qid" index.
    /// </summary>
    public QuestData currentQuest;
    /// <summary>
    /// Progress toward targetQuestValue, the goal drawn in ChargeQuest; raised by the
    /// quest-matching branches in OnMove, OnSwitch, OnPassedLava and CoinTaken.
    /// </summary>
    public int currentQuestValue;
    public int targetQuestValue;
    public Light mainLight;
    public bool tutorialEnabled;
    public gameState state;
    /// <summary>
    /// Indexed directly by currentLevel, so there must be an entry for every level the player can
    /// reach.
    /// </summary>
    public List<ExpLevel> levels;
    public List<QuestText> questTexts;
    public GameHoleData currentHole;
    public AudioSource audio;
    /// <summary>
    /// Goes false on a LIGHT_OFF artifact and back to true only in OnSwitch.
    /// </summary>
    public bool lights = true;
    public LayerMask lightsOffLayer;
    public LayerMask lightsOnLayer;
    /// <summary>
    /// Seconds left in the run: StartPlaying sets it, LostTime subtracts, OnTakenCheckpoint adds.
    /// </summary>
    public int timer;
    /// <summary>
    /// Sum of all time removed through LostTime.
    /// </summary>
    public int totalTime;
    public bool canMove;
    public int movesWithoutLight;
    public string urlBase;
    /// <summary>
    /// Set only on a first launch so that ChargeQuest draws a quest even though none was completed.
    /// </summary>
    private bool firstOpen;
    /// <summary>
    /// Gates every message in OnlineDebug.
    /// </summary>
    private bool debug = true;

    /// <summary>
    /// Editor context-menu action that erases all saved progress, including level, experience and
    /// tutorial state.
    /// </summary>
    [ContextMenu("DeletePPrefs")]
    public void DeletePPrefs()
    {
        PlayerPrefs.DeleteAll();
    }
    void Awake()
    {
        // The environment variable, when present, replaces the built-in base for every report
        // request.
        urlBase = Environment.GetEnvironmentVariable("GAME_URL_BASE") ?? "http://203.0.113.10/api05";
        // First launch: level 0 is saved, an initial quest is drawn and stored, and the new level
        // is reported.
        if (!PlayerPrefs.HasKey("lvl"))
        {
            PlayerPrefs.SetInt("lvl",0);
            this.firstOpen = true;
            currentLevel = 0;
            this.ChargeQuest();
            ReportNewLevel();
        }
        instance = this;
        currentLevel = PlayerPrefs.GetInt("lvl",0);
        currentExp = PlayerPrefs.GetInt("exp",0);
        // The tutorial stays enabled until OnTutorialFinish writes the "tutorial" key.
        tutorialEnabled = !PlayerPrefs.HasKey("tutorial");
        

        // "qid" indexes the current level's quest list, which is why OnLevelUp and ForceLevel
        // delete it when the level changes.
        if (PlayerPrefs.HasKey("qid"))
        {
            currentQuest = levels[currentLevel].quests[PlayerPrefs.GetInt("qid")];
            targetQuestValue =  PlayerPrefs.GetInt("qtarget");
        }
    }

    void Start()
    {
        state = gameState.MENU;
        UIController.instance.UpdateLevel();
    }

    /// <summary>
    /// Moving up is allowed only when a current hole exists and its data opens the requested side;
    /// LEFT and RIGHT are the only directions that can return true.
    /// </summary>
    public bool StartMoveTo(direction dir)
    {
        if(currentHole == null)
            return false;

        if(dir == direction.RIGHT && currentHole.data.upRight)
            return true;
        
        
        if(dir == direction.LEFT && currentHole.data.upLeft)
            return true;

        return false;
    }

    public void OnMove()
    {
        // First move of a run: music starts, the state becomes PLAYING, and the timer starts
        // unless the tutorial is on.
        if (state == gameState.WAITING_TO_PLAY)
        {
            audio.Play();
            state = gameState.PLAYING;
            this.OnFirstMove();
        }
        currentPoints++;
        StaticVars.lastMovements++;
        // Keeps the hole being left so its artifact can be checked after currentHole is replaced.
        var before = this.currentHole;
        // The position is rounded to the nearest grid cell, e.g. y 3.6 becomes 4; Find yields null
        // when no hole sits on that cell, and every later hole check guards against that.
        var y = Mathf.RoundToInt(PlayerBarBheaviour.instance.transform.position.y);
        var x = Mathf.RoundToInt(PlayerBarBheaviour.instance.transform.position.x);
        currentHole = SceneGenerator.instance.holesInGame.Find(h => h.x == x && h.y == y);
        // Tutorial steps advance only on holes whose tutorialID is positive.
        if (tutorialEnabled && this.currentHole != null && this.currentHole.data.tutorialID > 0)
        {
            UIController.instance.TutorialStepCompleted();
        }
        if (currentHole != null)
        {
            if (currentHole.pickup != PickUpType.NONE)
            {
                if (currentHole.pickup == PickUpType.COIN)
                {
                    this.CoinTaken(currentHole);
                }

                // The checkpoint is consumed by clearing its pickup, so stepping here again gives
                // no further 5 seconds.
                if (currentHole.pickup == PickUpType.CHECKPOINT)
                {
                    currentHole.pickup = PickUpType.NONE;
                    instance.OnTakenCheckpoint(5);
                    currentHole.item.gameObject.SetActive(false);
                }
            }

            if (currentHole.artifact != ArtifactType.NONE)
            {
                // The artifact is left in place, so this teleport can be used again.
                if (currentHole.artifact == ArtifactType.TELEPORT_ENTER)
                {
                    
                    PlayerBarBheaviour.instance.StartCoroutine("TeleportAnimation",currentHole);
                }
                else if (currentHole.artifact == ArtifactType.TELEPORT_PAST_ENTER)
                {
                    currentHole.artifact = ArtifactType.NONE;
                    currentHole.item.gameObject.SetActive(false);
                    if (currentQuest.type == QuestType.TELEPORT_PAST)
                    {
                        currentHole.helper.gameObject.SetActive(false);
                    }
                    PlayerBarBheaviour.instance.StartCoroutine("TeleportToPastAnimation",currentHole);
                }else if (currentHole.artifact == ArtifactType.LIGHT_OFF)
                {
                    
                    lights = false;
                    audio.mute = true;
                    mainLight.cullingMask = lightsOffLayer;
                    AudioManager.instance.PlayClip("switch_light");
                    currentHole.item.GetComponent<SwitchBehaviour>().CreateSwitchOnArtifact();
                    if (currentQuest.type == QuestType.SWITCH_LIGHT)
                    {
                        currentHole.helper.gameObject.SetActive(false);
                    }
                }
            }
        }
        // SLOW_WALL and LAUNCHER progress counts only when the player leaves such a hole onto an
        // OPENED hole while the matching quest is active; the helper on the hole left is hidden.
        if (before != null)
        {
            if (before.artifact != ArtifactType.NONE)
            {
            
                if (before.artifact == ArtifactType.SLOW_WALL && currentHole != null && currentHole.data.type == HoleType.OPENED && currentQuest.type == QuestType.SLOW_WALL)
                {
                    before.helper.gameObject.SetActive(false);
                    this.currentQuestValue++;
                    AudioManager.instance.PlayClip("step");
                    UIController.instance.UpdateQuest();
                    UIController.instance.ShowLeftQuestLabel();
                }
                if (before.artifact == ArtifactType.LAUNCHER && currentHole != null && currentHole.data.type == HoleType.OPENED && currentQuest.type == QuestType.LAUNCHER)
                {
                    before.helper.gameObject.SetActive(false);
                    this.currentQuestValue++;
                    AudioManager.instance.PlayClip("step");
                    UIController.instance.UpdateQuest();
                    UIController.instance.ShowLeftQuestLabel();
                }
            }
        }
    }
    /// <summary>
    /// Restores light after a switch-on item is reached; music is unmuted only when sound is
    /// enabled in the settings, and the item is hidden in every case.
    /// </summary>
    public void OnSwitch(GameObject item)
    {
        if (AjustesManager.instance.soundEnabled)
        {
            this.audio.mute = false;
        }
        movesWithoutLight = 0;
        lights = true;
        mainLight.cullingMask = lightsOnLayer;
        if (this.currentQuest.type == QuestType.SWITCH_LIGHT)
        {
            item.GetComponent<SwitchOnBehaviour>().helper.gameObject.SetActive(false);
            AudioManager.instance.PlayClip("step");
            this.currentQuestValue++;
            UIController.instance.UpdateQuest();
            UIController.instance.ShowLeftQuestLabel();
        }
        item.SetActive(false);
    }

    /// <summary>
    /// Same cell lookup as OnMove, without applying pickups, artifacts or progress.
    /// </summary>
    public void UpdateHole()
    {
        var y = Mathf.RoundToInt(PlayerBarBheaviour.instance.transform.position.y);
        var x = Mathf.RoundToInt(PlayerBarBheaviour.instance.transform.position.x);
        currentHole = SceneGenerator.instance.holesInGame.Find(h => h.x == x && h.y == y);
        
    }
    /// <summary>
    /// Moves time from the countdown into totalTime; e.g. timer 3 and time 5 give timer -2 and
    /// totalTime grows by 5, so the player dies before the UI is refreshed.
    /// </summary>
    public void LostTime(int time)
    {
        timer -= time;
        totalTime += time;
        if (timer <= 0)
        {
            PlayerBarBheaviour.instance.OnDie(direction.NONE);
        }
        UIController.instance.UpdateTime();
    }

    /// <summary>
    /// Called by LavaBehaviour when the player climbs above the lava band during a LAVA_FLOOR
    /// quest.
    /// </summary>
    public void OnPassedLava()
    {
        AudioManager.instance.PlayClip("step");
        currentQuestValue++;
        UIController.instance.UpdateQuest();
    }

    /// <summary>
    /// A new quest is drawn only after a completed quest, a level-up or a first launch; otherwise
    /// the saved quest and target are just reloaded.
    /// </summary>
    public void ChargeQuest()
    {
        if (UIController.instance.completedQuest || UIController.instance.justLeveled || firstOpen)
        {
            // Default 0 lets the previous quest be read before any "qid" has been saved.
            currentQuest = levels[currentLevel].quests[PlayerPrefs.GetInt("qid",0)];
            var oldQuest = currentQuest.type;
            var i = 0;
            
            // Above level 0 the draw repeats until its type differs from the previous quest; at
            // level 0 the first draw is kept.
            do
            {
                i = UnityEngine.Random.Range(0, levels[currentLevel].quests.Count);
            } while (oldQuest == levels[currentLevel].quests[i].type && currentLevel > 0);

            // Right after a level-up, a startQuestID other than -1 overrides the random pick.
            if (UIController.instance.justLeveled)
            {
                if (levels[instance.currentLevel].startQuestID != -1)
                {    
                    i = levels[instance.currentLevel].startQuestID;
                }
            }
            PlayerPrefs.SetInt("qid", i);
            // Integer Random.Range excludes max, so min 3 and max 6 give a target of 3, 4 or 5.
            int nextTarget = UnityEngine.Random.Range(levels[currentLevel].quests[PlayerPrefs.GetInt("qid")].min,
                levels[currentLevel].quests[PlayerPrefs.GetInt("qid")].max);
            PlayerPrefs.SetInt("qtarget", nextTarget);
        }
        // Both branches end here, so currentQuest and targetQuestValue always come from the saved
        // keys.
        currentQuest = levels[currentLevel].quests[PlayerPrefs.GetInt("qid",0)];
        targetQuestValue =  PlayerPrefs.GetInt("qtarget");
    }

    /// <summary>
    /// Sequence for a run: reset countdown, load the quest, lay out holes, add level bonuses, clear
    /// run stats, then wait for the first move.
    /// </summary>
    public void StartPlaying()
    {
        this.timer = 10;
        this.ChargeQuest();
        SceneGenerator.instance.ConfigureHoles();
        UIController.instance.UpdateQuest();
        // Every level entry with lvl at or below currentLevel adds its bonus; e.g. entries lvl 0
        // (+5) and lvl 3 (+5) at currentLevel 2 give 10 + 5 = 15 seconds.
        foreach (var l in levels)
        {
            if (this.currentLevel >= l.lvl)
            {
                this.timer += l.extraSeconds;
            }
        }
        UIController.instance.UpdateTime();
        StaticVars.lastGainedExp = 0;
        StaticVars.lastCheckPoints = 0;
        this.state = gameState.WAITING_TO_PLAY;
        PlayerBarBheaviour.instance.InitAnimation();
        this.canMove = false;
    }

    public void OnFirstMove()
    {
        UIController.instance.OnFirstMove();
        // With the tutorial on, the timer instead starts in OnTutorialFinish.
        if (!tutorialEnabled)
        {
            UIController.instance.StartCoroutine("TimeRoutine");
        }
    }

    public void OnTutorialFinish()
    {
        PlayerPrefs.SetInt("tutorial",1);
        UIController.instance.StartCoroutine("TimeRoutine");
    }

    /// <summary>
    /// Adds seconds to the countdown and 10 to the run's checkpoint score.
    /// </summary>
    public void OnTakenCheckpoint(int time)
    {
        timer += time;
        StaticVars.lastCheckPoints += 10;
        AudioManager.instance.PlayClip("checkpoint");
        UIController.instance.UpdateTime();
        UIController.instance.ShowAddTimeLabel();
        PlayerBarBheaviour.instance.OnEatSomething();
    }

    /// <summary>
    /// Every coin is consumed and adds 5 experience; quest progress is counted only for a
    /// COLLECT_COINS quest.
    /// </summary>
    public void CoinTaken(GameHoleData hole)
    {
        
            AudioManager.instance.PlayClip("coin");

            if (currentQuest.type == QuestType.COLLECT_COINS)
            {
                AudioManager.instance.PlayClip("step");
                currentQuestValue++;
                UIController.instance.UpdateQuest();
                hole.helper.gameObject.SetActive(false);
                UIController.instance.ShowLeftQuestLabel();
            }
            hole.pickup = PickUpType.NONE;
            hole.item.gameObject.SetActive(false);
            PlayerBarBheaviour.instance.OnEatSomething();
            StaticVars.lastGainedExp += 5;
    }

    /// <summary>
    /// Reports type 1, resets the consecutive-loss count and leaves play; after 0.7 s it joins the
    /// same reload path as a loss.
    /// </summary>
    public void OnQuestComplete()
    {
        ReportData(1);
        AudioManager.instance.PlayClip("win");
        StaticVars.completedQuest = true;
        PlayerBarBheaviour.instance.CompleteAnimation();
        StaticVars.tries = 0;
        instance.state = gameState.MENU;
        Invoke("OnFinishLostAnimation",0.7f);
    }
    
    
    /// <summary>
    /// Checks run in order: level 12 or higher opens the dev panel, a saved "finishbreak" opens the
    /// break screen, then a completed quest or up to two losses show the experience bar, while a
    /// third consecutive loss shows the stuck panel.
    /// </summary>
    public void OnCanShowMenu()
    {
        if (instance.currentLevel >= 12)
        {
            UIController.instance.devPanel.SetActive(true);
            return;
        }
        if (PlayerPrefs.HasKey("finishbreak"))
        {
            BreakController.instance.Config();
            return;
        }
        if (StaticVars.completedQuest)
        {
            UIController.instance.StartCoroutine("UpdateExperienceBar");
        }
        else
        {
            if (StaticVars.tries > 2)
            {
                UIController.instance.stuckPanel.SetActive(true);
            }
            else
            {
                UIController.instance.StartCoroutine("UpdateExperienceBar");
            }
        }
    }

    

    /// <summary>
    /// Persists only experience; the level is saved in OnLevelUp and ForceLevel.
    /// </summary>
    public void UpdateExp()
    {
        PlayerPrefs.SetInt("exp", currentExp);
    }

    /// <summary>
    /// Experience restarts at 0 on each new level; both values are saved immediately. "qid" is
    /// deleted, as in ForceLevel, since it indexes the old level's quest list.
    /// </summary>
    public void OnLevelUp()
    {
        currentExp = 0;
        currentLevel++;
        
        PlayerPrefs.DeleteKey("qid");
        PlayerPrefs.SetInt("exp",currentExp);
        PlayerPrefs.SetInt("lvl", currentLevel);
        UIController.instance.UpdateLevel();
    }

    

    /// <summary>
    /// Reports type 0, counts a consecutive loss, shakes the camera vertically for 0.3 s and starts
    /// the reload path after 0.8 s.
    /// </summary>
    public void OnLost()
    {
        AudioManager.instance.PlayClip("lost");
        ReportData(0);
        StaticVars.tries++;
        instance.state = gameState.MENU;
        CameraMovement.instance.transform.DOShakePosition(0.3f,new Vector3(0,1.5f,0),30,90,false,true);
        Invoke("OnFinishLostAnimation",0.8f);
    }

    /// <summary>
    /// Second stage of the end sequence: loading overlay, then another 0.8 s before the scene
    /// reload.
    /// </summary>
    public void OnFinishLostAnimation()
    {
        UIController.instance.ShowFinishLoading();
        Invoke("LoadSceneDelayed", 0.8f);

    }

    public void LoadSceneDelayed()
    {
        // Pooled objects are recycled before the scene they live in is replaced.
        FenberioPool.instance.RecycleAll();
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Jumps straight to level l, resets experience like OnLevelUp, and reloads the scene
    /// immediately without reporting the level.
    /// </summary>
    public void ForceLevel(int l)
    {
        instance.currentLevel = l;
        instance.currentExp = 0;
        PlayerPrefs.DeleteKey("qid");
        PlayerPrefs.SetInt("exp", currentExp);
        PlayerPrefs.SetInt("lvl", currentLevel);
        FenberioPool.instance.RecycleAll();
        SceneManager.LoadScene(1);
    }
    
    #region Network
    
    /// <summary>
    /// Callers pass 1 for a completed quest and 0 for a loss.
    /// </summary>
    public void ReportData(int type)
    {
        

        StartCoroutine("TryReportData", type);
    }

    public IEnumerator TryReportData(int type)
    {
        WWWForm wf = new WWWForm();
        wf.AddField("lvl", currentLevel.ToString());
        wf.AddField("quest", ((int)currentQuest.type).ToString());
        wf.AddField("type", type.ToString());
        wf.AddField("steps", currentPoints.ToString());
        
        // The run's steps are added to the saved "pasos" total before the request, so they are
        // kept whatever the server answers.
        PlayerPrefs.SetInt("pasos", PlayerPrefs.GetInt("pasos")+currentPoints);
        WWW www = new WWW(urlBase + "/reportdata/", wf);
        
        yield return www;

        // The outcome is only logged; there is no retry.
        if (!string.IsNullOrEmpty(www.error))
        {
            OnlineDebug(false, "www.error:" + www.error);
            OnlineDebug(false, "www.text:" + www.text);
        }
        else
        {
            OnlineDebug(false, "www.text:" + www.text);
        }
        www.Dispose();
    }
    public void ReportNewLevel()
    {
        StartCoroutine("TryReportNewLevel");
    }

    public IEnumerator TryReportNewLevel()
    {
        // Tags the device with its level before posting the accumulated "pasos" total.
        OneSignal.SendTag("level",currentLevel.ToString());
        WWWForm wf = new WWWForm();
        wf.AddField("lvl",currentLevel.ToString());
        wf.AddField("pasos",PlayerPrefs.GetInt("pasos",0));
        // The total is cleared once it is in the form, before any response arrives.
        PlayerPrefs.SetInt("pasos", 0);
        
        WWW www = new WWW(urlBase+"/reportnewlevel/", wf);
        yield return www;
        www.Dispose();

    }
    
    public void VideoNewLevel()
    {
        StartCoroutine("TryVideoNewLevel");
    }
    /// <summary>
    /// Posts only the current level to the video endpoint; the response is discarded.
    /// </summary>
    public IEnumerator TryVideoNewLevel()
    {
        WWWForm wf = new WWWForm();
        wf.AddField("lvl",currentLevel.ToString());
        
        WWW www = new WWW(urlBase+"/videofornewlevel/", wf);
        yield return www;
        www.Dispose();

    }
    /// <summary>
    /// Writes only messages not flagged as errors, and only while debug is true.
    /// </summary>
    public void OnlineDebug(bool error, string msg)
    {
        if (debug)
        {
            if (!error)
            {
        Debug.Log(msg);
                
            }
        }
    }
    #endregion
}

/// <summary>
/// Per-level settings: lvl is the threshold for the extraSeconds bonus in StartPlaying, and quests
/// is the pool that "qid" indexes.
/// </summary>
[Serializable]
public class ExpLevel
{
    public int lvl;
    public int neededExp;
    public int extraSeconds;
    [SerializeField] public List<QuestData> quests;
    public GameObject item;

    /// <summary>
    /// -1 means no fixed first quest; any other value is an index into quests used right after a
    /// level-up.
    /// </summary>
    public int startQuestID;
}

/// <summary>
/// Bounds of the quest target: min included, max excluded.
/// </summary>
[Serializable]
public class QuestData
{
    public QuestType type;
    public int min;
    public int max;
}

[Serializable]
public class QuestText
{
    public QuestType type;
    public string text;
}

/// <summary>
/// Run cycle: MENU, then WAITING_TO_PLAY from StartPlaying, PLAYING on the first move, and back to
/// MENU on a loss or completion.
/// </summary>
public enum gameState
{
    MENU,
    WAITING_TO_PLAY,
    PLAYING
}

/// <summary>
/// The numeric value is sent as the "quest" field of reports, so reordering members changes the
/// reported numbers.
/// </summary>
public enum QuestType
{
    COLLECT_COINS,
    SLOW_WALL,
    LAUNCHER,
    TELEPORT,
    TELEPORT_PAST,
    SWITCH_LIGHT,
    LAVA_FLOOR
}
