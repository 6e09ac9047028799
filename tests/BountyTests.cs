/*
 * Runs daily bounty tasks through the running game and checks both the panel text and the saved
 * UserData. Each test works inside a Save scope and first calls StartWith, which starts the host
 * and puts a player past three games in front of a fresh bounties array holding the given tasks.
 * Tests then play a round or tap buttons with Play.Do, whose "show" step returns the screen text
 * that the assertions search. PlayARoundWithOneWord stops forming words once exactly one has been
 * formed, then waits for the return to the main menu. Every test ends with Host.Quit before its
 * Save scope is disposed.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BountyTests
{
    /// <summary>
    /// Read from the manager on every access rather than cached, so each test sees whatever data
    /// the manager holds at that moment.
    /// </summary>
    static UserData Data
    {
        get { return UserDataManager.Instance.Data; }
    }

    /// <summary>A new player past the tutorials, with these tasks in the first slots (the panel fills the others).</summary>
    static void StartWith(params Bounty[] tasks)
    {
        // The host is started before the data is edited, so the bounties set below are the ones
        // the scenes later read.
        Host.Start();
        Data.TotalNumOfGamesPlayed = 3;
        // All GameGlobals.NumDailyBounties slots start null; slots past tasks.Length stay null for
        // the panel to fill, and more tasks than slots would throw IndexOutOfRangeException.
        Data.Bounties = new Bounty[GameGlobals.NumDailyBounties];
        for (int i = 0; i < tasks.Length; i++)
        {
            // Each task is stamped with the current server time, so it dates from the same day as
            // the rest of the test.
            tasks[i].TimeIssued = GeneralService.Instance.TryGetServerTime;
            Data.Bounties[i] = tasks[i];
        }
    }

    static Bounty Task(BountyType type, int progress, int goal)
    {
        // Every task pays a reward of 100 with RewardType.Crystals; the claim test expects Coins
        // to rise by exactly that 100.
        return new Bounty { Type = type, Progress = progress, Goal = goal, RewardType = RewardType.Crystals, Reward = 100 };
    }

    /// <summary>A round in which one word is formed; it ends back in the main menu.</summary>
    static void PlayARoundWithOneWord()
    {
        SceneManager.LoadScene("GameScene");
        // Lets the scene start before any word is played.
        Play.Do("wait 1");
        // New and old words are counted together, so play stops as soon as one word of either kind
        // has been formed.
        Play.WordsUntil(() => ScoreController.NewWordsFormed.Length + ScoreController.OldWordsFormed.Length == 1);
        // RunUntil gives false if the main menu is not reached within the 200 limit, and the test
        // then fails here.
        Assert.True(EngineHost.RunUntil(() => Host.SceneName() == "MainMenuScene", 200f));
        Play.Do("wait 1");
    }

    [Fact]
    public void ARoundAdvancesATaskAndItsClaimPaysOnce()
    {
        // The Save scope is disposed at the end of the block even when an assertion throws.
        using (new Save())
        {
            // Progress 0 with goal 1: the single word of the round is enough to reach the goal.
            Bounty task = Task(BountyType.GetXWordsInAGame, 0, 1);
            StartWith(task);
            PlayARoundWithOneWord();

            string shown = Play.Do("tap BountyBtn", "show");
            Assert.Contains("BountyTitle: Form 1 words in 1 game", shown);
            Assert.Contains("BountyProgress: 1/1", shown);
            Assert.Contains("BountyBtnText: Claim", shown);

            // The first tap asks for the game-services sign-in, which Ok gives; the next claims.
            int coins = Data.Coins;
            // The first tap on the task's button asks for the sign-in instead of claiming, and the
            // coin count must not change.
            Assert.Contains("You have to sign in", Play.Do("tap " + task.Title + " Btn", "show"));
            Assert.Equal(coins, Data.Coins);
            Assert.DoesNotContain("LoginText", Play.Do("tap OkBtn", "show"));
            // The wait lets the claim finish before the screen text is read.
            shown = Play.Do("tap " + task.Title + " Btn", "wait 3", "show");
            Assert.Contains("Bounty claimed!", shown);
            // ToString("n0") groups thousands by the current culture, for example 1100 as "1,100"
            // under an English culture; the panel text is expected in that same form.
            Assert.Contains("Coins: " + (coins + 100).ToString("n0"), shown);
            Assert.Contains("BountyBtnText: Claimed", shown);

            // Tapping the claimed task again only gives the come-back-tomorrow message, and Coins
            // stays at coins + 100, so the claim paid once.
            Assert.Contains("Get a new bounty tomorrow!", Play.Do("tap OkBtn", "tap " + task.Title + " Btn", "show"));
            Assert.Equal(coins + 100, Data.Coins);
            Host.Quit();
        }
    }

    [Fact]
    public void PerGameTasksKeepTheBestRoundCumulativeTasksAddAndNoneIsClaimedBeforeItsGoal()
    {
        using (new Save())
        {
            // Both tasks start at 5 of 50; after a round with one word the per-game task keeps its
            // best round, 5, while the cumulative one adds 1 to reach 6.
            Bounty perGame = Task(BountyType.GetXWordsInAGame, 5, 50);
            Bounty cumulative = Task(BountyType.AccumulateXWords, 5, 50);
            StartWith(perGame, cumulative);
            PlayARoundWithOneWord();
            Assert.Equal(5, (int)perGame.Progress);
            Assert.Equal(6, (int)cumulative.Progress);

            int coins = Data.Coins;
            // 6 is below the goal of 50, so the claim is refused, no coins are paid and the task
            // stays unclaimed.
            Assert.False(BountyService.Instance.Claim(cumulative));
            Assert.Equal(coins, Data.Coins);
            Assert.False((bool)cumulative.IsClaimed);
            Host.Quit();
        }
    }

    [Fact]
    public void ASecondSkipOnTheSameDayIsRefused()
    {
        using (new Save())
        {
            StartWith(Task(BountyType.AccumulateXPoints, 0, 1000));
            // The main menu is loaded directly; no round is played in this test.
            SceneManager.LoadScene("MainMenuScene");
            Bounty first = Data.Bounties[0];
            // The tap on the task's button skips it, so slot 0 must then hold a different bounty.
            Play.Do("wait 1", "tap BountyBtn", "tap Achieve 1000 points in total Btn");
            Bounty next = Data.Bounties[0];
            Assert.NotSame(first, next);

            // A second skip on the new task is refused with a message and leaves it in slot 0; a
            // direct call to BountyService.Skip is refused as well.
            Assert.Contains("You can only skip each bounty once a day.", Play.Do("tap " + next.Title + " Btn", "show"));
            Assert.Same(next, Data.Bounties[0]);
            Assert.False(BountyService.Instance.Skip(next));
            Host.Quit();
        }
    }
}
