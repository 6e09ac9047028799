/*
 * Shows a panel of up to three dictionary words that can currently be traced through adjacent
 * settled tiles, for a time set by level. Trigger takes a pooled panel, fills each empty slot with
 * SearchForWord, and subscribes to two tile-board events. A board modification blanks any slot
 * whose path used a changed cell, and a completed refill searches again for empty slots. While a
 * PowerUpShuffle runs, modifications are ignored and one job waits for the shuffle to end, then
 * clears and refills every slot. A countdown coroutine unsubscribes and returns the panel when
 * time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DotNetPerls;
using URandom;
using Point = PointInt;

public class PowerUpInspiration : PowerUpBase
{
	// variables
	private SecuredInt _level = 1;
    private SecuredInt _numberOfWords = 3;
    private UnityRandom _rand;
    private SharpDawg _sharpDawg;
    private TileBoard _tileBoard;

    /// <summary>
    /// _trail and _charList grow and shrink together: _charList[k] is the letter shown at
    /// _trail[k], and together they spell the path being tried.
    /// </summary>
    private List<Point> _trail = new List<Point>(25);
    private List<char> _charList = new List<char>(25);
    private GameObject _visionPanelPrefab;
    private UIPowerUpVisionPanel _powerUpVisionPanel;

	/// <summary>
	/// Paired by index, dx and dy give the eight neighbour offsets, running from (0,1) round to
	/// (-1,1).
	/// </summary>
	private int[] dx = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };
	private int[] dy = new int[] { 1, 1, 0, -1, -1, -1, 0, 1 };

    /// <summary>
    /// One entry per displayed word. A null entry is an empty slot that FillWordFoundArrayAndUI
    /// will search for; _wordsFoundTrail[i] holds the cells that spelled _wordsFound[i].
    /// </summary>
    private string[] _wordsFound;
    private Point[][] _wordsFoundTrail;
    // indicates how long this power up is ON for
    private SecuredFloat _timeLeft;
    private SecuredInt _maxWordLength;
    // indicates whether this power up is ON or OFF
    private bool _isRunning;
    /// <summary>
    /// Redrawn before each slot's search; a path needs at least this many tiles to count as a word.
    /// </summary>
    private int _minWordLength = 4;
	/// <summary>
	/// Non-null while waiting for a shuffle to end; the board handler ignores every event during
	/// that time.
	/// </summary>
	private Job _waitForShuffleEndJob;

	// variables for FindLongestChain algorithm
	private float _startTime;
    /// <summary>
    /// Set by Search when it accepts a word. SearchForWord resets it to null and stops trying new
    /// starting tiles once it is set.
    /// </summary>
    private string _wordFound;
    private Point[] _wordFoundTrail;

	// constructor
    public PowerUpInspiration()
    {
        UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue(LabUpgradesEnum.InspirationLvlUpgrade, out _level);
        // Words shown: 1 below level 5, 2 at levels 5–8, and 3 from 9.
        if (_level >= 9)
        {
            _numberOfWords = 3;
        }
        else if (_level >= 5)
        {
            _numberOfWords = 2;
        }
        else
        {
            _numberOfWords = 1;
        }

        // Duration: 15s below level 2, 18s at 2–3, 21s at 4–5, 23s at 6–7, and 25s from 8.
        if (_level >= 8)
        {
            _timeLeft = 25.0f;
        }
        else if (_level >= 6)
        {
            _timeLeft = 23.0f;
        }
        else if (_level >= 4)
        {
            _timeLeft = 21.0f;
        }
        else if (_level >= 2)
        {
            _timeLeft = 18.0f;
        }
        else
        {
            _timeLeft = 15.0f;
        }

        // Longest path searched: 5 tiles below level 3, 6 at 3–6, 7 at 7–9, and 8 from 10.
        if (_level >= 10)
        {
            _maxWordLength = 8;
        }
        else if (_level >= 7)
        {
            _maxWordLength = 7;
        }
        else if (_level >= 3)
        {
            _maxWordLength = 6;
        }
        else
        {
            _maxWordLength = 5;
        }

        // Seeded from the game seed, so start tiles, directions and minimum lengths are drawn from
        // the same random sequence for the same seed.
        _rand = new UnityRandom(GameManager.Instance.RandomSeed);
        _tileBoard = TileBoardController.Instance.TileBoardInstance;
        _wordsFound = new string[_numberOfWords];
        _wordsFoundTrail = new Point[_numberOfWords][];
		Job.Make(AssignMemberVariablesWhenLoadedCoroutine());
        Job.Make(LoadPrefabIntoObjPoolCoroutine());
	}

	private IEnumerator AssignMemberVariablesWhenLoadedCoroutine()
	{
		while (!WordLibrary.Instance.IsDawgReady)
		{
			yield return null;
		}
		// Uses the filtered dictionary. IsResourcesLoaded stays false until this field is set.
		_sharpDawg = WordLibrary.Instance.FilteredDawg;
	}

    private IEnumerator LoadPrefabIntoObjPoolCoroutine()
    {
        _visionPanelPrefab = Resources.Load("PowerUps/Vision/UIPowerUpVisionPanel") as GameObject;

        while (_visionPanelPrefab == null)
        {
            yield return null;
        }

        ObjectPoolManager.CreatePool(_visionPanelPrefab, 1);
    }

    public override bool IsResourcesLoaded()
    {
        return _sharpDawg != null && _visionPanelPrefab != null;
    }

	public override bool IsRunning()
	{
		return _isRunning;
	}

	public override void Trigger()
	{
        // Spends a charge and sets _isRunning before searching, so IsRunning reports true as soon
        // as the power-up is triggered.
        _numChargesLeft--;
        _isRunning = true;
		AudioController.Instance.PlayAudioClip(PowerUpsEnum.Inspiration);
        GameObject go = ObjectPoolManager.InstantiateGO(_visionPanelPrefab, new Vector3(0f, UIPowerUpVisionPanel.PANEL_Y_COORDINATE, -10f), Quaternion.identity);
        _powerUpVisionPanel = go.GetComponent<UIPowerUpVisionPanel>();
        _powerUpVisionPanel.DisplayNumTextMeshes(_numberOfWords);
        _powerUpVisionPanel.AnimateIn();
        // The search for the empty slots runs synchronously, before the board events are hooked
        // up.
        FillWordFoundArrayAndUI();
		TileBoardController.Instance.OnTileBoardModified += HandleTileBoardControllerInstanceOnTileBoardModified;
        TileBoardController.Instance.OnTileBoardFillWithNewTilesCompleted += HandleOnTileBoardFillWithNewTiles;
        // The countdown is _timeLeft, which gets this value back at the end for the next charge.
        Job.Make(DelayedTurnOffPowerUpCoroutine(_timeLeft));
	}

	/// <summary>
	/// Board changes are ignored while a shuffle is being awaited. Otherwise, if any running
	/// power-up is a PowerUpShuffle, one QueueCleanUpCoroutine is started and per-tile cleanup is
	/// skipped, since the shuffle moves many tiles and that coroutine rebuilds every slot
	/// afterwards. With no shuffle running, both tile arrays are checked against the held paths.
	/// </summary>
	private void HandleTileBoardControllerInstanceOnTileBoardModified(WordTileObject[] modifiedTiles, WordTileObject[] additionalTilesTriggered)
	{
		if (_waitForShuffleEndJob != null)
		{
            return;
		}

        for (int i = 0; i < PowerUpsController.Instance.PowerUps.Length; i++)
        {
            if (PowerUpsController.Instance.PowerUps[i].IsRunning())
            {
                PowerUpShuffle powerUp = PowerUpsController.Instance.PowerUps[i] as PowerUpShuffle;
                if (powerUp != null)
                {
                    if (_waitForShuffleEndJob == null)
                    {
                        _waitForShuffleEndJob = Job.Make(QueueCleanUpCoroutine(powerUp));
                    }
                    return;
                }
            }
        }

		// word at board may be destroyed and no longer a valid word to be displayed on panel
        CleanUpWordThatDoNotExistAnymore(modifiedTiles);
        CleanUpWordThatDoNotExistAnymore(additionalTilesTriggered);
    }

	/// <summary>
	/// Polls every frame until the shuffle stops, then empties all slots and searches them again.
	/// _waitForShuffleEndJob is cleared last, so the board handler only resumes after the refill.
	/// </summary>
	private IEnumerator QueueCleanUpCoroutine(PowerUpBase powerUpToWatch)
	{
		while (powerUpToWatch.IsRunning())
		{
			yield return null;
		}
        for (int i = 0; i < _wordsFound.Length; i++)
        {
            _wordsFound[i] = null;
            _wordsFoundTrail[i] = null;
        }
        FillWordFoundArrayAndUI();
		_waitForShuffleEndJob = null;
	}

	private void HandleOnTileBoardFillWithNewTiles()
	{
        FillWordFoundArrayAndUI();
	}

	/// <summary>
	/// Compares every cell of each held path with each modified tile's settled position. On a match
	/// the slot's text is blanked and the slot set to null. The _wordsFound[i] != null test in both
	/// loop conditions then ends the scan of that slot, which also keeps _wordsFoundTrail[i] from
	/// being read after it has been nulled.
	/// </summary>
	private void CleanUpWordThatDoNotExistAnymore(WordTileObject[] modifiedTiles)
	{
		for (int i = 0; i < _wordsFound.Length; i++)
		{
			if (_wordsFound[i] == null)
			{
				continue;
			}

            for (int k = 0; _wordsFound[i] != null && k < _wordsFoundTrail[i].Length; k++)
            {
                Point pt = _wordsFoundTrail[i][k];
                for (int j = 0; _wordsFound[i] != null && j < modifiedTiles.Length; j++)
                {
                    if (modifiedTiles[j].TileBoardSettledPosition == pt)
                    {
                        _powerUpVisionPanel.TextMeshes[i].text = string.Empty;
                        _powerUpVisionPanel.TextMeshes[i].Commit();
                        _wordsFound[i] = null;
                        _wordsFoundTrail[i] = null;
                    }
                }
            }
		}
	}

	/// <summary>
	/// Leaves filled slots as they are and searches only null ones, drawing a new minimum length
	/// for each. When no word is found, the text is set empty and the slot stays null, so a later
	/// refill tries it again.
	/// </summary>
	private void FillWordFoundArrayAndUI()
	{
		for (int i = 0; i < _wordsFound.Length; i++)
		{
            if (_wordsFound[i] != null)
            {
                continue;
            }

            _minWordLength = _rand.Range(4, 6);
			SearchForWord(out _wordsFound[i], out _wordsFoundTrail[i]);
			if (_wordsFound[i] != null)
            {
                _powerUpVisionPanel.TextMeshes[i].text = _wordsFound[i];
            }
            else
            {
                _powerUpVisionPanel.TextMeshes[i].text = string.Empty;
            }
			_powerUpVisionPanel.TextMeshes[i].Commit();
		}
	}

	/// <summary>
	/// Counts the _timeLeft field down by frame time while the time scale is above 0, then writes
	/// delay back so the next charge starts from the full duration.
	/// </summary>
	private IEnumerator DelayedTurnOffPowerUpCoroutine(float delay)
	{
        while (_timeLeft > 0f)
        {
            if (Time.timeScale > 0f)
            {
                _timeLeft -= Time.deltaTime;
            }
            yield return null;
        }
        _timeLeft = delay;
        _isRunning = false;
        _powerUpVisionPanel.AnimateOut();
		TileBoardController.Instance.OnTileBoardModified -= HandleTileBoardControllerInstanceOnTileBoardModified;
        TileBoardController.Instance.OnTileBoardFillWithNewTilesCompleted -= HandleOnTileBoardFillWithNewTiles;
        // Returns the panel to the pool only after ANIMATE_OUT_DURATION, so the animate-out can
        // play first.
        ObjectPoolManager.RecycleToPool(_powerUpVisionPanel.gameObject, UIPowerUpVisionPanel.ANIMATE_OUT_DURATION);
	}

	/// <summary>
	/// Tries each tile as a start, beginning at a random index and wrapping round: with 25 tiles
	/// and a start of 20, the order is 20–24 then 0–19. Unsettled tiles are skipped. Scanning stops
	/// at the first start that yields a word. Search leaves the successful path on both lists, so
	/// they are cleared here.
	/// </summary>
	private void SearchForWord(out string wordFound, out Point[] trail)
	{
		_startTime = Time.time;
		_wordFound = null;
		trail = null;
		int startNode = _rand.Range(0, _tileBoard.TotalTiles);
		for (int i = 0; i < _tileBoard.TotalTiles && _wordFound == null; ++i)
		{
			int index = (startNode + i) % _tileBoard.TotalTiles;
			Point pt = _tileBoard.IndexToBoardCoordinate(index);
            WordTileObject wordTile = _tileBoard.GetTile(pt);
            if (!wordTile.IsSettled)
            {
                continue;
            }

			_trail.Add(pt);
            _charList.Add(wordTile.DisplayAlphabet);
            Search(0);
		}
		_trail.Clear();
		_charList.Clear();
		wordFound = _wordFound;
		trail = _wordFoundTrail;
	}

	private Point IndexToBoardCoordinate(int index)
	{
		return new Point(index % TileBoard.BOARD_NUM_TILE_WIDTH, index / TileBoard.BOARD_NUM_TILE_HEIGHT);
	}

	/// <summary>
	/// Depth-first step for the letter last pushed onto _charList, with prevNode the dictionary
	/// node of the letters before it. A path is accepted when the dictionary marks it as a word, it
	/// has at least _minWordLength tiles and no slot holds the same string; it is then stored and
	/// true returns straight up the recursion. Otherwise, while the new node is above zero and the
	/// path is shorter than _maxWordLength, each neighbour is pushed and searched. On failure the
	/// step pops the letter and cell its caller pushed.
	/// </summary>
	private bool Search(int prevNode)
	{
		// found word
        if (_wordFound != null && Time.time - _startTime > 0.3f)
		{
			Debug.Log("time exceeded and returning");
			return true;
		}

		// add letter to word string
		char c = _charList[_charList.Count - 1];
		// prevNode is overwritten with the node reached by adding c; the path is only extended
		// when that node is above zero.
		bool foundLastWord = _sharpDawg.CheckIfWordAndGetCurCharNode(c, prevNode, out prevNode);
		if (foundLastWord && _trail.Count >= _minWordLength)
		{
            string str = new string(_charList.ToArray());

            bool wordDuplicateFound = false;
            for (int i = 0; i < _wordsFound.Length; i++)
            {
                if (_wordsFound[i] != null && _wordsFound[i].Equals(str))
                {
                    wordDuplicateFound = true;
                }
            }

            if (!wordDuplicateFound)
            {
                _wordFound = str;
                _wordFoundTrail = _trail.ToArray();
                return true;
            }
		}

		// search all tiles around in a random order
		// this allows recursion of search 
        if (prevNode > 0 && _trail.Count < _maxWordLength)
        {
            // Picks a random first direction and then tries all eight in turn: with startDir 5 the
            // order is 5, 6, 7, 0, 1, 2, 3, 4.
            int startDir = _rand.Range(0, 8);
            Point lastPt = _trail[_trail.Count - 1];
            for (int i = 0; i < 8; i++)
            {
                int tryDir = (i + startDir) % 8;
                Point newPt = new Point(lastPt.x + dx[tryDir], lastPt.y + dy[tryDir]);
                WordTileObject wordTile = TileBoardController.Instance.TileBoardInstance.GetTile(newPt);
                // Neighbours with no tile, unsettled neighbours and cells already on the path are
                // skipped, so a word never uses the same tile twice.
                if (wordTile != null
                    && wordTile.IsSettled
                    // if we haven't already visited this point in our trail
                    && !_trail.Exists((obj) => {
                        return obj == newPt;
                    }))
                {
                    _trail.Add(newPt);
                    _charList.Add(_tileBoard.GetTile(newPt).DisplayAlphabet);
                    if (Search(prevNode))
                    {
                        return true;
                    }
                }
            }
        }

		// we will remove the word tile that did not find any words and start going down a different tile path
        _trail.RemoveAt(_trail.Count - 1);
        _charList.RemoveAt(_charList.Count - 1);
        return false;
	}
}
