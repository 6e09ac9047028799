/*
 * Checks a plain round with no power-ups: Round starts the host with three games played and loads
 * GameScene directly. The tests then drive drags, multiplier tiles and the clock. Points holds
 * each letter's value, indexed by letter minus 'A', and Value sums those values so expected scores
 * are worked out apart from the game. Letters reads the board along a path of cells separated by
 * spaces.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoundTests
{
    //                             A  B  C  D  E  F  G  H  I  J  K  L  M  N  O  P  Q   R  S  T  U  V  W  X  Y  Z
    static readonly int[] Points = { 1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10 };

    static TileBoard Board
    {
        get { return TileBoardController.Reference.TileBoardInstance; }
    }

    /// <summary>A round in GameScene for a new player past both tutorials, with no power-up, past its "Go".</summary>
    static void Round()
    {
        Host.Start();
        UserDataManager.Instance.Data.TotalNumOfGamesPlayed = 3;
        // An empty power-up list, so the round starts with no slots loaded.
        PowerUpsController.AssignAttachedPowerUps(new PowerUpsEnum[0]);
        SceneManager.LoadScene("GameScene");
        Play.Do("wait 1");
    }

    /// <summary>
    /// Cells are "x,y" pairs separated by spaces, for example "0,0 1,0", and the letters come back
    /// in path order.
    /// </summary>
    static string Letters(string cells)
    {
        string s = "";
        foreach (string cell in cells.Split(' '))
            s += Board.GetTile(int.Parse(cell.Split(',')[0]), int.Parse(cell.Split(',')[1])).DisplayAlphabet;
        return s;
    }

    static int Value(string word)
    {
        // Takes upper-case letters only; any other character indexes outside Points. For example,
        // WORD gives 4 + 1 + 1 + 2 = 8.
        int sum = 0;
        foreach (char c in word)
            sum += Points[c - 'A'];
        return sum;
    }

    [Fact]
    public void AWordTracedOnTheSeededBoardScoresItsPointsAndEntersTheWordList()
    {
        using (new Save())
        {
            Round();
            // A bag rebuilt from the round's seed yields, column by column (x outer), the same
            // letters the board was filled with.
            var bag = AlphabetData.CreateShuffleBag(GameManager.Instance.RandomSeed);
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 5; y++)
                    Assert.Equal(bag.Next(), Board.GetTile(x, y).DisplayAlphabet);

            // The longest word of four letters or more on the board that the player's list does not hold yet.
            string word = null, cells = null;
            foreach (string w in File.ReadLines(Path.Combine(Application.dataPath, "words.txt")))
            {
                // Only a strictly longer word replaces the current one, and "..." sets the first
                // minimum at four letters, so among equal lengths the first found is kept.
                string c = w.Length > (word ?? "...").Length && w == w.ToLowerInvariant() && w != "spell" && w != "word" && w != "words"
                    ? Play.Cells(w.ToUpperInvariant()) : null;
                if (c != null)
                {
                    word = w.ToUpperInvariant();
                    cells = c;
                }
            }
            Assert.NotNull(word);
            int listed = UserWordsLibrary.Instance.CountWordLibrary();
            string shown = Play.Do("drag " + cells, "show");

            Assert.Contains("WordChain: " + word, shown);
            // The round's first word, on tiles without multipliers, scores just the sum of its
            // letters.
            Assert.Equal(Value(word), ScoreController.TotalScore);
            Assert.Equal(new[] { word }, ScoreController.NewWordsFormed);
            Assert.Equal(listed + 1, UserWordsLibrary.Instance.CountWordLibrary());
            // The cleared cells are refilled with the bag's next letters; a word of four letters or
            // more leaves a multiplier of its length less two at its last cell.
            char[] drawn = new char[word.Length];
            for (int i = 0; i < drawn.Length; i++)
                drawn[i] = bag.Next();
            char[] refilled = Letters(cells).ToCharArray();
            System.Array.Sort(drawn);
            System.Array.Sort(refilled);
            Assert.Equal(new string(drawn), new string(refilled));
            // The last cell is the final three characters, "x,y", and single-digit coordinates let
            // last[0] and last[2] be read as digits. For example, a 6-letter word leaves a
            // multiplier of 4, and the cap is 5.
            string last = cells.Substring(cells.Length - 3);
            Assert.Equal(Mathf.Min(word.Length - 2, 5), Board.GetTile(last[0] - '0', last[2] - '0').Multiplier);
            Host.Quit();
        }
    }

    [Fact]
    public void AMultiplierTileBlastsItsPatternAndAddsToTheScore()
    {
        // The cells blasted from a tile at 1,3 for each multiplier, written in ordinal sort order.
        var patterns = new Dictionary<int, string>
        {
            { 2, "0,3 1,2 1,4 2,3" },                       // the four neighbours
            { 3, "0,3 2,3 3,3 4,3" },                       // its row
            { 4, "0,2 0,3 0,4 1,2 1,4 2,2 2,3 2,4" },       // the eight neighbours
            { 5, "0,3 1,0 1,1 1,2 1,4 2,3 3,3 4,3" },       // its row and column
        };
        using (new Save())
        {
            Round();
            var blasted = new List<WordTileObject>();
            // Collects the tiles that each board change reports as triggered.
            TileBoardController.Reference.OnTileBoardModified += (word, triggered) => blasted.AddRange(triggered);
            foreach (KeyValuePair<int, string> pattern in patterns)
            {
                WordTileObject tile = Board.GetTile(1, 3);
                tile.Multiplier = pattern.Key;
                blasted.Clear();
                int score = ScoreController.TotalScore;
                // Connecting the single tile fires its multiplier.
                TileBoardController.Reference.ProcessUserConnectTiles(new[] { tile });

                var cells = new List<string>();
                string letters = "";
                foreach (WordTileObject t in blasted)
                {
                    cells.Add(t.TileBoardSettledPosition.x + "," + t.TileBoardSettledPosition.y);
                    letters += t.DisplayAlphabet;
                }
                cells.Sort(string.CompareOrdinal);
                Assert.Equal(pattern.Value, string.Join(" ", cells));
                // The blasted tiles' multipliers (1) add nothing; their letters are added unmultiplied.
                Assert.Equal(Value(tile.DisplayAlphabet.ToString()) * pattern.Key + Value(letters), ScoreController.TotalScore - score);
                // Lets the board refill before the next pattern.
                Play.Do("wait 1");
            }
            Host.Quit();
        }
    }

    [Fact]
    public void DraggingBackTrimsTheChainAndAFarCellSnapsToTheNeighbourTowardsIt()
    {
        using (new Save())
        {
            Round();
            // Going back to 1,0 trims the chain to its first two cells.
            Assert.Contains("WordChain: " + Letters("0,0 1,0") + "\n", Play.Do("drag 0,0 1,0 2,0 3,0 1,0", "show").Replace("\r", ""));
            // From 0,0 the finger on 2,1 points up and right, at 1,1; 2,1 then follows.
            Assert.Contains("WordChain: " + Letters("0,0 1,1 2,1") + "\n", Play.Do("drag 0,0 2,1", "show").Replace("\r", ""));
            Host.Quit();
        }
    }

    [Fact]
    public void ADragOverLettersThatAreNoWordScoresNothing()
    {
        using (new Save())
        {
            Round();
            var words = new HashSet<string>();
            foreach (string w in File.ReadLines(Path.Combine(Application.dataPath, "words.txt")))
                words.Add(w.ToUpperInvariant());
            string cells = null;
            // Takes the first row whose first three letters are not in the list; cells stays null
            // if every row spells a word.
            for (int y = 0; y < 5 && cells == null; y++)
                if (!words.Contains(Letters("0," + y + " 1," + y + " 2," + y)))
                    cells = "0," + y + " 1," + y + " 2," + y;
            string before = Letters(cells);

            Play.Do("drag " + cells);
            Assert.Equal(0, ScoreController.TotalScore);
            Assert.Empty(ScoreController.NewWordsFormed);
            // A failed drag leaves the tiles where they were.
            Assert.Equal(before, Letters(cells));
            Host.Quit();
        }
    }

    [Fact]
    public void AtTimeOverTheLastBlastScoresAndTheGameOverScreenShowsTheRound()
    {
        using (new Save())
        {
            Round();
            UserData data = UserDataManager.Instance.Data;
            // One points bounty with a goal high enough that its progress just tracks the score.
            data.Bounties = new Bounty[GameGlobals.NumDailyBounties];
            data.Bounties[0] = new Bounty { Type = BountyType.AccumulateXPoints, Goal = 100000, TimeIssued = GeneralService.Instance.TryGetServerTime };
            int exp = data.Exp;

            // Waits up to 200 s of play for the round to end and return to the menu.
            Assert.True(EngineHost.RunUntil(() => Host.SceneName() == "MainMenuScene", 200f));
            int score = ScoreController.TotalScore;
            string shown = Play.Do("show");
            // The player leaves the screen at once; the round's rewards are granted all the same.
            Play.Do("tap itemOverlay");
            Assert.True(score > 0);
            Assert.Contains("LastGameScore: " + score + "\n", shown.Replace("\r", ""));
            Assert.Contains("WordsFound: 0", shown);
            Assert.Contains("ExpGained: +" + (data.Exp - exp) + "\n", shown.Replace("\r", ""));
            Assert.True(data.Exp > exp);
            Assert.Equal(score, data.HighScore);
            Assert.Equal(score, data.Bounties[0].Progress.Value);
            Host.Quit();
        }
    }

    [Fact]
    public void LeavingTheSceneWhileTheClockTicksStopsTheTicking()
    {
        using (new Save())
        {
            Round();
            Play.Do("wait 80");
            // _audioCountdownJob is the clock's ticking job, and 80 s into the round it is still
            // running.
            TimeController clock = TimeController.Reference;
            FieldInfo ticking = typeof(TimeController).GetField("_audioCountdownJob", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.False(((Job)ticking.GetValue(clock)).Completed);
            SceneManager.LoadScene("MainMenuScene");
            Play.Do("wait 1");
            Assert.True(((Job)ticking.GetValue(clock)).Completed);
            Host.Quit();
        }
    }
}
