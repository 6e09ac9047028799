/*
 * Plays a round, replays it and checks that the same words come out. The first start counts three
 * games, so the next start skips both tutorials. Two words are formed in the recorded round, and
 * the sorted word lists of both runs are compared.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ReplayTests
{
    [Fact]
    public void ARecordedRoundPlayedBackFindsTheSameWords()
    {
        using (new Save())
        {
            Host.Start();
            UserDataManager.Instance.Data.TotalNumOfGamesPlayed = 3; // past both tutorials
            Host.Quit();
            Host.Start();
            Play.Do("tap playButton");
            Play.WordsUntil(() => ScoreController.NewWordsFormed.Length == 2);
            Play.Do("wait 100");
            List<string> found = WordsFound();
            Assert.Equal(2, found.Count);

            Play.Do("replay");
            Assert.Equal("GameScene", Host.SceneName());
            Play.Do("wait 100");
            Assert.Equal(found, WordsFound());
            Host.Quit();
        }
    }

    /// <summary>
    /// Merges the round's new and old words and sorts them, so the order in which they were found
    /// does not matter.
    /// </summary>
    static List<string> WordsFound()
    {
        var words = new List<string>(ScoreController.NewWordsFormed);
        words.AddRange(ScoreController.OldWordsFormed);
        words.Sort();
        return words;
    }
}
