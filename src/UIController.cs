/*
 * Drives the menu, play HUD, tutorial and end-of-round experience screens by tweening UI with
 * DOTween and by reading and writing state on GameController and StaticVars. Start hides the top
 * zone and runs the loading fade, and that fade ends by calling GameController.OnCanShowMenu.
 * ShowMenu slides the buttons in, OnClickStartPlay slides them out, and OnMenuHidden then starts
 * play or the tutorial. During play, TimeRoutine counts the timer down while UpdateQuest and a
 * floating label report progress. After a round, UpdateExperienceBar moves
 * StaticVars.lastGainedExp into GameController.currentExp and branches to a level-up, a break or
 * the menu; the rewarded-video and cancel handlers restart it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Array = System.Array;
using UnityEngine.Advertisements;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awoken instance so other scripts can reach it.
    /// </summary>
    public static UIController instance;

    public Text superiorZoneAmountLabel;
    public Text progressBarLabel;
    public Transform playButton;
    public Transform settingsButton;
    public Transform freeExpButton;
    public Image menuPanelBackground;
    public GameObject menuPanel;
    public Image loadingPanelBackground;
    public Image loadingPanelOnReset;
    public Image titleImage;

    public Vector3 barMenuPosition;


    public Image superiorZoneBackground;
    public Slider bar;
    public GameObject newLevelPanel;
    public GameObject totalTimeUI;
    public Text totalTimeLabel;
    public Text leftTimeCenterLabel;
    public Text totalExpLabel;
    public Text resultQuestMessageLabel;
    public GameObject tutorialPanel;
    public GameObject breakPanel;
    public GameObject stuckPanel;
    public GameObject playButtons;
    public CanvasGroup playButtonsGroup;
    public GameObject devPanel;
    public GameObject backgroundNewLevel;
    public GameObject expPanel;
    public AnimationCurve leftTimeAlpha;
    public AnimationCurve leftTimeSize;
    public Text collectedExpLabel;
    public Text missionExpLabel;
    public Text collectedTimeExpLabel;
    public RectTransform superiorZoneRect;
    public Transform touchToStartLabel;
    public Text leftQuestLabel;
    public Text tutorialQuestLabel;
    public Text tutorialTimeLeftLabel;
    public Text multiplierText;
    public float timerInMenu;
    /// <summary>
    /// Cleared when play starts, which stops ShowLevelPanel from opening the level list afterwards.
    /// </summary>
    private bool canShowLevelPanel = true;
    /// <summary>
    /// Set when the experience bar fills. It makes UpdateExperienceBar skip rebuilding the exp
    /// panel and lets OnClickContinueAfterLevelUp resume the fill. At level 3 and above it also
    /// selects the break or dev panel.
    /// </summary>
    public bool justLeveled;
    public bool completedQuest;
    public UnityEngine.UI.Extensions.VerticalScrollSnap scrollView;
    [SerializeField] public List<TutorialStep> tutorialSteps;
    public bool onTutorial;
    /// <summary>
    /// Index into tutorialSteps of the step currently shown; reaching 4 ends the tutorial.
    /// </summary>
    public int tutorialPart;
    public GameObject backButton;


    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        superiorZoneBackground.enabled = false;
        // Buttons start off-screen so ShowMenu can slide them in.
        InitButtons();

        ShowLoading();

        if (GameController.instance.tutorialEnabled)
        {
            superiorZoneRect.gameObject.SetActive(false);
        }

        // Scrolls the level list to the current level's item, found by its sibling index.
        scrollView.GoToScreen(GameController.instance.levels[GameController.instance.currentLevel].item.transform.GetSiblingIndex());
        scrollView.StartingScreen = 8;
    }

    public void InitButtons()
    {
        // These off-screen positions are the same ones OnClickStartPlay tweens the buttons back
        // to.
        playButton.localPosition = new Vector3(900, -1200, 0);
        settingsButton.localPosition = new Vector3(-1140, -1060, 0);
        freeExpButton.localPosition = new Vector3(1140, -1060, 0);
    }

    public void ShowMenu()
    {
        // Starts the self-rescheduling idle animation loop, which OnClickStartPlay stops.
        PlayRandomAnim();
        menuPanel.SetActive(true);
        superiorZoneRect.gameObject.SetActive(true);

        // Staggered delays: free-exp moves first, play after 0.1 s, settings after 0.2 s.
        playButton.DOLocalMove(new Vector3(0, -385, 0), 0.3f).SetDelay(0.1f);
        settingsButton.DOLocalMove(new Vector3(-245, -160, 0), 0.3f).SetDelay(0.2f);
        freeExpButton.DOLocalMove(new Vector3(245, -160, 0), 0.3f);
    }

    public void ShowLevelPanel()
    {
        // Opens only in the MENU state and only before play has been started from this menu.
        if (GameController.instance.state == gameState.MENU && canShowLevelPanel)
        {
            backgroundNewLevel.SetActive(true);
            newLevelPanel.SetActive(true);
            HighLightLevel();
            backButton.SetActive(true);
        }
    }

    public void PlayRandomAnim()
    {
        string nuevaAnimacion = string.Empty;
        // There is a 70% chance of picking one of five named clips; otherwise the bostezo clip
        // plays. The integer Random.Range excludes its upper bound, so indices 0 to 4 can all come
        // up.
        if (UnityEngine.Random.value > 0.3f)
        {
            string[] anims = new[] {"normal", "happy_2", "happy3", "happy4", "angry"};
            nuevaAnimacion = anims[UnityEngine.Random.Range(0, anims.Length)];
        }
        else
        {
            nuevaAnimacion = "bostezo";
        }

        PlayerBarBheaviour.instance.anim.Play(nuevaAnimacion);

        // Reschedules itself by name after 3 to 7 seconds. CancelInvoke in OnClickStartPlay uses
        // the same name to stop it.
        Invoke("PlayRandomAnim", UnityEngine.Random.Range(3f, 7f));
    }

    public void OnClickStartPlay()
    {
        CancelInvoke("PlayRandomAnim");
        canShowLevelPanel = false;
        playButton.DOLocalMove(new Vector3(900, -1200, 0), 0.3f);
        settingsButton.DOLocalMove(new Vector3(-1140, -1060, 0), 0.3f).SetDelay(0.2f);
        freeExpButton.DOLocalMove(new Vector3(1140, -1060, 0), 0.3f).SetDelay(0.1f);
        // OnMenuHidden runs when this fade ends, about 0.6 s after the click, once the buttons
        // have left.
        menuPanelBackground.DOFade(0, 0.3f).SetDelay(0.3f).OnComplete(OnMenuHidden);
        playButtons.SetActive(true);
        playButtonsGroup.DOFade(1, 0.3f);
    }

    public void OnMenuHidden()
    {
        menuPanel.SetActive(false);
        GameController.instance.StartPlaying();

        // Outside the tutorial the top zone grows into the play layout. In the tutorial, step 0's
        // UI is shown instead, and the zone hidden in Start stays off until step 4.
        if (!GameController.instance.tutorialEnabled)
        {
            ChangeSuperiorZoneToPlay();
        }
        else
        {
            tutorialPart = 0;
            tutorialSteps[tutorialPart].ui.SetActive(true);
        }
    }

    public void ChangeSuperiorZoneToPlay()
    {
        // Expands the top zone to 909 units tall at y -455 with 0.85 alpha and shows the
        // touch-to-start prompt. OnFirstMove and the tutorial end shrink it back to 313 at y -157.
        superiorZoneBackground.enabled = true;
        // ChangeStartValue(0) makes the fade start from transparent whatever the current alpha is.
        superiorZoneBackground.DOFade(0.85f, 0.4f).ChangeStartValue(0);
        touchToStartLabel.GetComponent<Text>().DOFade(1, 0.4f);
        UpdateTime();
        superiorZoneRect.DOAnchorPosY(-455f, 0.4f);
        superiorZoneRect.DOSizeDelta(new Vector2(superiorZoneRect.sizeDelta.x, 909), 0.4f);
    }

    public void HighLightLevel()
    {
        foreach (ExpLevel lvl in GameController.instance.levels)
        {
            // Every level item is dimmed to 0.3 alpha and relabelled with the term level_<lvl>;
            // the current level's item is then raised back to full alpha.
            lvl.item.GetComponent<CanvasGroup>().alpha = 0.3f;
            lvl.item.transform.GetChild(0).GetComponent<I2.Loc.Localize>().SetTerm("level_" + lvl.lvl.ToString());
        }

        GameController.instance.levels[GameController.instance.currentLevel].item.GetComponent<CanvasGroup>().alpha = 1f;
        // The scroll to the current item runs 0.1 s later through Invoke, not within this call.
        Invoke("GotoScreenDelayed", 0.1f);
    }

    public void GotoScreenDelayed()
    {
        scrollView.GoToScreen(GameController.instance.levels[GameController.instance.currentLevel].item.transform.GetSiblingIndex());
    }

    public void TutorialStepCompleted()
    {
        // Advances first, so the new step's arrow is shown and the previous step's arrow is
        // hidden. Step 0's UI is shown by OnMenuHidden.
        tutorialPart++;
        tutorialSteps[tutorialPart].ui.SetActive(true);
        if (tutorialSteps[tutorialPart].arrow != null)
        {
            tutorialSteps[tutorialPart].arrow.SetActive(true);
        }

        if (tutorialSteps[tutorialPart - 1].arrow != null)
        {
            tutorialSteps[tutorialPart - 1].arrow.SetActive(false);
        }

        // Reaching index 4 finishes the tutorial, re-enables the zone hidden in Start and applies
        // the same compact top-zone layout as OnFirstMove.
        if (tutorialPart == 4)
        {
            GameController.instance.OnTutorialFinish();
            superiorZoneRect.gameObject.SetActive(true);

            superiorZoneBackground.enabled = true;
            superiorZoneBackground.DOFade(0.6f, 0.4f).ChangeStartValue(0);
            touchToStartLabel.GetComponent<Text>().DOFade(0, 0.4f);
            superiorZoneRect.DOAnchorPosY(-157f, 0.4f);
            superiorZoneRect.DOSizeDelta(new Vector2(superiorZoneRect.sizeDelta.x, 313), 0.4f);
        }
    }

    public void OnFirstMove()
    {
        // Dims the play buttons to 0.3 alpha and collapses the top zone from the layout set by
        // ChangeSuperiorZoneToPlay.
        playButtonsGroup.DOFade(0.3f, 0.3f);
        
        superiorZoneBackground.DOFade(0.6f, 0.4f).ChangeStartValue(0);
        touchToStartLabel.GetComponent<Text>().DOFade(0, 0.4f);
        superiorZoneRect.DOAnchorPosY(-157f, 0.4f);
        superiorZoneRect.DOSizeDelta(new Vector2(superiorZoneRect.sizeDelta.x, 313), 0.4f);
    }

    public void OnClickSettings()
    {
    }

    public void OnClickFreeExp()
    {
    }

    public void ShowLoading()
    {
        // On first load the title fades after 1 s and the background after 1.5 s; later loads fade
        // only the reset panel. Both paths end in OnLoadingHidden.
        if (StaticVars.firstLoad)
        {
            loadingPanelBackground.gameObject.SetActive(true);
            titleImage.gameObject.SetActive(true);
            titleImage.DOFade(0, 0.5f).SetDelay(1);
            loadingPanelBackground.DOFade(0, 0.5f).SetDelay(1.5f).OnComplete(OnLoadingHidden);
        }
        else
        {
            loadingPanelOnReset.gameObject.SetActive(true);
            loadingPanelOnReset.DOFade(0, 0.5f).OnComplete(OnLoadingHidden);
        }


        // Cleared here, so every later call takes the reset-panel path.
        StaticVars.firstLoad = false;
    }

    public void ShowFinishLoading()
    {
        playButtons.SetActive(false);
        // Fades the reset panel in to cover the screen; ShowLoading later fades the same panel
        // out.
        loadingPanelOnReset.gameObject.SetActive(true);
        loadingPanelOnReset.DOFade(1, 0.5f);
    }

    public void OnLoadingHidden()
    {
        loadingPanelBackground.gameObject.SetActive(false);
        loadingPanelOnReset.gameObject.SetActive(false);

        GameController.instance.OnCanShowMenu();
    }

    public void UpdateTime()
    {
        // For example, a timer of 12 shows 12{.
        superiorZoneAmountLabel.text = GameController.instance.timer.ToString() + "{";

        // Hides the countdown label once the timer is above 5.
        if (GameController.instance.timer > 5)
        {
            leftTimeCenterLabel.gameObject.SetActive(false);
        }
    }

    public void ShowLeftQuestLabel()
    {
        // Kills any running move on the label so a new call restarts it. ShowAddTimeLabel shares
        // the same label.
        leftQuestLabel.transform.DOKill();
        leftQuestLabel.gameObject.SetActive(true);
        leftQuestLabel.text = GameController.instance.currentQuestValue.ToString() + "/" + GameController.instance.targetQuestValue.ToString();
        // Placed 2 units toward negative z from the player bar; it then rises 6 units over 0.8 s
        // and hides itself.
        leftQuestLabel.transform.position = PlayerBarBheaviour.instance.transform.position + -(Vector3.forward * 2f);
        leftQuestLabel.transform.DOMoveY(leftQuestLabel.transform.position.y + 6, 0.8f).SetDelay(0.1f).OnComplete(FinishMoveLeftQuestLabel);
    }

    public void ShowAddTimeLabel()
    {
        leftQuestLabel.transform.DOKill();
        leftQuestLabel.gameObject.SetActive(true);
        leftQuestLabel.text = "+5{";
        leftQuestLabel.transform.position = PlayerBarBheaviour.instance.transform.position + -(Vector3.forward * 2f);
        leftQuestLabel.transform.DOMoveY(leftQuestLabel.transform.position.y + 6, 0.8f).SetDelay(0.1f).OnComplete(FinishMoveLeftQuestLabel);
    }

    public void FinishMoveLeftQuestLabel()
    {
        leftQuestLabel.gameObject.SetActive(false);
    }

    public void UpdateQuest()
    {
        // Looks up the text for the current quest type and replaces * with the progress. For
        // example, 3 of 10 gives 3/10, and the bar tweens to 0.3.
        QuestText txt = GameController.instance.questTexts.Find(qt => qt.type == GameController.instance.currentQuest.type);
        progressBarLabel.text = I2.Loc.ScriptLocalization.Get(txt.text).Replace("*", GameController.instance.currentQuestValue.ToString() + "/" + GameController.instance.targetQuestValue.ToString());

        // BARRA
        bar.DOValue((float) GameController.instance.currentQuestValue / GameController.instance.targetQuestValue, 0.2f);

        // Completion is reported from here once the current value reaches the target.
        if (GameController.instance.currentQuestValue >= GameController.instance.targetQuestValue)
        {
            GameController.instance.OnQuestComplete();
        }
    }

    public void UpdateLevel()
    {
        superiorZoneAmountLabel.text = I2.Loc.ScriptLocalization.Get("level") + " " + GameController.instance.currentLevel.ToString();

        // TEXTOS DE EXP
        progressBarLabel.text = (GameController.instance.currentExp).ToString() + "/" + GameController.instance.levels[GameController.instance.currentLevel].neededExp + " XP";

        // BARRA DE EXP
        float barTargetValue = (float) GameController.instance.currentExp / GameController.instance.levels[GameController.instance.currentLevel].neededExp;
        // Set directly without a tween, unlike the quest bar in UpdateQuest.
        bar.value = barTargetValue;
    }

    public IEnumerator TimeRoutine()
    {
        // Each loop waits one second and removes one second through LostTime. The loop stops once
        // the timer is 0 or less.
        while (GameController.instance.timer > 0)
        {
            yield return new WaitForSeconds(1);
            GameController.instance.LostTime(1);

            // In the last five seconds the center label shows the remaining time. Its alpha and
            // scale are read from the curves at that value, and a punch is added.
            if (GameController.instance.timer <= 5)
            {
                leftTimeCenterLabel.gameObject.SetActive(true);
                leftTimeCenterLabel.text = GameController.instance.timer.ToString() + "{";
                var color = leftTimeCenterLabel.color;
                color.a = leftTimeAlpha.Evaluate(GameController.instance.timer);
                var size = leftTimeSize.Evaluate(GameController.instance.timer);
                leftTimeCenterLabel.transform.localScale = Vector3.one * size;
                leftTimeCenterLabel.color = color;
                leftTimeCenterLabel.transform.DOPunchScale(Vector3.one * 0.15f, 0.3f, 5, 0.2f);
            }

            yield return null;
        }
    }

    public void ShowExpPanel()
    {
        expPanel.SetActive(true);

        // Shows the raw amounts before combining them: checkpoints are added first, then 150 for a
        // completed quest, then the level multiplier is applied.
        collectedExpLabel.text = StaticVars.lastGainedExp.ToString() + "<size=70>XP</size>";

        collectedTimeExpLabel.text = StaticVars.lastCheckPoints.ToString() + "<size=70>XP</size>";

        StaticVars.lastGainedExp += StaticVars.lastCheckPoints;

        // The StaticVars flag is consumed here and kept on the completedQuest field.
        if (StaticVars.completedQuest)
        {
            PlayerBarBheaviour.instance.DoHappy();
            StaticVars.completedQuest = false;
            completedQuest = true;
            StaticVars.lastGainedExp += 150;
            missionExpLabel.text = "150<size=70>XP</size>";
            resultQuestMessageLabel.GetComponent<I2.Loc.Localize>().SetTerm("complete");
        }
        else
        {
            resultQuestMessageLabel.GetComponent<I2.Loc.Localize>().SetTerm("incomplete");
            PlayerBarBheaviour.instance.DoUnHappy();
            missionExpLabel.text = "0<size=70>XP</size>";
        }

        int multiplier = 1;

        // Multiplier by level: 6–9 gives ×2, 10–15 ×3, 16–19 ×4, and any other level ×1. For
        // example, 100 exp plus 20 checkpoints plus 150 quest at level 12 gives 270 × 3 = 810.
        if (GameController.instance.currentLevel > 5 && GameController.instance.currentLevel < 10)
        {
            multiplier = 2;
        }

        if (GameController.instance.currentLevel > 9 && GameController.instance.currentLevel < 16)
        {
            multiplier = 3;
        }

        if (GameController.instance.currentLevel > 15 && GameController.instance.currentLevel < 20)
        {
            multiplier = 4;
        }

        // lastGainedExp now holds the total that UpdateExperienceBar moves into the bar.
        StaticVars.lastGainedExp *= multiplier;

        totalExpLabel.text = StaticVars.lastGainedExp.ToString() + "<size=100>XP</size>";

        if (multiplier > 1)
        {
            multiplierText.gameObject.SetActive(true);
            multiplierText.text = "<size=240>X</size>" + multiplier.ToString();
        }
        else
        {
            multiplierText.gameObject.SetActive(false);
        }
    }

    public void HideExpPanel()
    {
        expPanel.SetActive(false);
    }

    public IEnumerator UpdateExperienceBar()
    {
        bool levelUp = false;

        // Runs the fill only when there is exp to add or a quest reward is still pending;
        // otherwise it goes straight to the final update.
        if (StaticVars.lastGainedExp > 0 || StaticVars.completedQuest)
        {
            // After a level-up the panel from the earlier pass is not rebuilt, so the remaining
            // exp is not multiplied again.
            if (!justLeveled)
            {
                ShowExpPanel();
            }

            yield return new WaitForSeconds(1);

            // Each frame moves one point from lastGainedExp into currentExp and plays a sound. A
            // click instead moves everything up to the level threshold at once. For example, with
            // 500 needed, 480 current and 50 pending, a click moves 20 and leaves 30, and the full
            // bar ends the loop.
            while (StaticVars.lastGainedExp > 0 && !levelUp)
            {
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    int expUntilLevel = GameController.instance.levels[GameController.instance.currentLevel].neededExp - GameController.instance.currentExp;

                    if (StaticVars.lastGainedExp >= expUntilLevel)
                    {
                        GameController.instance.currentExp = GameController.instance.currentExp + expUntilLevel;
                        StaticVars.lastGainedExp -= expUntilLevel;
                    }
                    else
                    {
                        GameController.instance.currentExp = GameController.instance.currentExp + StaticVars.lastGainedExp;
                        StaticVars.lastGainedExp = 0;
                    }
                }
                else
                {
                    AudioManager.instance.PlayClip("fill");
                    GameController.instance.currentExp++;
                    StaticVars.lastGainedExp--;
                }

                float barTargetValue = (float) GameController.instance.currentExp / GameController.instance.levels[GameController.instance.currentLevel].neededExp;
                progressBarLabel.text = (GameController.instance.currentExp).ToString() + "/" + GameController.instance.levels[GameController.instance.currentLevel].neededExp + " XP";
                bar.value = barTargetValue;

                // A full bar stops the loop with the rest still in lastGainedExp; the fill resumes
                // after the level-up panel.
                if (barTargetValue >= 1)
                {
                    levelUp = true;
                    justLeveled = true;
                }

                yield return null;
            }
        }

        if (levelUp)
        {
            OnLeveledUp();
        }
        else
        {
            // Without a level-up, the labels and stored exp are refreshed before leaving the
            // results screen.
            UpdateLevel();
            GameController.instance.UpdateExp();
            OnFinishBarAnimation();
        }
    }

    public void OnLeveledUp()
    {
        GameController.instance.OnLevelUp();
        GameController.instance.ReportNewLevel();

        // From level 3 on, a fresh level-up calls InitializeStuck with false.
        int levelToBreak = 3;

        if (GameController.instance.currentLevel >= levelToBreak && justLeveled)
        {
            BreakController.instance.InitializeStuck(false);
        }

        // Shows the level list with the new level highlighted. OnClickContinueAfterLevelUp closes
        // it and resumes the fill.
        newLevelPanel.SetActive(true);
        backButton.SetActive(true);
        HighLightLevel();
    }

    public IEnumerator TakeScreenShoot()
    {
        // The waits let the helper panel appear in a rendered frame before the capture and keep it
        // up until afterwards. The file name combines the level and the time of day.
        yield return new WaitForSeconds(0.1f);
        HelperPanel.instance.SetPanel(true);
        yield return new WaitForSeconds(0.1f);
        Application.CaptureScreenshot("levelUp_" + GameController.instance.currentLevel.ToString() + "_" + System.DateTime.Now.TimeOfDay + ".png");
        yield return new WaitForSeconds(0.1f);
        HelperPanel.instance.SetPanel(false);
        backButton.SetActive(true);
    }

    public void OnFinishBarAnimation()
    {
        HideExpPanel();

        // At level 3 or above after a level-up, levels from 12 show the dev panel and lower ones
        // get the break. Otherwise the menu returns, or in the tutorial play restarts directly.
        int levelToBreak = 3;

        if (GameController.instance.currentLevel >= levelToBreak && justLeveled)
        {
            if (GameController.instance.currentLevel >= 12)
            {
                devPanel.SetActive(true);
            }
            else
            {
                BreakController.instance.OnGetBreak();
            }
        }
        else
        {
            if (!GameController.instance.tutorialEnabled)
            {
                ShowMenu();
            }
            else
            {
                OnMenuHidden();
            }
        }
    }

    public void OnClickStuckVideo()
    {
        // Shows the ad only if one is ready; the result goes to HandleShowResult.
        if (Advertisement.IsReady())
        {
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult};
            Advertisement.Show(options);
        }
    }

    public void OnVideoFinished()
    {
        
        	// Increments the saved count of watched videos and sends it as a tag.
        	PlayerPrefs.SetInt("videos_total", PlayerPrefs.GetInt("videos_total", 0) + 1);
			OneSignal.SendTag("videos_total", PlayerPrefs.GetInt("videos_total", 0).ToString());
        
        // Resets tries and marks the quest complete, so the restarted fill grants the 150 bonus
        // through ShowExpPanel.
        StaticVars.tries = 0;
        StaticVars.completedQuest = true;
        stuckPanel.SetActive(false);
        GameController.instance.ReportData(2);
        StartCoroutine("UpdateExperienceBar");
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a finished video grants the reward; skipped and failed results do nothing.
        switch (result)
        {
            case ShowResult.Finished:
                OnVideoFinished();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

    public void OnClick_CancelVideo()
    {
        // Same reset as a finished video, but without the quest bonus.
        StaticVars.tries = 0;
        stuckPanel.SetActive(false);
        StartCoroutine("UpdateExperienceBar");
    }

    public void OnClickContinueAfterLevelUp()
    {
        backgroundNewLevel.SetActive(false);
        newLevelPanel.SetActive(false);
        // Resumes filling the bar only after a level-up; otherwise closing the panel just hides
        // it.
        if (justLeveled)
        {
            StartCoroutine("UpdateExperienceBar");
        }
    }

    public void OnClickAjustes()
    {
        AjustesManager.instance.Show();
    }

    public void OnClickBackFromAjustes()
    {
        AjustesManager.instance.Hide();
    }
}

/// <summary>
/// Inspector-editable tutorial step. ui is activated when the step begins, and arrow, when set, is
/// shown only while that step is current.
/// </summary>
[Serializable]
public class TutorialStep
{
    public GameObject ui;
    public bool disableOnFinish;
    public bool showBeforeArrive;
    public GameObject arrow;
}
