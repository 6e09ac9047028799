using Xunit;

public class TutorialTests
{
    [Fact]
    public void TheFiveLessonWordsInTurnLeadToTheMainMenu()
    {
        using (new Save())
        {
            Host.Start();
            foreach (string word in new[] { "FUN", "BEST", "WORD", "SUPER", "SPELL" })
            {
                string cells = Play.Cells(word);
                Assert.True(cells != null, word + " is not on the board");
                Play.Do("drag " + cells);
            }
            Play.Do("wait 3");
            Assert.Equal("MainMenuScene", Host.SceneName());
            Assert.Equal(1, UserDataManager.Instance.Data.TotalNumOfGamesPlayed);
            Host.Quit();
        }
    }

    [Fact]
    public void AWrongWordDoesNotAdvanceALesson()
    {
        using (new Save())
        {
            Host.Start();
            Play.Do("drag " + Play.Cells("NUF"));
            Assert.NotNull(Play.Cells("FUN"));
            Assert.Null(Play.Cells("BEST"));
            Host.Quit();
        }
    }
}
