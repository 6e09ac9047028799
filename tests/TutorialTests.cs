/*
 * Plays the tutorial through Play. The five lesson words must be traced in order, and a lesson
 * advances only on its own word. The guide then walks the player through the lab, a purchase,
 * loading a slot and a paused second game. PlayTheLessons repeats the lessons for tests that start
 * after them.
 */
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
                // Each lesson's board must hold its word before the word can be dragged.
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
            // BEST belongs to the next lesson, so its absence shows the lesson did not advance.
            Assert.Null(Play.Cells("BEST"));
            Host.Quit();
        }
    }

    [Fact]
    public void TheGuideOverTheMainMenuWaitsForEachTapItAsksFor()
    {
        using (new Save())
        {
            Host.Start();
            PlayTheLessons();
            string[] steps =
            {
                "wait 1", "Hi there! Before we begin, let's visit the lab...",
                "tap LabBoxBtn", "Now, let's learn the Inspiration power-up spell!",
                "tap Buy Inspiration", "Right! Now back to the pre-game screen!",
                "tap PlayBtn", "Prepare your newly learned spell...",
                "tap InspirationBtn", "Well done! Let's get cracking!",
            };
            // Steps come in pairs: an action, then the guide text expected after it and a 2 s
            // wait.
            for (int i = 0; i < steps.Length; i += 2)
                Assert.Contains("GirlTextMesh: " + steps[i + 1], Play.Do(steps[i], "wait 2", "show"));
            Host.Quit();
        }
    }

    [Fact]
    public void TheSecondGamesRoundStaysPausedUntilAPowerUpButtonIsTapped()
    {
        using (new Save())
        {
            Host.Start();
            PlayTheLessons();
            Play.Do("tap LabBoxBtn", "tap Buy Inspiration", "tap PlayBtn", "tap InspirationBtn", "tap playButton");
            Assert.Equal(2, UserDataManager.Instance.Data.TotalNumOfGamesPlayed);
            float left = TimeController.Reference.GameTimeLeftUnChecked;
            Assert.Contains("GirlTextMesh: Inspiration lets you see", Play.Do("wait 3", "show"));
            // The clock has not moved while the guide is showing.
            Assert.Equal(left, TimeController.Reference.GameTimeLeftUnChecked);
            Assert.DoesNotContain("GirlTextMesh", Play.Do("tap InspirationBtn", "show"));
            // Tapping the power-up closes the guide and lets the clock run.
            Assert.True(TimeController.Reference.GameTimeLeftUnChecked < left);
            Host.Quit();
        }
    }

    /// <summary>The five lesson words in turn; the main menu has opened.</summary>
    static void PlayTheLessons()
    {
        foreach (string word in new[] { "FUN", "BEST", "WORD", "SUPER", "SPELL" })
            Play.Do("drag " + Play.Cells(word));
        Play.Do("wait 3");
    }
}
