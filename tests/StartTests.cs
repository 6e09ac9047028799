/*
 * Checks the scene a start opens: a fresh save opens the tutorial, whose board holds FUN, and once
 * one game is counted, a restart opens the main menu's power-up screen.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewPlayerStartsOnTheTutorialAndAPlayerWithAGameOnTheMainMenu()
    {
        using (new Save())
        {
            Host.Start();
            Assert.Equal("TutorialScene", Host.SceneName());
            Assert.NotNull(Play.Cells("FUN"));
            Host.Quit();

            Host.Start();
            UserDataManager.Instance.Data.TotalNumOfGamesPlayed = 1;
            Host.Quit();

            Host.Start();
            Assert.Equal("MainMenuScene", Host.SceneName());
            Assert.Contains("Pick a Powerup!", Play.Do("show"));
            Host.Quit();
        }
    }
}
