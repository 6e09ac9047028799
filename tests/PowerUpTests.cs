/*
 * Drives the game through Host and Play to check each power-up. Menu writes a save that is past
 * the tutorials, with the chosen coins, lab levels and free charges, and opens the Play screen.
 * Round taps power-up buttons to load them and starts a round, so it must follow Menu. Each test
 * then taps the in-game button and checks the board letters, score, clock or the text dumped by
 * "show". Every test runs inside a Save scope and ends with Host.Quit. Letters, IsWord and
 * AWordOnTheBoard read the board and the word list, and Field reads private fields by reflection
 * so tests can inspect power-up state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DotNetPerls;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PowerUpTests
{
    /// <summary>
    /// The live user data of the running host, read after Host.Start so it reflects the save the
    /// host loaded.
    /// </summary>
    static UserData Data
    {
        get { return UserDataManager.Instance.Data; }
    }

    /// <summary>
    /// A player past the tutorials on the Play screen, with empty slots, these coins and, for each
    /// power-up named, a lab level and that many free charges.
    /// </summary>
    static void Menu(int coins, params object[] levelsAndCharges)
    {
        Host.Start();
        // Five games played means the player is past both tutorials, the current build means the
        // run counts as the same build as last time, and today's day number means the daily reward
        // is already claimed.
        Data.TotalNumOfGamesPlayed = 5;
        Data.LastRunClientVersion = GameGlobals.Build;
        Data.LastDayDailyRewardClaimed = Utility.UnixTimeToDay(GeneralService.Instance.TryGetServerTime);
        Data.Coins = coins;
        // The arguments are read in triples of power-up, lab level and free charges: for example,
        // Shuffle, 1, 0 sets ShuffleLvlUpgrade to 1 and stores no charge. A length that is not a
        // multiple of three runs off the end of the array.
        for (int i = 0; i < levelsAndCharges.Length; i += 3)
        {
            var p = (PowerUpsEnum)levelsAndCharges[i];
            // The lab key is the power-up's name plus "LvlUpgrade", and Enum.Parse throws if there
            // is no such member.
            Data.NewLabUpgrades[(LabUpgradesEnum)Enum.Parse(typeof(LabUpgradesEnum), p + "LvlUpgrade")] = (int)levelsAndCharges[i + 1];
            Data.SetStoredPowerUpCount(p, (int)levelsAndCharges[i + 2]);
        }
        // Set before the scene loads, so the scene opens on the Play screen.
        MainMenuSceneManager.DefaultScreen = MainMenuSceneManager.Screens.Play;
        SceneManager.LoadScene("MainMenuScene");
        // One second of play lets the scene finish loading before any taps.
        Play.Do("wait 1");
    }

    /// <summary>Loads these power-ups on the Play screen and starts a round (past its "Go").</summary>
    static void Round(params PowerUpsEnum[] loaded)
    {
        // Each tap loads a power-up into the next empty slot, so PowerUps[0] in the round is the
        // first one passed.
        foreach (PowerUpsEnum p in loaded)
            Play.Do("tap " + p + "Btn");
        Play.Do("tap playButton", "wait 1");
        // Fails at once if the taps did not start a round, for example when a power-up could not
        // be loaded.
        Assert.Equal("GameScene", Host.SceneName());
    }

    /// <summary>
    /// Reads the board row by row (y outer, x inner) into one string, so two reads can be compared
    /// cell by cell.
    /// </summary>
    static string Letters()
    {
        string s = "";
        TileBoard board = TileBoardController.Reference.TileBoardInstance;
        for (int y = 0; y < TileBoard.BOARD_NUM_TILE_HEIGHT; y++)
            for (int x = 0; x < TileBoard.BOARD_NUM_TILE_WIDTH; x++)
                s += board.GetTile(x, y).DisplayAlphabet;
        return s;
    }

    /// <summary>
    /// Walks the filtered word graph one letter at a time from root node 0. A node of zero or less
    /// means no word starts with that prefix, and the flag returned for the last letter says
    /// whether the whole string is a word. An empty string gives false.
    /// </summary>
    static bool IsWord(string word)
    {
        SharpDawg dawg = WordLibrary.Instance.FilteredDawg;
        int node = 0;
        bool end = false;
        foreach (char c in word)
        {
            end = dawg.CheckIfWordAndGetCurCharNode(c, node, out node);
            if (node <= 0)
                return false;
        }
        return end;
    }

    /// <summary>The first word of the list (4 letters or more) that can be traced on the board: its cells, or null.</summary>
    static string AWordOnTheBoard(out string word)
    {
        // Reads the list in file order and tries only all-lower-case entries of four letters or
        // more, so the result is the first such word that Play.Cells can trace.
        foreach (string w in File.ReadLines(Path.Combine(Application.dataPath, "words.txt")))
        {
            word = w.ToUpperInvariant();
            string cells = w.Length >= 4 && w == w.ToLowerInvariant() ? Play.Cells(word) : null;
            if (cells != null)
                return cells;
        }
        // Assigned on the failure path as well, as an out parameter must be.
        word = null;
        return null;
    }

    /// <summary>
    /// Walks from the runtime type up through its base types, because GetField with these flags
    /// does not return private fields declared on a base class. If no type has the field it throws
    /// MissingFieldException, naming the runtime type.
    /// </summary>
    static object Field(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null)
                return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    [Fact]
    public void ShuffleSwapsTilesOnceAndPlayClearsTheSlots()
    {
        using (new Save())
        {
            // Level 1 with no free charge, so loading Shuffle is paid from the 500 coins.
            Menu(500, PowerUpsEnum.Shuffle, 1, 0);
            Round(PowerUpsEnum.Shuffle);
            // Starting the round empties the loaded slots in the save, while the power-up stays
            // usable in the round.
            Assert.Equal(PowerUpsEnum.Null, Data.GetLoadedPowerUp(0));
            string before = Letters();
            Play.Do("tap ShuffleBtn");
            string after = Letters();
            // Four swaps change at most 8 cells. Swaps of equal letters, or swaps that undo each
            // other, change fewer, so only 2 are required.
            int moved = 0;
            for (int i = 0; i < before.Length; i++)
                if (before[i] != after[i])
                    moved++;
            // Sorting both strings checks that the set of letters is unchanged: Shuffle only moves
            // tiles and never adds or removes one.
            char[] a = before.ToCharArray(), b = after.ToCharArray();
            Array.Sort(a);
            Array.Sort(b);
            Assert.Equal(new string(a), new string(b));
            Assert.InRange(moved, 2, 8);  // 4 swaps at level 1
            // With its only charge spent, the in-game button is gone.
            Assert.Null(Host.FindNamed<tk2dUIItem>("ShuffleBtn"));
            Host.Quit();
        }
    }

    [Fact]
    public void TheSecondShuffleAtLevelTenDoesNotUndoTheFirst()
    {
        using (new Save())
        {
            // At level 10 Shuffle has two charges (see the tier table), so it can be tapped twice
            // in one round.
            Menu(500, PowerUpsEnum.Shuffle, 10, 0);
            Round(PowerUpsEnum.Shuffle);
            string before = Letters();
            Play.Do("tap ShuffleBtn", "tap ShuffleBtn");
            // The second set of swaps must not bring back the first board.
            Assert.NotEqual(before, Letters());
            Host.Quit();
        }
    }

    [Fact]
    public void FrenzyDoublesAWordsPointsAtLevelOne()
    {
        using (new Save())
        {
            Menu(500, PowerUpsEnum.Frenzy, 1, 0);
            Round(PowerUpsEnum.Frenzy);
            Assert.True(PowerUpsController.Instance.PowerUps[0].IsResourcesLoaded());  // no extension to load at level 1
            // Subscribed before Frenzy's handler, so it sees the word's points before they are multiplied.
            int raw = 0;
            ScoreController.Reference.OnAddScore += (ref int points) => { raw = points; };
            Play.Do("tap FrenzyBtn");
            string word;
            string cells = AWordOnTheBoard(out word);
            Assert.NotNull(cells);
            // The score before the drag, so the difference afterwards is the word's points after
            // Frenzy.
            int score = ScoreController.TotalScore;
            Play.Do("drag " + cells);
            Assert.True(raw > 0, word);
            // The level 1 multiplier is 2, as the tier table shows for levels up to 2.
            Assert.Equal(raw * 2, ScoreController.TotalScore - score);
            Host.Quit();
        }
    }

    [Fact]
    public void FreezeStopsTheClockForTenSecondsAtLevelOne()
    {
        using (new Save())
        {
            Menu(500, PowerUpsEnum.Freeze, 1, 0);
            Round(PowerUpsEnum.Freeze);
            Play.Do("tap FreezeBtn");
            // The clock value at the moment of freezing must stay put through the first 6 of the
            // 10 frozen seconds.
            float frozen = TimeController.Reference.GameTimeLeftUnChecked;
            Play.Do("wait 6");
            Assert.Equal(frozen, TimeController.Reference.GameTimeLeftUnChecked);
            Play.Do("wait 4");
            // By now the freeze is over, and the test expects the clock to have fallen by more
            // than a second.
            Assert.True(TimeController.Reference.GameTimeLeftUnChecked < frozen - 1f);
            Host.Quit();
        }
    }

    [Fact]
    public void InspirationListsAWordThatCanBeTracedOnTheBoard()
    {
        using (new Save())
        {
            Menu(500, PowerUpsEnum.Inspiration, 1, 0);
            Round(PowerUpsEnum.Inspiration);
            string shown = Play.Do("tap InspirationBtn", "show");
            // "show" dumps labelled lines, and the hint follows the 7 characters of "Word0: ".
            int at = shown.IndexOf("Word0: ");
            Assert.True(at >= 0, shown);
            string word = shown.Substring(at + 7).Split('\n')[0].Trim();
            // At level 1 a hint word has 4 or 5 letters.
            Assert.InRange(word.Length, 4, 5);
            Assert.True(IsWord(word), word);
            Assert.NotNull(Play.Cells(word));
            // At level 1 the hint lasts 15 s (see the tier table), so after this wait it is gone.
            Play.Do("wait 15");
            Assert.DoesNotContain("Word0: ", Play.Do("show"));
            Host.Quit();
        }
    }

    [Fact]
    public void VisionsArrowsLieOverAWordUntilATileOfItChanges()
    {
        using (new Save())
        {
            // One free charge is given because Vision will not load without one (see the last
            // test), and loading spends it.
            Menu(500, PowerUpsEnum.Vision, 1, 1);
            Round(PowerUpsEnum.Vision);
            Assert.Equal(0, Data.GetStoredPowerUpCount(PowerUpsEnum.Vision));
            string shown = Play.Do("tap VisionBtn", "show");
            // "VisionArrow: S>A 2,3>3,3" per arrow: chain them from the cell no arrow points at.
            var next = new Dictionary<string, string>();
            var letter = new Dictionary<string, char>();
            foreach (string line in shown.Split('\n'))
            {
                string l = line.Trim();
                if (!l.StartsWith("VisionArrow: "))
                    continue;
                // Substring(13) drops "VisionArrow: ". For "S>A 2,3>3,3", parts[0] is "S>A", with
                // its letters at indexes 0 and 2, and parts[1] is "2,3>3,3".
                string[] parts = l.Substring(13).Split(' ');
                string[] cells = parts[1].Split('>');
                next[cells[0]] = cells[1];
                letter[cells[0]] = parts[0][0];
                letter[cells[1]] = parts[0][2];
            }
            Assert.True(next.Count >= 2, shown);
            // The chain starts at the only key that no arrow points at; if several qualified, the
            // last one would win.
            string start = null;
            foreach (string c in next.Keys)
                if (!next.ContainsValue(c))
                    start = c;
            string word = "", path = "";
            // Follows the arrows until a cell has none leaving it: for example, 2,3>3,3 and
            // 3,3>3,4 give a three-cell path.
            for (string c = start; c != null; c = next.ContainsKey(c) ? next[c] : null)
            {
                word += letter[c];
                path += c + " ";
            }
            // n arrows in a single chain cover n + 1 cells, so a shorter word means the arrows
            // branched or looped.
            Assert.Equal(next.Count + 1, word.Length);
            Assert.True(IsWord(word), word);
            Play.Do("drag " + path.Trim());
            // Tracing the word replaces its tiles, which removes the arrows.
            Assert.DoesNotContain("VisionArrow: ", Play.Do("show"));
            Host.Quit();
        }
    }

    [Fact]
    public void VisionAtLevelNineSearchesAgainWhenAWordCrossesItsOwnAndKeepsOneBoardHandler()
    {
        using (new Save())
        {
            // Vision is tapped twice below, and at level 9 it holds two charges (the tier table
            // gives 2 from level 2). Shuffle is loaded to change the board while Vision searches.
            Menu(500, PowerUpsEnum.Vision, 9, 1, PowerUpsEnum.Shuffle, 1, 0);
            Round(PowerUpsEnum.Vision, PowerUpsEnum.Shuffle);
            PowerUpBase vision = PowerUpsController.Instance.PowerUps[0];
            Play.Do("tap VisionBtn");
            var trail = new List<string>();
            // _wordTrailFound holds the cells of the word Vision found, turned into "x,y" strings
            // to match Play.Cells output.
            foreach (PointInt p in (PointInt[])Field(vision, "_wordTrailFound"))
                trail.Add(p.x + "," + p.y);
            string cells = null;
            foreach (string w in File.ReadLines(Path.Combine(Application.dataPath, "words.txt")))
            {
                // Words of up to 5 letters are split into cells. A word that is not on the board
                // gives a single empty string, which is never on the trail.
                string[] c = w.Length <= 5 && w == w.ToLowerInvariant() ? (Play.Cells(w.ToUpperInvariant()) ?? "").Split(' ') : new string[0];
                int on = Array.FindAll(c, trail.Contains).Length;
                // Keeps a word that shares some but not all of its cells with the trail, so
                // tracing it changes only part of Vision's word.
                if (on > 0 && on < c.Length)
                {
                    cells = string.Join(" ", c);
                    break;
                }
            }
            Assert.NotNull(cells);
            // The word crosses the trail, so Vision searches again in 0.5 s; the shuffle's swaps change the board meanwhile.
            Host.SettleSeconds = 0f;
            string shown;
            try
            {
                shown = Play.Do("drag " + cells, "wait 0.1", "tap ShuffleBtn");
            }
            finally
            {
                Host.SettleSeconds = 2f;
            }
            // After the wait, Vision has found a word again.
            Assert.Contains("VisionArrow: ", Play.Do("wait 1", "show"));
            Assert.DoesNotContain("error", shown);
            Assert.Empty(EngineHost.Exceptions);
            Play.Do("tap VisionBtn");  // the second charge
            int handlers = 0;
            // Reads the board's event as a delegate field and counts the entries whose target is
            // this Vision. Exactly one shows that the second tap did not subscribe it again.
            foreach (Delegate d in ((Delegate)Field(TileBoardController.Reference, "OnTileBoardModified")).GetInvocationList())
                if (d.Target == vision)
                    handlers++;
            Assert.Equal(1, handlers);
            Host.Quit();
        }
    }

    [Fact]
    public void TheLongestWordHintFindsAWordOnTheBoard()
    {
        using (new Save())
        {
            Menu(500);
            Round();
            // Built directly rather than loaded into a slot. Its resources load over time, so the
            // test waits up to 1 s before Trigger.
            var hint = new PowerUpLongestWordHint();
            Assert.True(EngineHost.RunUntil(hint.IsResourcesLoaded, 1f));
            hint.Trigger();
            // Trigger leaves the word it found in _prevWordFound.
            string word = (string)Field(hint, "_prevWordFound");
            Assert.True(WordLibrary.Instance.Dawg != null && word != null && word.Length >= 3);
            Assert.NotNull(Play.Cells(word));
            Host.Quit();
        }
    }

    [Fact]
    public void EachLevelTierStartsAtItsLevel()
    {
        using (new Save())
        {
            Menu(500);
            Round();
            // power-up, field, level below the tier, its value, the tier's first level, its value
            object[] tiers =
            {
                PowerUpsEnum.Shuffle, "_numShuffleTiles", 2, "4", 3, "6",
                PowerUpsEnum.Shuffle, "_numChargesLeft", 9, "1", 10, "2",
                PowerUpsEnum.Frenzy, "_multiplier", 2, "2", 3, "2.5",
                PowerUpsEnum.Frenzy, "_timeLeft", 6, "15", 7, "20",
                PowerUpsEnum.Frenzy, "_timeBonusAmt", 1, "0", 2, "1",
                PowerUpsEnum.Freeze, "_timeLeft", 3, "10", 4, "13",
                PowerUpsEnum.Freeze, "_percentageChanceToTrigger", 4, "10", 5, "15",
                PowerUpsEnum.Freeze, "_timeBonusAmt", 2, "0", 3, "0.5",
                PowerUpsEnum.Inspiration, "_numberOfWords", 4, "1", 5, "2",
                PowerUpsEnum.Inspiration, "_timeLeft", 1, "15", 2, "18",
                PowerUpsEnum.Inspiration, "_maxWordLength", 9, "7", 10, "8",
                PowerUpsEnum.Vision, "_maxWordLength", 2, "5", 3, "6",
                PowerUpsEnum.Vision, "_numChargesLeft", 1, "1", 2, "2",
            };
            // Each row of six is checked twice: at the level below the tier and at the tier's
            // first level. For example, Shuffle's _numShuffleTiles is 4 at level 2 and 6 at level
            // 3.
            for (int i = 0; i < tiers.Length; i += 6)
                for (int k = 0; k < 2; k++)
                {
                    var p = (PowerUpsEnum)tiers[i];
                    int level = (int)tiers[i + 2 + 2 * k];
                    // The level is written before the power-up is built, because the values
                    // checked are the ones it holds from construction.
                    Data.NewLabUpgrades[(LabUpgradesEnum)Enum.Parse(typeof(LabUpgradesEnum), p + "LvlUpgrade")] = level;
                    // The type name is "PowerUp" plus the power-up's name in the Game assembly,
                    // for example PowerUpShuffle.
                    PowerUpBase powerUp = (PowerUpBase)Activator.CreateInstance(Type.GetType("PowerUp" + p + ", Game"));
                    // Comparing whole labelled strings puts the power-up, field and level into any
                    // failure message. Values are compared as their text, for example "2.5".
                    Assert.Equal(p + " " + tiers[i + 1] + " at " + level + ": " + tiers[i + 3 + 2 * k],
                        p + " " + tiers[i + 1] + " at " + level + ": " + Field(powerUp, (string)tiers[i + 1]));
                }
            Host.Quit();
        }
    }

    [Fact]
    public void AFreeChargeIsSpentBeforeCoins()
    {
        using (new Save())
        {
            Menu(500, PowerUpsEnum.Shuffle, 1, 1);
            // Before loading, the cost label shows the free charge instead of a coin price.
            Assert.Contains("ShuffleCost: 1 Free", Play.Do("show"));
            string shown = Play.Do("tap ShuffleBtn", "show");
            Assert.Contains("Slot1Name: Shuffle", shown);
            // Once the charge is gone, the label shows the coin price, while coins stay at 500.
            Assert.Contains("ShuffleCost: 60", shown);
            Assert.Equal(500, Data.Coins);
            Assert.Equal(0, Data.GetStoredPowerUpCount(PowerUpsEnum.Shuffle));
            Host.Quit();
        }
    }

    [Fact]
    public void UnloadingRefundsHowTheSlotWasPaid()
    {
        using (new Save())
        {
            Menu(500, PowerUpsEnum.Shuffle, 1, 1, PowerUpsEnum.Frenzy, 1, 0);
            Play.Do("tap ShuffleBtn", "tap FrenzyBtn");
            // Shuffle used its free charge and Frenzy cost coins: 500 − 90 = 410.
            Assert.Equal(410, Data.Coins);
            Play.Do("tap Slot1Btn");
            // Unloading the slot paid by a free charge gives the charge back, not coins.
            Assert.Equal(1, Data.GetStoredPowerUpCount(PowerUpsEnum.Shuffle));
            Assert.Equal(410, Data.Coins);
            string shown = Play.Do("tap Slot2Btn", "show");
            // Unloading the paid slot refunds the 90 coins.
            Assert.Equal(500, Data.Coins);
            Assert.Contains("Slot2Name: Empty", shown);
            Host.Quit();
        }
    }

    [Fact]
    public void ALockedOrTooDearPowerUpDoesNotLoadAndVisionNeedsAFreeCharge()
    {
        using (new Save())
        {
            // 89 coins is one short of Frenzy's 90-coin price, Shuffle at lab level 0 is locked,
            // and Vision has no free charge.
            Menu(89, PowerUpsEnum.Frenzy, 1, 0, PowerUpsEnum.Vision, 1, 0, PowerUpsEnum.Shuffle, 0, 0);
            string shown = Play.Do("tap ShuffleBtn", "show");
            Assert.Contains("ShuffleCost: Locked", shown);
            Assert.Contains("Slot1Name: Empty", shown);
            Assert.Equal(89, Data.Coins);
            shown = Play.Do("tap FrenzyBtn", "show");
            // A price the player cannot pay is shown in red, and nothing loads.
            Assert.Equal(Color.red, Host.FindNamed<tk2dTextMesh>("FrenzyCost").color);
            Assert.Contains("Slot1Name: Empty", shown);
            Assert.Equal(89, Data.Coins);
            shown = Play.Do("tap VisionBtn", "show");
            // Without a charge, Vision opens its dialog instead of loading.
            Assert.Contains("DialogTitle: Vision", shown);
            Assert.Contains("Slot1Name: Empty", shown);
            Host.Quit();
        }
    }
}
