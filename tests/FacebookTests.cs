using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Xunit;

public class FacebookTests
{
    [Fact]
    public void ACancelledLoginKeepsTheFirstLoginRewardAndAFailedFriendsRequestStillAnswers()
    {
        using (new Save())
        {
            Host.Start();
            UserDataManager.Instance.Data.TotalNumOfGamesPlayed = 3;
            Host.Quit();

            Host.Start();
            FB.CancelLoginForTest = true;
            Play.Do("tap ScoreBtn", "tap FacebookBtn");
            bool answered = false;
            FacebookService.Instance.RequestFacebookAppFriends(success => answered = true);
            Assert.True(answered);

            FB.CancelLoginForTest = false;
            Assert.Contains("You have received 20 lives", Play.Do("tap FacebookBtn", "show"));
            Host.Quit();
        }
    }

    [Fact]
    public void AFirstLoginWithoutACallbackAndAFailingScoreServerStillLoadTheRankingOnce()
    {
        using (Save save = new Save())
        {
            Host.Start();
            UserDataManager.Instance.Data.TotalNumOfGamesPlayed = 3;
            Host.Quit();

            Host.Start();
            FacebookService.Instance.Login();
            var ids = FacebookService.Instance.FbFriendScores.Select(s => s.fbid).ToList();
            Assert.Equal(ids.Distinct().Count(), ids.Count);
            Assert.Contains(Environment.UserName, FacebookService.Instance.FbAppFriends.Values);
            Host.Quit();

            // The next start logs in again and asks the score server, which fails: the score screen still opens its buttons.
            File.WriteAllText(save.File("scoreServer.json"), "down");
            Host.Start();
            // The pull's ten-second wait is static: a new process starts without one, unlike this test process.
            typeof(HighScorePanel).GetField("_lastPullTimestamp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            Play.Do("tap ScoreBtn", "tap GameCenterHighScoreBtn");
            Assert.True(UserDataManager.Instance.Data.IsSignedInGooglePlay);
            // Back up at once: the next visit asks again, without waiting out the ten seconds a success sets.
            File.WriteAllText(save.File("scoreServer.json"), "{\"" + UserDataManager.Instance.Data.FacebookId + "\": 4321}");
            Assert.Contains("FriendScore: 4,321", Play.Do("tap PlayBtn", "tap ScoreBtn", "show"));
            Host.Quit();
        }
    }
}
