/*
 * Runs play on the board. It clears chains of tiles the user connected, spreads clears outward
 * from tiles with a multiplier above one, refills empty cells with letters from a seeded shuffle
 * bag, and animates swaps. A chain longer than three leaves a multiplier request on its last
 * tile's cell, and CreateWordTileObject uses it up the next time a tile is made there. MyStart
 * must run first, because refills do nothing until the shuffle bag exists. Clears happen after
 * delays in coroutines, but OnTileBoardModified is raised at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileBoardController : SolvaraMonoSingleton<TileBoardController>
{
	/// <summary>
	/// When true, MyUpdate skips the refill of empty cells.
	/// </summary>
	public bool isTutorial = false;

    public TileBoard TileBoardInstance;
    public GameObject WordTilePrefab;

    public GameObject[] ClearTileEffectPrefabs;
    public GameObject AnimateInNewTileEffectPrefab;

    /// <summary>
    /// Scale factors for the random drop delay and the chain propagation delay; a value of 1 keeps
    /// the base timings.
    /// </summary>
    public static float TILE_DROP_PROPAGATION_DELAY_MULTIPLIER = 1f;
    public static float CONNECT_TILE_PROPAGATION_TIME_MULTIPLIER = 1f;

    private static float CONNECT_TILE_PROPAGATION_TIME = 0.075f;
    /// <summary>
    /// Base wait before a refilled tile appears; a random extra of up to half of it is added,
    /// giving 0.3 to 0.45 seconds.
    /// </summary>
    private static float TIME_DELAY_BEFORE_REPLACING_TILES_AT_POSITION = 0.3f;

    private URandom.ShuffleBagCollection<char> _wordTileShuffleBag;
    private UnityRandom _tileDropDelayRandomGenerator;

    /// <summary>
    /// Counts each tile that gets past ClearTile's skip checks, whether the user connected it or a
    /// blast reached it.
    /// </summary>
    private SecuredInt _numTilesCleared;

    // maps position to the amount of tiles appreciated in this session
    private Dictionary<PointInt, int> _nextTileSpecialRequest = new Dictionary<PointInt, int>(20);

    public delegate void OnTileBoardModifiedHandler(WordTileObject[] connectedTiles, WordTileObject[] additionalTilesTriggered);
    public event OnTileBoardModifiedHandler OnTileBoardModified;

    public delegate void OnTileBoardFillWithNewTilesHandler();
    public event OnTileBoardFillWithNewTilesHandler OnTileBoardFillWithNewTilesCompleted;

    public delegate void OnTileTriggeredHandler(WordTileObject wordTile); 
    public event OnTileTriggeredHandler OnWordTileTriggered;

    /// <summary>
    /// Returns the live dictionary, keyed by cell, with the multiplier the next tile in that cell
    /// will get; callers can change pending requests through it.
    /// </summary>
    public Dictionary<PointInt, int> NextTileSpecialRequest { get { return _nextTileSpecialRequest; } }
    public int NumTilesCleared { get { return _numTilesCleared.Value; } }

    /// <summary>
    /// Returns a random delay from 0.1 to 0.125 seconds, scaled; these delays add up so that tiles
    /// in a column move one after another.
    /// </summary>
    private float TileStackDropDelay()
    {
        return _tileDropDelayRandomGenerator.Range(0.1f, 0.125f) * TILE_DROP_PROPAGATION_DELAY_MULTIPLIER;
    }

    // === Public Functions
    public void MyStart(int randomSeed)
    {
        // The letter bag and the delay generator are built from the same seed.
        _wordTileShuffleBag = AlphabetData.CreateShuffleBag(randomSeed);
        _tileDropDelayRandomGenerator = new UnityRandom(randomSeed);
    }
	
	public void MyUpdate ()
	{
		if(isTutorial)
		{
			return;
		}
		
        // Runs on every call, so cells emptied by a clear are filled again on a later MyUpdate.
        FillBoardByReplacingTilesInPlace();
	}

    public void SwapTile(PointInt tilePt1, PointInt tilePt2)
    {
        // Both cells are emptied first, because SetTile refuses an occupied cell.
        WordTileObject tile1 = TileBoardInstance.RemoveTile(tilePt1);
        WordTileObject tile2 = TileBoardInstance.RemoveTile(tilePt2);

        Vector3 worldPos1 = TileBoardInstance.TileToWorldPoint(tilePt1, new Vector3(0, 0, -1));
        // The start points sit 1 and 2 units back on z, so the tiles fly at different depths. The
        // completion handlers then add 2 to tile1 and 1 to tile2, which cancels the offset at each
        // destination.
        Vector3 worldPos2 = TileBoardInstance.TileToWorldPoint(tilePt2, new Vector3(0, 0, -2));

        Vector3 halfDiff = (worldPos2 - worldPos1)/2;

        // Each path bends through the midpoint plus halfDiff turned a quarter turn about z. For
        // cells (0,0) and (1,0), halfDiff is (107, 0, -0.5), so tile1 curves 107 units above the
        // midpoint. tile2 uses the negated vector and curves 107 units below, so the two tiles
        // pass each other.
        Vector3 positionInterpoint1 = halfDiff + worldPos1 + (Quaternion.AngleAxis(90, Vector3.forward) * halfDiff);
        Vector3 positionInterpoint2 = -halfDiff + worldPos2 + (Quaternion.AngleAxis(90, Vector3.forward) * -halfDiff);

        Tween tween1 = Go.to(tile1.transform, 1.0f, new TweenConfig().positionPath(new GoSpline(new Vector3[] { worldPos1, positionInterpoint1, worldPos2 }), false, LookAtType.None, null).setEaseType(EaseType.ExpoOut));
        tween1.setOnCompleteHandler((AbstractTween obj) =>
        {
            tile1.transform.localPosition += new Vector3(0, 0, 2);
        });
        // Along with the path, each tile tilts quickly to 45 degrees and eases back to zero over
        // 0.2 seconds.
        tween1 = Go.to(tile1.transform, 0.1f, new TweenConfig().localRotation(new Vector3(0, 0, 45), false).setEaseType(EaseType.ExpoOut));
        tween1.setOnCompleteHandler((AbstractTween obj) => 
        {
            Go.to(tile1.transform, 0.2f, new TweenConfig().localRotation(Vector3.zero, false));
        });

        Tween tween2 = Go.to(tile2.transform, 1.0f, new TweenConfig().positionPath(new GoSpline(new Vector3[] { worldPos2, positionInterpoint2, worldPos1 }), false, LookAtType.None, null).setEaseType(EaseType.ExpoOut));
        tween2.setOnCompleteHandler((AbstractTween obj) =>
        {
            tile2.transform.localPosition += new Vector3(0, 0, 1);
        });
        tween2 = Go.to(tile2.transform, 0.1f, new TweenConfig().localRotation(new Vector3(0, 0, 45), false).setEaseType(EaseType.ExpoOut));
        tween2.setOnCompleteHandler((AbstractTween obj) =>
        {
            Go.to(tile2.transform, 0.2f, new TweenConfig().localRotation(Vector3.zero, false));
        });

        TileBoardInstance.SetTile(tilePt1, tile2);
        TileBoardInstance.SetTile(tilePt2, tile1);

        // ClearTile and request lookups read these settled cells later.
        tile1.UpdateSettledPosition(tilePt2);
        tile2.UpdateSettledPosition(tilePt1);

        if(OnTileBoardModified != null)
        {
            // A swap is reported with no connected tiles and with both moved tiles in the second
            // array.
            OnTileBoardModified(new WordTileObject[0], new WordTileObject[]{ tile1, tile2 });
        }
    }

    public void ProcessUserConnectTiles(WordTileObject[] connectedTiles)
    {
        // Only chains of four or more tiles leave a request. Its multiplier is the length minus
        // two, so five tiles give 3, and an existing request on the same cell keeps the larger
        // value.
        if(connectedTiles.Length > 3)
        {
            PointInt tileAppreciatedPosition = connectedTiles[connectedTiles.Length - 1].TileBoardSettledPosition;
            if(!_nextTileSpecialRequest.ContainsKey(tileAppreciatedPosition))
            {
                _nextTileSpecialRequest.Add(tileAppreciatedPosition, connectedTiles.Length - 2);
            }
            else
            {
                _nextTileSpecialRequest[tileAppreciatedPosition] = Mathf.Max(connectedTiles.Length - 2, _nextTileSpecialRequest[tileAppreciatedPosition]);
            }
        }

        Vector3 epicenter = Vector3.zero;

        for (int i = 0; i < connectedTiles.Length; i++)
        {
            epicenter += connectedTiles[i].transform.position;
        }

        epicenter /= connectedTiles.Length;

        List<WordTileObject> alreadyTriggered = new List<WordTileObject>();

        for (int i = 0; i < connectedTiles.Length; i++)
        {
            // Connected tiles pass ignoreConnectedTiles and are never added to alreadyTriggered,
            // so that list holds only tiles reached by blasts.
            ClearTile(connectedTiles[i], i, epicenter, connectedTiles, alreadyTriggered, true);
        }

        if(OnTileBoardModified != null)
        {
            OnTileBoardModified(connectedTiles, alreadyTriggered.ToArray());
        }
    }

    /// <summary>
    /// Blasts use this grid form; it skips off-board and empty cells, which clips blasts at the
    /// board edges.
    /// </summary>
    void ClearTile(int x, int y, int idxInChain, Vector3 epicenter, WordTileObject[] connectedTiles, List<WordTileObject> tilesAlreadyTriggered)
    {
        WordTileObject tile = TileBoardInstance.GetTile(x, y);

        if(tile == null)
        {
            return;
        }

        ClearTile(tile, idxInChain, epicenter, connectedTiles, tilesAlreadyTriggered);
    }

    /// <summary>
    /// Counts, lights and schedules the clear of one tile, then spreads to a pattern of cells when
    /// its multiplier is above one. The recursion ends because each blasted tile is added to
    /// tilesAlreadyTriggered before it spreads. User-connected tiles return at the connectedTiles
    /// check, since the main loop clears them.
    /// </summary>
    void ClearTile(WordTileObject tile, int idxInChain, Vector3 epicenter, WordTileObject[] connectedTiles, List<WordTileObject> tilesAlreadyTriggered, bool ignoreConnectedTiles = false)
    {
        if(tilesAlreadyTriggered.Contains(tile))
        {
            return;
        }

        if(!ignoreConnectedTiles)
        {
            for (int i = 0; i < connectedTiles.Length; i++)
            {
                if(connectedTiles[i] == tile)
                {
                    return;
                }
            }
            tilesAlreadyTriggered.Add(tile);
        }

        _numTilesCleared++;
        tile.AnimateTileTriggered();
        tile.TurnToLighted();

        // The visual clear waits PropagationDelay(idxInChain), so later links and farther cells
        // clear later; the settled position is read when the wait ends.
        StartCoroutine(Utility.WaitForSecondsCallBackCoroutine(PropagationDelay(idxInChain), () =>
        {
            int multiplier = tile.Multiplier - 1;
            PointInt tileCoordinateCach = tile.TileBoardSettledPosition;

            // The effect prefab is chosen by multiplier minus one; a missing or null entry shows
            // no effect.
            if(ClearTileEffectPrefabs.Length > multiplier && ClearTileEffectPrefabs[multiplier] != null)
            {
                ObjectPoolManager.InstantiateGO(ClearTileEffectPrefabs[multiplier], TileBoardInstance.TileToWorldPoint(tileCoordinateCach, Vector3.back * 10), Quaternion.identity);
            }

            tile.ClearTile(epicenter);
            
        }));

        // no multiplier, its over
        if(tile.Multiplier == 1)
        {
            return;
        }

        PointInt tileCoordinate = tile.TileBoardSettledPosition;

        // Multiplier 2 blasts the four orthogonal neighbours, 3 the whole row, 4 all eight
        // neighbours, and 5 or more the whole row and column.
        if(tile.Multiplier == 2)
        {
            int[] adjecentX = { -1, 0,  0, 1 };
            int[] adjecentY = {  0, -1, 1, 0 };

            for (int i = 0; i < adjecentX.Length; i++)
            {
                ClearTile(tileCoordinate.x + adjecentX[i], tileCoordinate.y + adjecentY[i], idxInChain + 1, epicenter, connectedTiles, tilesAlreadyTriggered);
            }
        }
        else if(tile.Multiplier == 3)
        {
            // Offsets from -4 to 4 reach every column from any x. Offset 0 is the tile itself, and
            // the skip checks reject it.
            for (int i = -TileBoard.BOARD_NUM_TILE_WIDTH + 1; i < TileBoard.BOARD_NUM_TILE_WIDTH; i++)
            {
                // for magintude calculation, not for effect blasting
                int magnitude = Mathf.Abs(i);

                // The delay index grows with distance from the blasting tile and does not depend
                // on idxInChain.
                ClearTile(tileCoordinate.x + i, tileCoordinate.y, magnitude + 1, epicenter, connectedTiles, tilesAlreadyTriggered);
            }
        }
        else if(tile.Multiplier == 4)
        {
            int[] adjecentX = { -1, -1, -1, 0, 0, 1, 1, 1 };
            int[] adjecentY = { -1, 0, 1, -1, 1, -1, 0, 1 };

            for (int i = 0; i < adjecentX.Length; i++)
            {
                ClearTile(tileCoordinate.x + adjecentX[i], tileCoordinate.y + adjecentY[i], idxInChain + 1, epicenter, connectedTiles, tilesAlreadyTriggered);
            }
        }
        else if(tile.Multiplier >= 5)
        {
            for (int i = -TileBoard.BOARD_NUM_TILE_WIDTH + 1; i < TileBoard.BOARD_NUM_TILE_WIDTH; i++)
            {
                // for magintude calculation, not for effect blasting
                int magnitude = Mathf.Abs(i);

                ClearTile(tileCoordinate.x + i, tileCoordinate.y, magnitude + 1, epicenter, connectedTiles, tilesAlreadyTriggered);
                ClearTile(tileCoordinate.x, tileCoordinate.y + i, magnitude + 1, epicenter, connectedTiles, tilesAlreadyTriggered);
            }
        }
    }

    /// <summary>
    /// Index 0 waits only the base step, 0.075 seconds at multiplier 1. Each lower index adds
    /// Quadratic.EaseIn of that index, capped at 9, from the base step with a change of minus 70%
    /// of it over 9.
    /// </summary>
    private float PropagationDelay(int idx)
    {
        float time = CONNECT_TILE_PROPAGATION_TIME * CONNECT_TILE_PROPAGATION_TIME_MULTIPLIER;

        for (int i = 0; i < idx; i++)
        {
            time += Quadratic.EaseIn(Mathf.Min(i, 9), CONNECT_TILE_PROPAGATION_TIME * CONNECT_TILE_PROPAGATION_TIME_MULTIPLIER, 
                                                      -CONNECT_TILE_PROPAGATION_TIME * CONNECT_TILE_PROPAGATION_TIME_MULTIPLIER * 0.7f, 9);
        }

        return time;
    }

    /// <summary>
    /// Makes a tile for each empty cell and animates it in after a random delay. Every call past
    /// the null check raises the completion event, even when no cell was empty.
    /// </summary>
    void FillBoardByReplacingTilesInPlace()
    {
        if(_wordTileShuffleBag == null)
        {
            return;
        }

        for (int i = 0; i < TileBoard.BOARD_NUM_TILE_WIDTH; i++)
        {
            for (int j = 0; j < TileBoard.BOARD_NUM_TILE_HEIGHT; j++)
            {
                if(TileBoardInstance.GetTile(i, j) == null)
                {
                    WordTileObject tileObject = CreateWordTileObject(new PointInt(i, j), _wordTileShuffleBag.Next());

                    float scaleUpDelay = TIME_DELAY_BEFORE_REPLACING_TILES_AT_POSITION + _tileDropDelayRandomGenerator.Range(0, TIME_DELAY_BEFORE_REPLACING_TILES_AT_POSITION / 2);
                    tileObject.AnimateScaleUpNAppearAtPosition(scaleUpDelay);

                    if(AnimateInNewTileEffectPrefab != null && tileObject.Multiplier > 1)
                    {
                        // The counters are copied because a C# for loop shares one variable across
                        // its iterations, and the lambda runs after the loops have moved on.
                        int effectX = i;
                        int effectY = j;
                        StartCoroutine(Utility.WaitForSecondsCallBackCoroutine(scaleUpDelay, () =>
                        {
                            ObjectPoolManager.InstantiateGO(AnimateInNewTileEffectPrefab, TileBoardInstance.TileToWorldPoint(effectX, effectY, Vector3.forward * 50), Quaternion.identity);
                        }));
                    }
                }
            }
        }

        if(OnTileBoardFillWithNewTilesCompleted != null)
        {
            OnTileBoardFillWithNewTilesCompleted();
        }
    }

    /// <summary>
    /// Refills each column like gravity: settled tiles drop into the gaps below them, then new
    /// tiles start above the top row to fill the empty cells left there.
    /// </summary>
    void FillBoardByDroppingTiles()
    {
        for (int i = 0; i < TileBoard.BOARD_NUM_TILE_WIDTH; i++)
        {
            // per column animation proc delay
            float cumDelay = TileStackDropDelay();

            // calculate tiles that needs to be dropped
            for (int j = 0; j < TileBoard.BOARD_NUM_TILE_HEIGHT; j++)
            {
                // empty space, see if some tile is waiting to drop from upper tile
                if(TileBoardInstance.GetTile(i, j) == null)
                {
                    // Counts the gap at j plus each empty cell found above it. For example, if
                    // cells 1 and 2 are empty, a settled tile at k = 3 goes to row 3 - 2 = 1.
                    int upperGap = 1;

                    // loop through all those tiles above
                    for (int k = j + 1; k < TileBoard.BOARD_NUM_TILE_HEIGHT; k++)
                    {
                        WordTileObject tileToDrop = TileBoardInstance.GetTile(i, k);

                        // see if tile is dropping
                        if(tileToDrop != null)
                        {
                            // if new tiles (active object that tile board controller created)
                            if(!tileToDrop.IsSettled)
                            {
                                // An unsettled tile ends the scan upward for this j.
                                break;
                            }

                            // we found a tile waiting to drop at position i, k
                            tileToDrop.AnimateDropDownInTileBoard(new PointInt(i, k - upperGap), cumDelay);

                            cumDelay += TileStackDropDelay();
                        }
                        else
                        {
                            upperGap++;
                        }
                    }
                }
            }

            // now add new image at top of stack
            int emptyAtTop = 0;
            // Counts empty cells downward from the top row, as the array stands now, and stops at
            // the first tile.
            for (int j = TileBoard.BOARD_NUM_TILE_HEIGHT - 1; j >= 0; j--)
            {
                if (TileBoardInstance.GetTile(i, j) == null)
                {
                    emptyAtTop++;
                }
                else
                {
                    break;
                }
            }

            for (int j = TileBoard.BOARD_NUM_TILE_HEIGHT - emptyAtTop; j < TileBoard.BOARD_NUM_TILE_HEIGHT; j++)
            {
                // Row BOARD_NUM_TILE_HEIGHT is off the board, so the occupancy check passes and
                // the request lookup uses that off-board point.
                WordTileObject tileObject = CreateWordTileObject(new PointInt(i, TileBoard.BOARD_NUM_TILE_HEIGHT), _wordTileShuffleBag.Next());
                
                tileObject.AnimateDropDownInTileBoard(new PointInt(i, j), cumDelay);

                cumDelay += TileStackDropDelay();
            }
        }
    }

	// returns NULL if tile already exist at that location
    public WordTileObject CreateWordTileObject(PointInt tilePoint, char alphabet)
    {
        if(TileBoardInstance.GetTile(tilePoint) != null)
        {
            return null;
        }

        GameObject tileObject = ObjectPoolManager.InstantiateGO(WordTilePrefab);

        // spawning new tile, we query if this tile has appreciation from last session and consume them
        int multiplier;
        // A pending request is used once: its entry is removed here. Without one the multiplier is
        // 1.
        bool hasRequest = _nextTileSpecialRequest.TryGetValue(tilePoint, out multiplier);

        if(hasRequest)
        {
            _nextTileSpecialRequest.Remove(tilePoint);
        }
        else
        {
            // no request, default new tile
            multiplier = 1;
        }

        WordTileObject tile = tileObject.GetComponent<WordTileObject>();
        tile.MyStart(TileBoardInstance, tilePoint, alphabet, multiplier, WordTileObject.Attachment.Null);

        return tile;
    }

    // direct callback from the word tile for special handle,
    // one such use is special tile that shuffle all the tiles
    public void ReportTileTriggered(WordTileObject tile)
    {
        if(OnWordTileTriggered != null)
        {
            OnWordTileTriggered(tile);
        }
    }
}
