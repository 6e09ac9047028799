using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TileboardInputController : SolvaraMonoSingleton<TileboardInputController>
{
    public AudioClip BaseConnectingSound;

    public delegate void OnUserDrawOnTileHandler(PointInt tileCoord);
    public event OnUserDrawOnTileHandler OnUserDrawOnTile;

    public delegate void OnUserBacktrackLineHandler(int numBacktrackIterations);
    public event OnUserBacktrackLineHandler OnUserBacktrackTile;

    public delegate void OnUserReleaseLineHandler();
    public event OnUserReleaseLineHandler OnUserReleaseLine;

    /// <summary>
    /// List bucket caching utility object for calculating valid tile selection. If user drawn tiles doesn't form a word
    /// this is set to empty. Tiles are stored from start of word, from left to right, top to bottom.
    /// </summary>
    List<WordTileObject> _connectedTiles = new List<WordTileObject>(TileBoard.BOARD_NUM_TILE_HEIGHT * TileBoard.BOARD_NUM_TILE_WIDTH);

    /// <summary>
    /// List of dawg ids, from root node to searched character nodes. Valid if the final root refers to the last character
    /// of word. If is last character, then the word is legit.
    /// </summary>
    List<int> _dawgNodeIds = new List<int>(TileBoard.BOARD_NUM_TILE_HEIGHT * TileBoard.BOARD_NUM_TILE_WIDTH);

    string _curAlphabetStringCache = null;
    bool _isValidWord = false;
	bool _pause = false;

    Camera _gameCamera;

    WordLibrary _wordLibrary;

    public bool isTutorial = false;

    public WordTileObject[] ChainedTiles
    {
        get { return _connectedTiles.ToArray(); }
    }
    public string AlphabetString
    {
        get { return _curAlphabetStringCache; }
    }
    public bool IsValidWord
    {
        get { return _isValidWord; }
    }

    protected override void Awake()
    {
        base.Awake();
        _gameCamera = Camera.main;
        _wordLibrary = WordLibrary.Instance;
        // The tutorial never subscribes to time-over, so isTutorial must already be set before
        // Awake runs.
        if (!isTutorial)
            TimeController.Instance.OnTimeOver += OnTimeOver;
    }

    void OnTimeOver()
    {
        // When time runs out, the whole chain is dropped through the normal backtrack path.
        RemoveLastFewPoints(_connectedTiles.Count);
    }

    public void Pause(bool pause)
    {
        _pause = pause;
    }

    void Update()
    {
        if (_pause) return;
        // The tutorial keeps taking input whether or not a game is running.
        if (!isTutorial && !GameManager.Instance.IsGameRunning) return;

        if (_connectedTiles.Count > 0 && Input.GetMouseButtonUp(0))
        {
            ConnectTiles();
        }
        else if (Input.GetMouseButton(0))
        {
            PointInt tilePosition;
            if (TileBoardController.Instance.TileBoardInstance.WorldToTilePoint(_gameCamera.ScreenToWorldPoint(Input.mousePosition), out tilePosition, true))
            {
                if (_connectedTiles.Count > 0)
                {
                    if (_connectedTiles.Count > 1 && _connectedTiles[_connectedTiles.Count - 1].TileBoardSettledPosition == tilePosition)
                    {
                        // Player can't select the same tile back to back. This is for edge case in the second condition.
                        return;
                    }

                    //finds out if the selected coords are already in the list, and if it is, remove everything until we obtain that coordinate again as the last one.
                    int firstSimilarCoord = _connectedTiles.FindIndex((obj) => { return obj.TileBoardSettledPosition == tilePosition; });
                    // Dragging back onto an earlier tile trims everything after it. With 5 tiles
                    // and the finger on index 1, 3 tiles are removed and 2 are left.
                    if (firstSimilarCoord >= 0)
                    {
                        int numToRemove = _connectedTiles.Count - firstSimilarCoord - 1;
                        if (numToRemove > 0)
                        {
                            RemoveLastFewPoints(numToRemove);
                        }
                        return;
                    }

					if (_connectedTiles.Count >= 1 && !IsPointAdjacent(_connectedTiles[_connectedTiles.Count - 1].TileBoardSettledPosition, tilePosition)) {

						// Not adjacent: pick the neighbour of the last tile lying in the direction of the finger.
						PointInt lastPosition = _connectedTiles[_connectedTiles.Count - 1].TileBoardSettledPosition;
						Vector3 fingerWorldPoint = _gameCamera.ScreenToWorldPoint(Input.mousePosition);
						Vector3 lastWorldPoint = TileBoardController.Instance.TileBoardInstance.TileToWorldPoint(lastPosition);
						// Atan2 gives -180 to 180 degrees, which is the range
						// NextPointIntFromAngleDirection expects.
						float angle = Mathf.Atan2(fingerWorldPoint.y - lastWorldPoint.y, fingerWorldPoint.x - lastWorldPoint.x) * Mathf.Rad2Deg;
						tilePosition = NextPointIntFromAngleDirection(lastPosition, angle);
					}

                    // The snapped neighbour may already be in the chain, so backtracking is
                    // checked again.
                    firstSimilarCoord = _connectedTiles.FindIndex((obj) => { return obj.TileBoardSettledPosition == tilePosition; });
                    if (firstSimilarCoord >= 0)
                    {
                        int numToRemove = _connectedTiles.Count - firstSimilarCoord - 1;
                        if (numToRemove > 0)
                        {
                            RemoveLastFewPoints(numToRemove);
                        }
                        return;
                    }

					if (_connectedTiles.Count >= 1 && !IsPointAdjacent(_connectedTiles[_connectedTiles.Count - 1].TileBoardSettledPosition, tilePosition)) {

						return;
					}
                }

                // AddPoint can still reject the tile if there is none there or it is not settled.
                AddPoint(tilePosition);
            }
        }
    }

    /// <summary>
    /// True for the eight surrounding cells only. (2,2) to (3,3) is adjacent; (2,2) to (4,2) and
    /// (2,2) to itself are not.
    /// </summary>
    bool IsPointAdjacent(PointInt origin, PointInt next) {

		//The point must not be the same one and has to be at least adjacent to the other in a diagonal or straight manner.
		if (origin != next && (next.x + 1 == origin.x || next.x - 1 == origin.x || next.x == origin.x) &&
			(next.y + 1 == origin.y || next.y - 1 == origin.y || next.y == origin.y)) {

			return true;
		}

		return false;
	}

	/// <summary>
	/// Each 45 degree sector centred on a direction picks one neighbour: 30 degrees gives x+1, y+1.
	/// Exactly 180 and anything below -157.5 fall to the last branch, x-1.
	/// </summary>
	private PointInt NextPointIntFromAngleDirection(PointInt point, float degree) {
		if (22.5 > degree && degree >= 00) {
			point.x++;
        }
		else if (67.5 > degree && degree >= 22.5) {
			point.x++;
			point.y++;
        }
		else if (112.5 > degree && degree >= 67.5) {
			point.y++;
		}
		else if (157.5 > degree && degree >= 112.5) {
			point.x--;
			point.y++;
		}
		else if (180 > degree && degree >= 157.5) {
			point.x--;
		}
		else if (-22.5 <= degree && degree < 0) {
			point.x++;
		}
		else if (-67.5 <= degree && degree < -22.5) {
			point.x++;
			point.y--;
		}
		else if (-112.5 <= degree && degree < -67.5) {
			point.y--;
		}
		else if (-157.5 <= degree && degree < -112.5) {
			point.x--;
			point.y--;
		}
		else {
			point.x--;
		}

		return point;
	}

    /// <summary>
    /// Add a tile to a stack. Tile passed in is to have "connecting animation" started. Stack is timed so that its timing follows.
    /// When a tile is added, the next order of tiles is validated to check if the tile forms a valid word
    /// </summary>
    /// <param name="tile"></param>
    public void AddPoint(PointInt tilePosition)
    {
        WordTileObject tile = TileBoardController.Instance.TileBoardInstance.GetTile(tilePosition);
        if (tile == null)
            return;

        //tile added is not settled, skip it
        if (!tile.IsSettled)
            return;

        tile.AnimateSelected();
        tile.AnimateFingerOverTile();

        // The tile is added before the audio plays so the pitch matches the new chain length.
        _connectedTiles.Add(tile);
        PlayConnectingTileAudio(_connectedTiles.Count);

        int newDawgNodeId = -1;

        // If is root, ie. no tiles connected
        if (_dawgNodeIds.Count <= 0)
        {
            _isValidWord = _wordLibrary.Dawg.CheckIfWordAndGetCurCharNode(tile.DisplayAlphabet, 0, out newDawgNodeId);
        }
        // Node found, ie. the previous alphabet tile exists in dawg
        else if (_dawgNodeIds[_dawgNodeIds.Count - 1] > 0)
        {

            //ffunction will look to try to find character specified (tile.DisplayAlphabet) in the node given as the second parat -
            // try to search for specific chharacter in that node
            _isValidWord = _wordLibrary.Dawg.CheckIfWordAndGetCurCharNode(tile.DisplayAlphabet, _dawgNodeIds[_dawgNodeIds.Count - 1], out newDawgNodeId);
        }
        else
        {
            _isValidWord = false;
        }

        // Exactly one id per tile keeps this list index-aligned with _connectedTiles.
        // RemoveLastFewPoints relies on this by cutting the same range from both.
        _dawgNodeIds.Add(newDawgNodeId);

        // Store current word.
        char[] alphabets = new char[_connectedTiles.Count];
        for (int i = 0; i < alphabets.Length; ++i)
        {
            alphabets[i] = _connectedTiles[i].DisplayAlphabet;
        }
        _curAlphabetStringCache = new string(alphabets);

        // In the tutorial, these five exact uppercase words replace the dawg result entirely.
        if (isTutorial)
        {
            // Limit valid words
            if (_curAlphabetStringCache.Equals("FUN")
                || _curAlphabetStringCache.Equals("BEST")
                || _curAlphabetStringCache.Equals("WORD")
                || _curAlphabetStringCache.Equals("SUPER")
                || _curAlphabetStringCache.Equals("SPELL"))
            {
                _isValidWord = true;
            }
            else
                _isValidWord = false;
        }

        HighlightWordIfValid();

        // Raised after validity and highlight are updated; listeners receive the tile coordinate,
        // not the world point.
        if (OnUserDrawOnTile != null)
            OnUserDrawOnTile(tilePosition);
    }
    public void RemoveLastFewPoints(int numIterations)
    {
        // With 5 tiles, removing 3 gives start 2 and count 3; removing 9 clamps to start 0 and
        // count 5.
        int startIndex = Mathf.Max(_connectedTiles.Count - numIterations, 0);
        int removeCount = Mathf.Min(numIterations, _connectedTiles.Count);
        for (int i = startIndex; i < _connectedTiles.Count; ++i)
        {
            _connectedTiles[i].AnimateDeselected();
        }

        // The second argument of RemoveRange is a count, not an index.
        _connectedTiles.RemoveRange(startIndex, removeCount);
        PlayConnectingTileAudio(_connectedTiles.Count);

        _dawgNodeIds.RemoveRange(startIndex, removeCount);
        if (_dawgNodeIds.Count > 0)
        {
            // Validity after backtracking is read from the last kept node, without walking the
            // word again.
            _isValidWord = _wordLibrary.Dawg.IsNodeLastCharOfWord(_dawgNodeIds[_dawgNodeIds.Count - 1]);
        }
        else
        {
            _isValidWord = false;
        }

        // Store current word.
        char[] alphabets = new char[_connectedTiles.Count];
        for (int i = 0; i < alphabets.Length; ++i)
        {
            alphabets[i] = _connectedTiles[i].DisplayAlphabet;
        }
        _curAlphabetStringCache = new string(alphabets);

        if (isTutorial)
        {
            // Limit valid words
            if (_curAlphabetStringCache.Equals("FUN")
                || _curAlphabetStringCache.Equals("BEST")
                || _curAlphabetStringCache.Equals("WORD")
                || _curAlphabetStringCache.Equals("SUPER")
                || _curAlphabetStringCache.Equals("SPELL"))
            {
                _isValidWord = true;
            }
            else
                _isValidWord = false;
        }

        HighlightWordIfValid();

        // The unclamped request is passed on; the arrow side stops once its own arrows run out.
        if (OnUserBacktrackTile != null)
            OnUserBacktrackTile(numIterations);
    }

    void HighlightWordIfValid()
    {
        if (_isValidWord)
        {
            for (int i = 0; i < _connectedTiles.Count; ++i)
            {
                _connectedTiles[i].TurnToGreen();
            }
        }
        else
        {
            for (int i = 0; i < _connectedTiles.Count; ++i)
            {
                _connectedTiles[i].TurnToLighted();
            }
        }
    }

    /// <summary>
    /// Called when user released finger off the pad. If valid word, connect tiles, otherwise just deselect tiles.
    /// </summary>
    public void ConnectTiles()
    {
        if (_isValidWord)
        {
            // A copy is passed because the list is cleared below.
            TileBoardController.Instance.ProcessUserConnectTiles(_connectedTiles.ToArray());
        }
        else
        {
            for (int i = 0; i < _connectedTiles.Count; ++i)
            {
                _connectedTiles[i].AnimateDeselected();
            }
        }
        // Raised before clearing, so listeners can still read ChainedTiles.
        if (OnUserReleaseLine != null)
            OnUserReleaseLine();

        _connectedTiles.Clear();
		_dawgNodeIds.Clear();
    }

    public void PlayConnectingTileAudio(int connectedTiles)
    {
        if (connectedTiles <= 0)
            return;
        if (connectedTiles > 8)
            connectedTiles = 8;
        // The count is capped at 8, and the two decrements give semitone steps 0, 2, 4, 5, 7, 9,
        // 11, 12. That is a major scale, reaching one octave (pitch x2) at 8 tiles.
        int pitchAdjustment = (connectedTiles - 1) * 2;
        if (pitchAdjustment > 4)
            pitchAdjustment--;
        if (pitchAdjustment > 11)
            pitchAdjustment--;
        // 1.05946 is the equal-tempered semitone ratio, the twelfth root of 2.
        float modifiedPitch = Mathf.Pow(1.05946f, pitchAdjustment);
        tk2dUIAudioManager.Instance.Play(BaseConnectingSound, modifiedPitch);
    }
}
