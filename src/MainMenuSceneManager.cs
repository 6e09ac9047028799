using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that owns the main menu: shows one screen root at a time, refills lives from server
/// time each frame and runs the start-up chain of reward and prompt panels.
/// </summary>
public class MainMenuSceneManager : SolvaraMonoSingleton<MainMenuSceneManager>
{
	public enum Screens
	{
		Dictionary,
		Bounty,
		Play,
		Score,
		Lab,
		GameOver,

		/// <summary>
		/// Sentinel for "no screen yet", so the first SwitchScreens call from Awake is never
		/// skipped by the same-screen check.
		/// </summary>
		Null
	}

    public static Screens DefaultScreen = Screens.Play;

    public GameObject DictionaryRoot;
    public GameObject BountyRoot;
    public GameObject PlayRoot;
    public GameObject ScoreRoot;
    public GameObject LabRoot;
    public GameObject GameOverRoot;

    Screens _curScreen = Screens.Null;
    public tk2dUIItem DictionaryBtn;
    public tk2dUIItem BountyBtn;
    public tk2dUIItem PlayBtn;
    public tk2dUIItem ScoreBtn;
    public tk2dUIItem LabBoxBtn;
    private int _expToNextLvl;
    private int _curExp;

    protected override void Awake()
    {
        base.Awake();

        // Runs in Awake so exactly one root is active before any Start method, including
        // HeaderPanel's, runs.
        SwitchScreens(DefaultScreen);
    }

