/*
 * Drives the main menu through Play.Do scripts (tap, show, wait, scroll, type, key, pause, resume)
 * and checks both the text dump of the screens and the live UserData object the scene reads and
 * writes. Most tests start through Menu, which writes a known save state and loads the scene on
 * the Play screen. They then change fields of the returned data while the scene runs, and later
 * waits or taps show how the scene reacted. Each test runs inside a using Save block and ends with
 * Host.Quit; tests that check persistence quit and start Host again in between.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// The number of seconds between two regenerated lives. It is read once, when the class is
    /// first used.
    /// </summary>
    static readonly int Interval = GameGlobals.TimeBeforeNewLifeIsGenerated;

    /// <summary>
    /// Read again on each use, so two reads can differ as the clock moves on.
    /// </summary>
    static int Now { get { return GeneralService.Instance.TryGetServerTime; } }

    /// <summary>
    /// A player past the tutorials on the Play screen; today's daily reward taken, this week's
    /// reward not yet due, no version-update refill. The setup changes the save first.
    /// </summary>
    static UserData Menu(Action<UserData> setup = null)
    {
        // Setting LastTimeLifeWasGained to now means no life is regenerated during the test unless
        // the test moves it back.
        Host.Start();
        UserData data = UserDataManager.Instance.Data;
        data.TotalNumOfGamesPlayed = 5;
        data.LastRunClientVersion = GameGlobals.Build;
        data.LastDayDailyRewardClaimed = Utility.UnixTimeToDay(Now);
        data.LastTimeLifeWasGained = Now;
        // setup runs after these defaults, so it can override them before the scene first reads
        // the save. For example, d.LastDayDailyRewardClaimed-- makes today's reward due again.
        if (setup != null)
            setup(data);
        // DefaultScreen must be set before LoadScene, because the scene picks its opening screen
        // from it while loading.
        MainMenuSceneManager.DefaultScreen = MainMenuSceneManager.Screens.Play;
        SceneManager.LoadScene("MainMenuScene");
        // The wait lets the scene finish starting. The returned data is the live object, so later
        // writes to it reach the running scene.
        Play.Do("wait 3");
        return data;
    }

    [Fact]
    public void TheHeaderFollowsTheSaveAndOpensSettings()
    {
        using (new Save())
        {
            UserData data = Menu();
            data.Exp = 150; // a level up refills lives to five
            data.Lives = 3;
            data.Coins = 620;
            string shown = Play.Do("wait 3", "show", "tap SettingsBtn", "show");
            Assert.Contains("Level: 2", shown);
            Assert.Contains("Coins: 620", shown);
            Assert.Contains("Lives: 3", shown);
            Assert.Contains("panels: SettingsPanel", shown);
            // Only the "v" prefix is checked, so the check holds for any build number.
            Assert.Contains("Version: v", shown);
            Host.Quit();
        }
    }

    [Fact]
    public void ALevelUpSaysTheLivesAreFullAgainOnlyWhenItRefilledThem()
    {
        using (new Save())
        {
            UserData data = Menu(d => { d.Lives = 3; });
            data.Exp = 150;
            // Exp 150 reaches level 2, and because lives were 3 the level-up refills them to 5 and
            // says so.
            Assert.Contains("Your lives are full again!", Play.Do("wait 3", "show"));
            Assert.Equal(5, data.Lives);
            Play.Do("tap LevelUpCloseBtn");
            // A second level-up still opens the panel, but lives are already 5, so there is no
            // refill message.
            data.Exp = 10000;
            string shown = Play.Do("wait 3", "show");
            Assert.Contains("panels: LevelUpPanel", shown);
            Assert.DoesNotContain("Your lives are full again!", shown);
            Host.Quit();
        }
    }

    [Fact]
    public void ThePlayScreenCountsLivesAndSendsAPlayerWithoutLivesToTheHearts()
    {
        using (new Save())
        {
            UserData data = Menu(d => { d.Lives = 7; });
            string shown = Play.Do("show");
            Assert.Contains("Heart5: heart", shown);
            // Seven lives show as five hearts plus "+2".
            Assert.Contains("ExtraLivesText: +2", shown);

            data.Lives = 0;
            // With 0 lives and the last life 100 s ago, the countdown starts at Interval minus 100
            // s.
            data.LastTimeLifeWasGained = Now - 100;
            shown = Play.Do("tap playButton", "show");
            Assert.DoesNotContain("Heart1: heart", shown);
            Assert.Contains("NextLife: Next Free Life: 8:1", shown);
            Assert.Contains("DialogTitle: Lives", shown);
            shown = Play.Do("tap OkBtn", "show");
            Assert.Contains("LabTitle: 10 Hearts", shown);
            // OK leads to the lab's hearts item; the scene stays MainMenuScene, so no game starts.
            Assert.Equal("MainMenuScene", Host.SceneName());
            Host.Quit();
        }
    }

    [Fact]
    public void LivesComeBackOnePerIntervalUpToFive()
    {
        using (new Save())
        {
            UserData data = Menu();
            // Two and a half intervals ago. For example, with Interval = 600, last = now - 1500,
            // so two lives come back (1 becomes 3) and the stamp moves forward by exactly 1200.
            // The half interval already spent counts toward the next life.
            int last = Now - Interval * 5 / 2;
            data.LastTimeLifeWasGained = last;
            data.Lives = 1;
            Play.Do("wait 1");
            Assert.Equal(3, data.Lives);
            Assert.Equal(last + 2 * Interval, data.LastTimeLifeWasGained);

            data.Lives = 4;
            // Three intervals have passed but only one life is missing, so lives stop at 5.
            data.LastTimeLifeWasGained = Now - Interval * 3;
            Play.Do("wait 1");
            Assert.Equal(5, data.Lives);
            Host.Quit();
        }
    }

    [Fact]
    public void TheLabUpgradesAPowerUpForItsCost()
    {
        using (new Save())
        {
            // Exp 5000 meets the level requirement for the upgrade.
            UserData data = Menu(d => { d.Exp = 5000; });
            Play.Do("tap LabBoxBtn", "tap UpgradeTabBtn", "tap Buy Inspiration");
            Assert.Equal(1, PowerUpsData.GetUserUpgradeLevel(PowerUpsEnum.Inspiration));
            Assert.Equal(2, data.GetStoredPowerUpCount(PowerUpsEnum.Inspiration));

            // The second purchase asks for 100 crystals first, and only OK pays it.
            string shown = Play.Do("tap Buy Inspiration", "show");
            Assert.Contains("Do you wish to purchase upgrade for 100 Crystals?", shown);
            shown = Play.Do("tap OkBtn", "show");
            Assert.Contains("Coins: 400", shown);
            Assert.Contains("LabLevel: Level 3", shown);
            shown = Play.Do("tap Info Inspiration", "show");
            Assert.Contains("in PowerUpDescriptionPanel:", shown);
            Host.Quit();
        }
    }

    [Fact]
    public void TheLabRefusesAnUpgradeBelowItsLevelOrWithoutTheCoins()
    {
        using (new Save())
        {
            UserData data = Menu(d => { d.Coins = 50; });
            string shown = Play.Do("tap LabBoxBtn", "tap UpgradeTabBtn", "tap Buy Freeze", "show");
            Assert.Contains("You have not met the level requirements", shown);
            Assert.Equal(0, PowerUpsData.GetUserUpgradeLevel(PowerUpsEnum.Freeze));
            data.Exp = 5000;
            // OK closes the level-requirement dialog. The first Buy Inspiration succeeds while
            // coins stay at 50; the second needs more than 50 and is refused.
            shown = Play.Do("tap OkBtn", "tap Buy Inspiration", "tap Buy Inspiration", "show");
            Assert.Contains("You do not have enough crystals", shown);
            Assert.Equal(50, data.Coins);
            Assert.Equal(1, PowerUpsData.GetUserUpgradeLevel(PowerUpsEnum.Inspiration));
            Host.Quit();
        }
    }

    [Fact]
    public void AGoodStuffItemIsGrantedOnlyWhenTheStoreAnswersPaid()
    {
        using (new Save())
        {
            UserData data = Menu();
            string shown = Play.Do("tap LabBoxBtn", "tap GoodStuffTabBtn", "tap Buy 10 Hearts", "show");
            Assert.Contains("DialogTitle: Purchase failed", shown);
            Assert.Equal(5, data.Lives);
            try
            {
                // Only products marked paid are granted. finally runs ClearForTest even when
                // Play.Do throws.
                BillingStandIn.SetPaidForTest(IAPData.GetPremiumItem(2).productId); // 10 Hearts
                BillingStandIn.SetPaidForTest(IAPData.GetPremiumItem(0).productId); // Double Coins
                shown = Play.Do("tap OkBtn", "tap Buy 10 Hearts", "tap Buy Double Coins", "show");
            }
            finally
            {
                BillingStandIn.ClearForTest();
            }
            // The hearts item adds 10 lives to the default 5.
            Assert.Equal(15, data.Lives);
            Assert.True(data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.DoubleCoinsUpgrade));
            Assert.Contains("BuyCost: BOUGHT", shown);
            Host.Quit();
        }
    }

    [Fact]
    public void TheDictionaryListsSearchesFiltersAndExplainsTheWords()
    {
        using (new Save())
        {
            UserData data = Menu(d => { d.Exp = 98; });
            foreach (string word in new[] { "APE", "BAT", "CAT", "DOG", "EEL", "FOX", "GNU", "HEN" })
                UserWordsLibrary.Instance.TryAddWord(word);
            UserWordsLibrary.Instance.MarkWordRead("WORDS");

            // After scrolling one step, BAT is at the top.
            Assert.Equal("BAT", Words(Play.Do("tap DictionaryBtn", "scroll DictionaryScrollableArea 1", "show"))[0]);
            Assert.Equal(new[] { "APE", "BAT", "CAT" }, Words(Play.Do("tap Bookmark", "show")).Take(3));

            Assert.Equal(new[] { "WORD", "WORDS" }, Words(Play.Do("type SearchInput WO", "show")));
            // A search with no match lists nothing, and Bookmark on that empty list leaves the
            // scroll value at 0.
            Assert.Empty(Words(Play.Do("type SearchInput XYZQ", "show")));
            Play.Do("tap Bookmark");
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<DictionaryPanel>().ScrollableArea.Value);  // an empty list stays at the top
            // Typing an empty text clears the search, so the toggle that follows works on the full
            // list.
            Play.Do("type SearchInput ");
            Assert.DoesNotContain("WORDS", Words(Play.Do("tap ToggleBtn", "show")));
            Play.Do("tap ToggleBtn");

            string shown = Play.Do("tap WORD", "show");
            Assert.Contains("MeaningWord: word", shown);
            Assert.Contains("WordMeaning: Noun", shown);
            // Opening WORD's meaning adds 5 experience (98 to 103), which is enough for level 2.
            Assert.Equal(103, data.Exp);
            Assert.Contains("NewLevel: Level 2", shown);
            Assert.Equal(9, UserWordsLibrary.Instance.CountWordLibrary(null, true));
            Host.Quit();
        }
    }

    /// <summary>The listed words, top to bottom.</summary>
    static string[] Words(string shown)
    {
        // Trimming first lets indented lines match. Substring(6) cuts the "Word: " prefix.
        return shown.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Word: ")).Select(l => l.Substring(6)).ToArray();
    }

    [Fact]
    public void TheAudioAndNotificationSettingsLastAcrossStarts()
    {
        using (new Save())
        {
            Menu();
            // Both settings are turned off, and the checks come after a restart, so they prove the
            // save kept them.
            Play.Do("tap SettingsBtn", "tap AudioBtn", "tap NotificationBtn");
            Host.Quit();

            Host.Start();
            string shown = Play.Do("tap SettingsBtn", "show");
            Assert.Contains("AudioBtnState: Audio: Off", shown);
            Assert.Contains("NotificationBtnState: Notifications: Off", shown);
            Assert.False(UserDataManager.Instance.Data.IsAudioOn);
            Host.Quit();
        }
    }

    [Fact]
    public void TheDailyRewardGrantsTheStacksCoinsOnceADay()
    {
        using (new Save())
        {
            // Moving the claimed day back by one makes today's reward due, and a stack of 2 makes
            // today the third stamp.
            UserData data = Menu(d => { d.LastDayDailyRewardClaimed--; d.DailyRewardStack = 2; });
            string shown = Play.Do("show");
            Assert.Contains("Day3Stamp: Today", shown);
            Assert.Contains("Day2Stamp: Claimed", shown);
            shown = Play.Do("tap DailyClaimBtn", "show");
            Assert.DoesNotContain("DailyRewardsPanel", shown);
            Assert.Equal(800, data.Coins);
            Assert.Equal(3, data.DailyRewardStack);
            // After the claim the reward is not offered again on the same day.
            Assert.False(DailyRewardsPanel.IsDailyLoginRewardAvailable());

            // After the seventh day the cycle starts again: day 1, then day 2 on the next day.
            data.DailyRewardStack = 7;
            foreach (string day in new[] { "Day1Stamp", "Day2Stamp" })
            {
                data.LastDayDailyRewardClaimed--;
                SceneManager.LoadScene("MainMenuScene");
                Assert.Contains(day + ": Today", Play.Do("wait 3", "show"));
                Play.Do("tap DailyClaimBtn");
            }
            Assert.Equal(2, data.DailyRewardStack);
            Host.Quit();
        }
    }

    [Fact]
    public void TheWeeklyRewardRanksThePlayerAndPaysOnceAWeek()
    {
        using (new Save())
        {
            int week = 0;
            // week keeps the current claimed week, and decrementing it makes the weekly reward
            // due. A score of 450 ranks fourth, between Expert's 600 and Intermediate's 300.
            UserData data = Menu(d => { week = d.LastWeekWeeklyHighScoreRewardClaimed; d.LastWeekWeeklyHighScoreRewardClaimed--; FacebookService.Instance.SendScore(450); });
            string shown = Play.Do("show");
            Assert.Contains("You are ranked 4th", shown);
            Assert.Contains("LivesGained: +3", shown);
            Assert.Contains("CoinsGained: +150", shown);
            Play.Do("tap WeeklyClaimBtn");
            // The reward adds 3 lives (5 to 8) and 150 coins (to 650), and the claimed week goes
            // back to the current one.
            Assert.Equal(8, data.Lives);
            Assert.Equal(650, data.Coins);
            Assert.Equal(week, data.LastWeekWeeklyHighScoreRewardClaimed);

            SceneManager.LoadScene("MainMenuScene");
            // After the claim, reloading the scene does not show the weekly panel again.
            Assert.DoesNotContain("WeeklyHighScoreRewardsPanel", Play.Do("show"));
            Host.Quit();
        }
    }

    [Fact]
    public void ARoundThatBeatsAComputerPlayerShowsTheRankUpAndTheCoinAdPaysTheRoundsCoinsOnce()
    {
        using (new Save())
        {
            UserData data = Menu();
            SceneManager.LoadScene("GameScene");
            Play.Do("wait 1");
            // Words are played until the score passes 100, which beats the computer player Novice.
            // The long wait lets the round end.
            Play.WordsUntil(() => ScoreController.TotalScore > 100);
            string shown = Play.Do("wait 100", "show");
            MainMenuSceneManager.DefaultScreen = MainMenuSceneManager.Screens.Play;
            Assert.Contains("RankUpPanel", shown);
            Assert.Contains("Name: Novice", shown);
            Assert.Contains("FriendScore: " + ScoreController.TotalScore, shown);

            int coins = data.Coins;
            // The coin amount is read from the text after "CoinsGained: +" up to the end of that
            // line.
            int gained = int.Parse(shown.Split("CoinsGained: +")[1].Split('\n')[0]);
            Assert.True(gained > 0);
            // The second tap finds no active button, so the ad pays the round's coins only once.
            Assert.Contains("no active button", Play.Do("tap VideoLastGameOriginalItem", "tap VideoLastGameOriginalItem"));
            Assert.Equal(coins + gained, data.Coins);
            Host.Quit();
        }
    }

    [Fact]
    public void EscapeAsksBeforeQuitting()
    {
        using (new Save())
        {
            Menu();
            Assert.Contains("DialogTitle: Quit", Play.Do("key Escape", "show"));
            Play.Do("tap OkBtn");
            Assert.True(EngineHost.QuitRequested);
            Host.Quit();
        }
    }

    [Fact]
    public void AfterFifteenGamesTheReviewPromptOpensTheStore()
    {
        using (new Save())
        {
            // The standard error writer is kept so that finally can restore it. The opened links
            // are read from what was written there.
            TextWriter stderr = Console.Error;
            var log = new StringWriter();
            try
            {
                // Past thirty games the community prompt is due too; it waits for a later visit.
                UserData data = Menu(d => { d.TotalNumOfGamesPlayed = 31; });
                Assert.Contains("DialogTitle: Review", Play.Do("show"));
                Console.SetError(log);
                Play.Do("tap OkBtn");
                Assert.True(data.IsShownReview);
                Assert.False(data.IsShownCommunityPage);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("[OpenURL] " + GameGlobals.StoreLink, log.ToString());
            Assert.DoesNotContain("[OpenURL] " + GameGlobals.CommunityPage, log.ToString());
            Host.Quit();
        }
    }

    [Fact]
    public void OnPauseTheNotificationsAreScheduledOnlyWhileSwitchedOn()
    {
        using (new Save())
        {
            Menu(d => { d.Lives = 2; d.LastTimeLifeWasGained = Now - 250; });
            // scheduled is the live list, so reading it after pause sees what pause added or
            // removed.
            var scheduled = NPBinding.NotificationService.ScheduledNotifications;
            Play.Do("pause");
            string livesId = PreviewLabs.PlayerPrefs.GetString("LivesNotificationId");
            string comeBackId = PreviewLabs.PlayerPrefs.GetString("MIANotificationId");
            Assert.Contains(scheduled, n => n.GetNotificationID() == livesId && n.AlertBody.Contains("regained all your hearts"));
            // Three lives to go, the first 250 s into its interval.
            DateTime full = DateTime.Now.AddSeconds(3 * Interval - 250);
            Assert.Contains(scheduled, n => n.GetNotificationID() == livesId && Math.Abs((n.FireDate - full).TotalSeconds) < 30);
            Assert.Contains(scheduled, n => n.GetNotificationID() == comeBackId);

            Play.Do("resume", "tap SettingsBtn", "tap NotificationBtn");
            // count is taken before the pause with notifications off. The pause then removes
            // exactly the two notifications, so the list shrinks by 2.
            int count = scheduled.Count;
            Play.Do("pause");
            Assert.Equal(count - 2, scheduled.Count);
            Assert.DoesNotContain(scheduled, n => n.GetNotificationID() == livesId || n.GetNotificationID() == comeBackId);
            Host.Quit();
        }
    }

    [Fact]
    public void BackAfterADayInTheBackgroundTheTimeIsAskedAgainAndTheNextDailyRewardOpens()
    {
        using (new Save())
        {
            Menu(d => { d.LastDayDailyRewardClaimed--; });
            Assert.Contains("Day1Stamp: Today", Play.Do("show"));
            // The day passes while the game is paused, so no panel opens until it is resumed.
            Assert.DoesNotContain("DailyRewardsPanel", Play.Do("tap DailyClaimBtn", "pause", "wait 86400", "show"));
            string shown = Play.Do("resume", "show");
            Assert.Contains("panels: DailyRewardsPanel", shown);
            Assert.Contains("Day2Stamp: Today", shown);
            // Resuming fetched the server time again within the last 5 s, and the new day opened
            // the day 2 reward.
            Assert.True(GeneralService.Instance.TimePastSinceLastPull < 5);
            Host.Quit();
        }
    }
}
