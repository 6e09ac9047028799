/*
 * Checks how the player's score is ranked against the five computer players on the score screen
 * and in FacebookService, and how scores and login rewards last across restarts. Every test runs
 * inside a using Save block and splits its work into Host.Start and Host.Quit sessions: values set
 * in one session are checked only after the next Host.Start, so each check covers a full save and
 * load. Play.Do drives the screens and returns their text, and the tests read that text for Rank,
 * Name and FriendScore lines.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;

public class HighScoreTests
{
    /// <summary>"ME" or the computer player's name for each entry, in the order FacebookService holds them.</summary>
    static List<string> Ranking()
    {
        var names = new List<string>();
        // An fbid of "-1" marks the player; every other entry must carry a numeric id, because it
        // goes through int.Parse to look up the computer player's name, and a non-numeric id
        // throws.
        foreach (FBFriendScore s in FacebookService.Instance.FbFriendScores)
            names.Add(s.fbid == "-1" ? "ME" : AIPlayersData.Instance.GetName(int.Parse(s.fbid)));
        return names;
    }

    [Fact]
    public void TheScoreScreenRanksTheComputerPlayersAndMeByScore()
    {
        using (new Save())
        {
            Host.Start();
            UserDataManager.Instance.Data.TotalNumOfGamesPlayed = 3;
            UserDataManager.Instance.Data.HighScore = 450;
            Host.Quit();

            Host.Start();
            // left is the number of seconds until the next week boundary, with weeks 604800 s
            // long. For example, with 190800 s left the expected text is "Week ending in 2 days &
            // 5 hour", because 190800 / 86400 = 2, which is 172800 or more and so takes the
            // plural, and 190800 / 3600 % 24 = 5. Under a day only hours are shown, and under an
            // hour only minutes.
            int t = GeneralService.Instance.TryGetServerTime, left = (Utility.UnixTimeToWeek(t) + 1) * 604800 - t;
            // Both show dumps go into shown, so the entries below the fold are collected after the
            // scroll as well.
            string shown = Play.Do("tap ScoreBtn", "show", "scroll HighScoreScrollableArea 1", "show");
            string order = "";
            // Each value after ": " is joined with a space, so "Rank: 1.", "Name: GrandMaster" and
            // "FriendScore: 1,500" become "1. GrandMaster 1,500 ". This keeps rank, name and score
            // of each entry in a single string that Contains can match in order.
            foreach (string raw in shown.Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("Rank: ") || line.StartsWith("Name: ") || line.StartsWith("FriendScore: "))
                    order += line.Substring(line.IndexOf(": ") + 2) + " ";
            }
            Assert.Contains("1. GrandMaster 1,500 2. Master 1,000 3. Expert 600 4. ME 450 5. Intermediate 300", order);
            Assert.Contains("5. Intermediate 300 6. Novice 100", order);
            Assert.Contains("Week ending in " + (left >= 86400 ? $"{left / 86400} day{(left < 172800 ? "" : "s")} & {left / 3600 % 24} hour" : left >= 3600 ? $"{left / 3600} hour" : $"{left / 60} min"), shown);
            Host.Quit();
        }
    }

    [Fact]
    public void ANewHighScoreMovesMeUpAndATieLeavesTheComputerPlayerAhead()
    {
        using (new Save())
        {
            Host.Start();
            Assert.Equal(new[] { "GrandMaster", "Master", "Expert", "Intermediate", "Novice", "ME" }, Ranking());

            // 600 ties Expert's 600, and the player still stays behind Expert.
            FacebookService.Instance.SendScore(600);
            Assert.Equal(new[] { "GrandMaster", "Master", "Expert", "ME", "Intermediate", "Novice" }, Ranking());

            FacebookService.Instance.SendScore(601);
            Assert.Equal(new[] { "GrandMaster", "Master", "ME", "Expert", "Intermediate", "Novice" }, Ranking());
            // A lower score changes neither the ranking nor the stored high score.
            FacebookService.Instance.SendScore(300);
            Assert.Equal(new[] { "GrandMaster", "Master", "ME", "Expert", "Intermediate", "Novice" }, Ranking());
            Assert.Equal(601, UserDataManager.Instance.Data.HighScore);
            Host.Quit();
        }
    }

    [Fact]
    public void TheFacebookLoginPaysOnceAndAfterARestartTheScoreServerRanksThePlayerByName()
    {
        using (new Save())
        {
            Host.Start();
            UserData data = UserDataManager.Instance.Data;
            data.TotalNumOfGamesPlayed = 3;
            data.HighScore = 700;
            Host.Quit();

            Host.Start();
            data = UserDataManager.Instance.Data;
            int lives = data.Lives, coins = data.Coins;
            // The login pays 20 lives and 3000 coins. The third session's coin check proves that
            // the automatic login on restart does not pay a second time.
            Assert.Contains("You have received 20 lives", Play.Do("tap ScoreBtn", "tap FacebookBtn", "show"));
            Assert.Equal(lives + 20, data.Lives);
            Assert.Equal(coins + 3000, data.Coins);
            Assert.True(data.FacebookId.Length > 4);
            Host.Quit();

            // The next start logs in again by itself and asks the score server, which kept the sent high score.
            Host.Start();
            Assert.True(FacebookService.Instance.IsLoggedIn);
            Assert.Equal(coins + 3000, UserDataManager.Instance.Data.Coins);
            string shown = Play.Do("tap ScoreBtn", "show");
            // Removing "\r" makes the dump use "\n" only, so the Name line and the indented
            // FriendScore line below it match on any platform. Six entries means the five computer
            // players plus the logged-in player.
            Assert.Contains("Name: " + Environment.UserName + "\n  FriendScore: 700", shown.Replace("\r", ""));
            Assert.Equal(6, FacebookService.Instance.FbFriendScores.Count);
            Host.Quit();
        }
    }

    [Fact]
    public void TheBestsKeepTheHighestReadBackAfterARestartAndANewWeekMovesThisWeeksToLastWeek()
    {
        using (Save save = new Save())
        {
            Host.Start();
            ScoreService.Instance.SetHighScore(250);
            ScoreService.Instance.SetHighScore(120);
            Host.Quit();

            Host.Start();
            // "-1" is the player's own id. The later 120 did not overwrite the 250 in either best.
            Assert.Equal(250, ScoreService.Instance.GetWeeklyScoreFromDisk("-1"));
            Assert.Equal(250, ScoreService.Instance.GetAllTimeScoreFromDisk("-1"));
            Host.Quit();

            // The scores were last saved a week earlier.
            string path = save.File("scoreService.dat");
            // The save is decrypted, its loadedWeek is moved back one week, and it is encrypted
            // again. The next start then sees a week change: this week's 250 moves to last week,
            // the weekly best resets to 0 and the all-time best is kept.
            JObject saved = JObject.Parse(EncryptedFileStream.Read(path));
            saved["loadedWeek"] = (int)saved["loadedWeek"] - 1;
            EncryptedFileStream.Write(path, saved.ToString());

            Host.Start();
            Assert.Equal(250, ScoreService.Instance.UserLastWeekScore);
            Assert.Equal(0, ScoreService.Instance.GetWeeklyScoreFromDisk("-1"));
            Assert.Equal(250, ScoreService.Instance.GetAllTimeScoreFromDisk("-1"));
            Host.Quit();
        }
    }
}