    IEnumerator Start ()
    {
        Resources.UnloadUnusedAssets();

        DictionaryBtn.OnClick += delegate { SwitchScreens(Screens.Dictionary); };
        BountyBtn.OnClick += delegate { SwitchScreens(Screens.Bounty); };
        PlayBtn.OnClick += delegate { SwitchScreens(Screens.Play); };
        ScoreBtn.OnClick += delegate { SwitchScreens(Screens.Score); };
        LabBoxBtn.OnClick += delegate { SwitchScreens(Screens.Lab); };

        // Everything below reads saved data, so it must wait until UserDataManager reports it is
        // initialized.
        while (!UserDataManager.Instance.IsInitialized) {
            yield return null;
        }

        // Baseline for CheckIfLeveledUp: level-ups are measured from the exp held when this scene
        // started.
        _expToNextLvl = UserDataManager.Instance.Data.CalculateCurExpRequiredToReachNextLevel();
        _curExp = UserDataManager.Instance.Data.Exp;
        UserDataManager.Instance.Data.OnExpChanged += CheckIfLeveledUp;

        var isFirstTimeInGame = UserDataManager.Instance.Data.TotalNumOfGamesPlayed == 1;
        // A count of exactly 1 means the player has just finished their first game; the tutorial
        // replaces every later panel and prompt in this method.
        if (isFirstTimeInGame) {
            Instantiate(Resources.Load<GameObject>("GuidedTutorial"));

            yield break;
        }

        if (!UserDataManager.Instance.Data.IsAudioOn) {
            AudioListener.volume = 0;
        }

        #region Update stuffs that we need to update every time we update the game version.

        // After an app update the lives clock restarts from 0, so the next UpdateLives sees a very
        // large elapsed time and refills lives to the cap.
        if (UserDataManager.Instance.Data.LastRunClientVersion < GameGlobals.Build) {
            //We need to update last run client version.
            UserDataManager.Instance.Data.LastRunClientVersion = GameGlobals.Build;

            //Reset the timestamp for last lives gained.
            UserDataManager.Instance.Data.LastTimeLifeWasGained = 0;
        }

        #endregion
        
        //Check for weekly high score.
        var weekNumber = Utility.UnixTimeToWeek(GeneralService.Instance.TryGetServerTime);
        // The weekly panel is awaited before the level-up and daily panels so they don't stack on
        // screen.
        if (weekNumber > UserDataManager.Instance.Data.LastWeekWeeklyHighScoreRewardClaimed) {
            //A new week has started.  We need to process the pending rewards if any.
            WeeklyHighScoreRewardsPanel.Instance.AnimateIn();

            while (WeeklyHighScoreRewardsPanel.Instance.IsShowing) {
                yield return null;
            }
        }

        //Check if we have any pending level up rewards
        if (LevelUpPanel.Reference != null && LevelUpPanel.Instance.IsShowing) {
            while (LevelUpPanel.Instance.IsShowing) {
                yield return null;
            }
        }

        //Anyhow if we habe any pending daily rewards we will also need to give that as well.
        if (DailyRewardsPanel.IsDailyLoginRewardAvailable()) {
            // The daily reward waits until the game-over screen is closed, so it never opens over
            // it.
            while (MainMenuSceneManager.Instance.GameOverRoot.activeSelf) {
                yield return null;
            }

            DailyRewardsPanel.Instance.AnimateIn();
            // Claiming a daily reward also restarts the per-day game count.
            UserDataManager.Instance.Data.GamesPlayedToday = 0;
        }
        GeneralService.Instance.OnGetTimeComplete += HandleGetTimestampComplete;

        #region Reset games played today

        if (UserDataManager.Instance.Data.GamesPlayedTodayResetTimestamp == 0) {
            UserDataManager.Instance.Data.GamesPlayedTodayResetTimestamp = GeneralService.Instance.TryGetServerTime;
        } else {
            // 86400 seconds is one day; the count resets only once a full day has passed since the
            // last reset, not at midnight.
            if (UserDataManager.Instance.Data.GamesPlayedTodayResetTimestamp + 86400 < GeneralService.Instance.TryGetServerTime) {
                UserDataManager.Instance.Data.GamesPlayedTodayResetTimestamp = GeneralService.Instance.TryGetServerTime;
                UserDataManager.Instance.Data.GamesPlayedToday = 0;
            }
        }

        #endregion

        #region Appreciation dialogs.

        // Each prompt is flagged as shown as soon as it opens, so it appears at most once. Past 30
        // games with neither flag set, the review prompt opens first and the community one on a
        // later visit, since both share the dialog panel.
        if (!UserDataManager.Instance.Data.IsShownReview && UserDataManager.Instance.Data.TotalNumOfGamesPlayed > 14) {
            DialogFloatingPanel.Instance.AnimateIn();
            DialogFloatingPanel.Instance.UpdatePanel("Review", "Thank you for playing Spell Words! Would you like to give us an app review?", "Yes", "No");
            DialogFloatingPanel.Instance.OkBtn.OnClick += OnDialogFloatingPanelOkBtnClick_Review;
            UserDataManager.Instance.Data.IsShownReview = true;
        } else if (!UserDataManager.Instance.Data.IsShownCommunityPage && UserDataManager.Instance.Data.TotalNumOfGamesPlayed > 30) {
            DialogFloatingPanel.Instance.AnimateIn();
            DialogFloatingPanel.Instance.UpdatePanel("Community", "Thank you for playing Spell Words! Would you like to visit our community page?", "Yes", "No");
            DialogFloatingPanel.Instance.OkBtn.OnClick += OnDialogFloatingPanelOkBtnClick_Community;
            UserDataManager.Instance.Data.IsShownCommunityPage = true;
        }

        #endregion
    }

    private void OnDialogFloatingPanelOkBtnClick_Review()
    {
        Application.OpenURL(GameGlobals.StoreLink);
    }

    private void OnDialogFloatingPanelOkBtnClick_Community()
    {
        Application.OpenURL(GameGlobals.CommunityPage);
    }

    private void CheckIfLeveledUp()
    {
        var newExp = UserDataManager.Instance.Data.Exp;
        // Compares the exp gained since the last level-up with the amount the next level needs;
        // e.g. baseline 100 and 50 needed, so the panel opens once exp reaches 150.
        if (newExp - _curExp >= _expToNextLvl) {
            LevelUpPanel.Instance.AnimateIn();

            _expToNextLvl = UserDataManager.Instance.Data.CalculateCurExpRequiredToReachNextLevel();
            _curExp = newExp;
        }
    }

    /// <summary>
    /// Handlers are removed only if the singletons still exist, so no instance is created while the
    /// scene is torn down.
    /// </summary>
    protected override void OnDestroy()
    {
        if (GeneralService.Reference != null) {
            GeneralService.Instance.OnGetTimeComplete -= HandleGetTimestampComplete;
        }

        if (UserDataManager.Reference != null) {
            UserDataManager.Instance.Data.OnExpChanged -= CheckIfLeveledUp;
        }

        base.OnDestroy();
    }

    private void HandleGetTimestampComplete(bool success)
    {
        if (!success) { return; }

        //Check if we have any pending daily login reward
        if (DailyRewardsPanel.IsDailyLoginRewardAvailable()) {
            DailyRewardsPanel.Instance.AnimateIn();
        }
    }

    public void SwitchScreens(Screens screen)
    {
        // Ignores a switch to the current screen so the roots aren't toggled again.
        if (_curScreen == screen)
            return;

        _curScreen = screen;
        DictionaryRoot.SetActive(screen == Screens.Dictionary);
        BountyRoot.SetActive(screen == Screens.Bounty);
        PlayRoot.SetActive(screen == Screens.Play);
        ScoreRoot.SetActive(screen == Screens.Score);
        LabRoot.SetActive(screen == Screens.Lab);
        GameOverRoot.SetActive(screen == Screens.GameOver);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Back/Escape asks before quitting, but not while the on-screen keyboard or another
            // dialog is open.
            if (!TouchScreenKeyboard.visible && !DialogFloatingPanel.Instance.IsShowing) {
                DialogFloatingPanel.Instance.AnimateIn();
                DialogFloatingPanel.Instance.UpdatePanel("Quit", "Do you wish to exit the game?", "Ok", "Cancel");
                DialogFloatingPanel.Instance.OkBtn.OnClick += OnDialogFloatingPanelOnOkBtnClick;
                DialogFloatingPanel.Instance.CancelBtn.OnClick += OnDialogFloatingPanelCancelBtnClick;
            }
        }
            
        UpdateLives();
    }

    void UpdateLives()
    {
        var curLives = UserDataManager.Instance.Data.Lives;
        //Make sure we don't update lives anymore after it has reached its max.
        if (curLives >= 5) { return; }

        var lastTimeALifeWasGained = UserDataManager.Instance.Data.LastTimeLifeWasGained;
        var timeSinceLastLifeGained = GeneralService.Instance.TryGetServerTime - lastTimeALifeWasGained;
        // Integer division gives whole lives earned; e.g. 2.5 intervals elapsed gives 2 lives.
        var calculatedLives = timeSinceLastLifeGained / GameGlobals.TimeBeforeNewLifeIsGenerated;

        //Donot add lives whenever no time has passed since last life gained.
        if (calculatedLives <= 0) { return; }
       
        curLives += calculatedLives;

        //Make sure that the current lives is below the max.
        if (curLives >= 5) {
            curLives = 5;
            UserDataManager.Instance.Data.LastTimeLifeWasGained = GeneralService.Instance.TryGetServerTime;
        } else {
            //We need to reset the last time a life was gained so that we can calculate the time still left without missing any seconds.
            var lastTimeALifeWasGainedAbsolute = calculatedLives * GameGlobals.TimeBeforeNewLifeIsGenerated + lastTimeALifeWasGained;
            UserDataManager.Instance.Data.LastTimeLifeWasGained = lastTimeALifeWasGainedAbsolute;
        }

        UserDataManager.Instance.Data.Lives = curLives;
    }

    void OnDialogFloatingPanelOnOkBtnClick()
    {
        FadeCamera.FadeOut(() => Application.Quit(), 0.3f);
    }

    void OnDialogFloatingPanelCancelBtnClick()
    {
        DialogFloatingPanel.Instance.OkBtn.OnClick -= OnDialogFloatingPanelOnOkBtnClick;
        DialogFloatingPanel.Instance.CancelBtn.OnClick -= OnDialogFloatingPanelCancelBtnClick;
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus) { return; }

        //We need to update time stamp on resume in order to handle the lives.
        //We also want to update the time stamp on gain focus with the assumption that 
        //the user gains focus manually.  This is due to the possibility that time stamp has elapsed.
        if (GeneralService.Instance.TimePastSinceLastPull > 3600) {
            GeneralService.Instance.GetServerTimeStamp();
        }
    }
}
