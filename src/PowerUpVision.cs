using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DotNetPerls;

/// <summary>
/// Vision power-up: finds a dictionary word on the tile board by a depth-first walk over adjacent
/// tiles and shows it as a chain of animated arrows that stays until a tile of that word is
/// changed.
/// </summary>
public class PowerUpVision : PowerUpBase
{
	#region Public
	/// <summary>
	/// Normal Vision button. The stored Vision upgrade level sets the longest word searched for and
	/// the starting charges. If the user data has no entry, _level keeps whatever TryGetValue
	/// writes out.
	/// </summary>
	public PowerUpVision()
	{
		// get level upgrade from user data
		UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue (LabUpgradesEnum.VisionLvlUpgrade, out _level);

		// The length grows by one every two levels: 1-2 give 5, 3-4 give 6, 5-6 give 7, 7-8 give
		// 8, and 9 or more gives 9.
		if (_level >= 9)
			_maxWordLength = 9;
		else if (_level >= 7)
			_maxWordLength = 8;
		else if (_level >= 5)
			_maxWordLength = 7;
		else if (_level >= 3)
			_maxWordLength = 6;
		else
			_maxWordLength = 5;

		// how many charges
		if (_level >= 9) {
			// Level 9 and up always gives 3 charges. Below level 2 no branch runs, so the base
			// default of 1 charge stays.
			_numChargesLeft = 3;
		} else if (_level >= 4) {
			// level 4: 25% to get 3 charges
			// level 6: 50% to get 3 charges
			int rand = _rand.Range (0, 101);
			// The level 6 test comes first, so a level 6 or higher roll gets the wider chance and
			// does not fall through to the level 4 chance.
			if (_level >= 6 && rand < 50)
				_numChargesLeft = 3;
			else if (_level >= 4 && rand < 25)
				_numChargesLeft = 3;
			else
				_numChargesLeft = 2;
		} else if (_level >= 2) {
			_numChargesLeft = 2;
		}

		// Reseeded from the game seed here, so the start tile and neighbour order in the search
		// follow GameManager.RandomSeed.
		_rand = new UnityRandom (GameManager.Instance.RandomSeed);
		_tileBoard = TileBoardController.Instance.TileBoardInstance;
		// The dictionary and the arrow prefab load over later frames. IsResourcesLoaded stays
		// false until both coroutines have finished.
		Job.Make (AssignMemberVariablesWhenLoadedCoroutine ());
		Job.Make (LoadPrefabIntoObjPoolCoroutine ());	// load prefab into _arrowPrefab and then into obj pool
	}

	/// <summary>
	/// Hint variant: one charge, words of at most 3 letters, and the hint sound instead of the
	/// Vision sound. _level stays at 1, so the level 9 re-search never applies.
	/// </summary>
	public PowerUpVision(bool isHint)
	{
		_maxWordLength = 3;
		_numChargesLeft = 1;
		_isHint = isHint;

		_rand = new UnityRandom (GameManager.Instance.RandomSeed);
		_tileBoard = TileBoardController.Instance.TileBoardInstance;
		Job.Make (AssignMemberVariablesWhenLoadedCoroutine ());
		Job.Make (LoadPrefabIntoObjPoolCoroutine ());	// load prefab into _arrowPrefab and then into obj pool
	}
	#endregion

	#region SOLVARAPowerUpBase Implementation
	/// <summary>
	/// Waits one frame at a time until the DAWG is built, then keeps the filtered DAWG that the
	/// search walks.
	/// </summary>
	System.Collections.IEnumerator AssignMemberVariablesWhenLoadedCoroutine()
	{
		// Use wordlibrary instead of worditems
		while (!WordLibrary.Instance.IsDawgReady)
			yield return null;
		_sharpDawg = WordLibrary.Instance.FilteredDawg;
	}

	System.Collections.IEnumerator LoadPrefabIntoObjPoolCoroutine()
	{
		// Load prefab into _arrow
		_arrowPrefab = Resources.Load ("PowerUps/Inspiration/TileLinkArrow") as GameObject;
		// Resources.Load is synchronous, so this wait only matters while the load returns null. If
		// the asset is missing the coroutine never ends and no pool is created.
		while(_arrowPrefab == null)
			yield return null;
		// pass into Obj Pool

		// 14 to be safe (7+7, 1 word at a time could have 8 letters)
		ObjectPoolManager.CreatePool (_arrowPrefab, 14);
	}

	private static readonly TweenConfig _scaleInTweenConfig = new TweenConfig () 
		.scale (Vector3.one, false)
		.setEaseType (EaseType.ExpoOut);
	private static readonly TweenConfig _scaleOutTweenConfig = new TweenConfig () 
		.scale (new Vector3(4.0f, 4.0f, 4.0f), false);

	/// <summary>
	/// Both the DAWG and the arrow prefab are needed: one for the search, the other for the trail.
	/// </summary>
	public override bool IsResourcesLoaded()
	{
		return _sharpDawg != null && _arrowPrefab != null; 
	}
	public override void Trigger ()
	{
		// Removes the arrows of an earlier activation before a new word is searched, so two trails
		// never show at once.
		ClearArrowTrail ();

		_numChargesLeft -= 1;

		SearchForWordTrail ();

		// _wordTrailFound is the result of the search just above. A word of N tiles gets N-1
		// arrows.
		SetupArrowsTrail (_wordTrailFound);

		// register it on board modification, once however many charges are used
		TileBoardController.Instance.OnTileBoardModified -= HandleOnBoardModified;
		TileBoardController.Instance.OnTileBoardModified += HandleOnBoardModified;
	}

	/// <summary>
	/// A trail stays on screen until ClearArrowTrail nulls it, so "running" means a word is still
	/// shown.
	/// </summary>
	public override bool IsRunning ()
	{
		return _wordTrailFound != null;
	}
	#endregion

	#region Private
	/// <summary>
	/// Tries each tile as the first letter, starting at a random index and wrapping around. For
	/// example, with 25 tiles and a start of 23 the order is 23, 24, 0, 1 and so on. The loop stops
	/// early once a word of _maxWordLength is found.
	/// </summary>
	void SearchForWordTrail()
	{
		_startTime = Time.realtimeSinceStartup;
		_wordTrailFound = null;

		// randomize board tile start pos
		int index = _rand.Range(0, _tileBoard.TotalTiles);

		for (int i = 0; i < _tileBoard.TotalTiles && (_wordTrailFound == null || _wordTrailFound.Length < _maxWordLength); i++)
		{
			int realIndex = (index + i) % _tileBoard.TotalTiles;
			_trail.Add (_tileBoard.IndexToBoardCoordinate (realIndex));
			_charList.Add (_tileBoard.GetTile(_trail[_trail.Count - 1]).DisplayAlphabet);

			Search(0);
		}

		// _trail and _charList are shared between searches, so they are emptied before the next
		// call.
		_trail.Clear ();
		_charList.Clear ();
	}

	/// <summary>
	/// Recursive depth-first step. The last entry of _trail and _charList is the tile being tested,
	/// and prevNode is the DAWG node of the letters before it. Returns true to unwind the whole
	/// search at once. On false, it pops its own tile, so both lists stay in step for the caller.
	/// </summary>
	bool Search(int prevNode)
	{
		// search trying only for a short time
		const float minTime = 0.1f;
		// Time runs out only after at least one word has been found. Before that, the search goes
		// on past 0.1 s.
		if (_wordTrailFound != null && Time.realtimeSinceStartup - _startTime > minTime)
		{
			Debug.Log ("time exceeded and returning");
			return true;
		}

		char theChar = _charList [_charList.Count - 1];
		int childNode;

		// check if that char matches any child nodes
		bool result = _sharpDawg.CheckIfWordAndGetCurCharNode (theChar, prevNode, out childNode);
		if (result)
		{
			// word found
			if (_wordTrailFound == null || _wordTrailFound.Length < _charList.Count)
			{
				// Keeps only the longest word so far. The trail is copied because the list keeps
				// changing during the walk.
				_wordTrailFound = _trail.ToArray ();
				if (_wordTrailFound.Length == _maxWordLength)
				{
					return true;
				}
			}
		}

		// childNode > 0 means the DAWG has words that go on past these letters. Without that, and
		// at the length limit, there is no point going deeper.
		if (childNode > 0 && _trail.Count < _maxWordLength)
		{
			// A random starting direction, so the same board does not always give the same word.
			int randAdj = _rand.Range (0, 8);
			PointInt prevPt = _trail [_trail.Count - 1];
			for (int j = 0; j < 8; j++)
			{
				int k = (j + randAdj) % 8;
				// dx/dy list the 8 neighbours clockwise from (0,+1), so diagonal steps are
				// allowed.
				PointInt newPt = new PointInt(prevPt.x + dx[k], prevPt.y + dy[k]);

				if (TileBoardController.Instance.TileBoardInstance.GetTile (newPt) == null)
					continue;

				// check for duplicates
				if (_trail.Exists (obj => obj == newPt))
					continue;

				_trail.Add (newPt);
				_charList.Add (_tileBoard.GetTile(newPt).DisplayAlphabet);

				// Carried the return output upwards
				if (Search(childNode))
					return true;
			}
		}

		// Backtrack: this call's tile is removed before the caller tries its next neighbour.
		_trail.RemoveAt (_trail.Count - 1);
		_charList.RemoveAt (_charList.Count - 1);

		return false;
	}

	/// <summary>
	/// Puts one arrow halfway between each pair of neighbouring tiles in tilePoints. A null
	/// tilePoints, from a search that found no word, puts none.
	/// </summary>
	void SetupArrowsTrail(PointInt[] tilePoints)
	{
		if (tilePoints == null)
			return;
		float zOrderSet = -1.0f;
		_instantiatedArrows = new GameObject[tilePoints.Length - 1];
		for (int i = 0; i < tilePoints.Length - 1; ++i)
		{
			Vector3 startAnchorPoint;
			Vector3 endAnchorPoint;
			Vector3 directionTile;
			Vector3 locationTile;

			// Get start and end anchor points in World
			endAnchorPoint = TileBoardController.Instance.TileBoardInstance.TileToWorldPoint(tilePoints[i + 1], Vector3.back * 2.0f);
			startAnchorPoint = TileBoardController.Instance.TileBoardInstance.TileToWorldPoint(tilePoints[i], Vector3.back * 2.0f);


			// Must be done in world coordinate because local coordinate has zero as origin anyway
			directionTile = endAnchorPoint - startAnchorPoint;
			// Each later arrow gets a z offset 0.1 larger than the one before. It starts at -1 for
			// the first arrow, so later arrows are drawn in a fixed order where they overlap.
			directionTile = new Vector3(directionTile.x, directionTile.y, directionTile.z + zOrderSet);

			// midpoint between the two ends, relative to the start
			locationTile = directionTile / 2.0f + startAnchorPoint;

			// For nicer tweening effect, let start move further way from the end-anchor
			// Should always be endAnchorPoint - startAnchorPoint relative to the origin (startAnchorPoint being the origin)
			GameObject instance = ObjectPoolManager.InstantiateGO (_arrowPrefab, locationTile - directionTile.normalized*30, Quaternion.identity);

			// set scale to 0
			instance.transform.localScale = Vector3.zero;

			// rotate _arrow to be parallel to directionTile
			// Atan does not have undefined values, so calculate atan2(y,x) instead!!!
			instance.transform.Rotate (Vector3.forward, Mathf.Atan2 (directionTile.y, directionTile.x) * Mathf.Rad2Deg, Space.Self);

			// Assign alpha 1.0f to its sprite
			tk2dBaseSprite baseSprite = instance.GetComponentInChildren<tk2dBaseSprite> ();
			baseSprite.color = Color.white; 

			_instantiatedArrows [i] = instance;


			// Vision play audio, once for the whole trail
			if (i == 0)
			{
				if (_isHint)
					AudioController.Instance.PlayHintAudioClip ();
				else
					AudioController.Instance.PlayAudioClip (PowerUpsEnum.Vision);
			}


			// Tween
			// scale instance to 1 over 0.5s, each arrow delayed by 0.1s
			Go.to(instance.transform, 0.5f, _scaleInTweenConfig.setDelay (i * 0.1f));

			zOrderSet += 0.1f;
		}
	}

	/// <summary>
	/// Decides if a board change touched the shown word. wordRemoved is true if any changed or
	/// additionally triggered tile lies on the trail. completeWordCleared becomes false once a
	/// changed tile outside the trail is seen.
	/// </summary>
	void HandleOnBoardModified(WordTileObject[] modifiedTiles, WordTileObject[] additionalTriggeredTiles)
	{
		// While waiting for a shuffle to end, further changes are ignored. The coroutine does the
		// re-search. With no trail shown (before a re-search) there is nothing to check.
		if (_waitForShuffleEndJob != null || _wordTrailFound == null)
			return;
		
		bool wordRemoved = false;

		bool completeWordCleared = true;
		bool boolFoundInWordTrailsFound = false;
		// for each tile in the wordtrail, check if it is among the tiles cleared
		for (int i = 0; i < modifiedTiles.Length && (!wordRemoved || completeWordCleared); ++i)
		{
			PointInt modifiedTilePoint = modifiedTiles [i].TileBoardSettledPosition;

			// Nested for loop for each tile in modifiedtiles [i] look for _wordTrailFound that matches 
			for (int j = 0; j < _wordTrailFound.Length; j++)
			{
				// if found, push boolean wordRemoved = true and break
				if (_wordTrailFound[j] == modifiedTilePoint)
				{
					wordRemoved = true;
					boolFoundInWordTrailsFound = true;
					break;
				}
			}
			// if a modified tile is not in the wordtrail, the word was not cleared as a whole
			if (!boolFoundInWordTrailsFound)
			{
				completeWordCleared = false;
			}
			else
			{
				// Reset for the next changed tile.
				boolFoundInWordTrailsFound = false;
			}
		}

		// Alternative method 2 - for each tile in _wordTrailsFound, check if its among any of the tiles in additionalTriggeredTiles
		if (!wordRemoved)
		{
			for (int i = 0; i < _wordTrailFound.Length && !wordRemoved; ++i)
			{
				PointInt pointInWordTrail = _wordTrailFound[i];

				for (int j = 0; j < additionalTriggeredTiles.Length && !wordRemoved; j++)
				{
					if(additionalTriggeredTiles[j].TileBoardSettledPosition == pointInWordTrail)
					{
						wordRemoved = true;
						break;
					}
				}
			}
		}
		

		// react if a tile of the word trail was removed
		if (wordRemoved)
		{
			// At level 9 and up, a partly hit word is replaced by a new search instead of ending
			// the power-up.
			if (_level >= 9 && !completeWordCleared)
			{
				Job.Make(ClearTrailAndFindAnotherWordCoroutine());
			}
			else
			{
				// while a shuffle is running, wait for it to end and then find another word
				for (int i = 0; i < PowerUpsController.Instance.PowerUps.Length; ++i)
				{
					if (PowerUpsController.Instance.PowerUps [i].IsRunning ()) {
						PowerUpShuffle shufflePowerUp = PowerUpsController.Instance.PowerUps [i] as PowerUpShuffle;
						if (shufflePowerUp != null && _waitForShuffleEndJob == null) {
							_waitForShuffleEndJob = Job.Make (WaitForShuffleEndCoroutine (shufflePowerUp));
							// clear trail instances immediately to hide the visual glitch
							ClearArrowTrail ();
							return;
						}
					}
				}
					
				// Ending path: the handler is removed so later board changes no longer reach this
				// instance.
				TileBoardController.Instance.OnTileBoardModified -= HandleOnBoardModified;
				ClearArrowTrail ();
			}
		}
	}

	System.Collections.IEnumerator WaitForShuffleEndCoroutine(PowerUpBase powerUpToWatch)
	{
		while (powerUpToWatch.IsRunning ())
			yield return null;

		// shuffle has ended, prepare arrow trail again
		Job.Make (ClearTrailAndFindAnotherWordCoroutine ());
		// Cleared only after the new search has been started, so HandleOnBoardModified ignores
		// changes until this point.
		_waitForShuffleEndJob = null;
	}

	/// <summary>
	/// The 0.5 s wait lets the fade-out of the old arrows (0.15 s tween, recycled after 0.3 s)
	/// finish before new arrows are taken from the pool.
	/// </summary>
	System.Collections.IEnumerator ClearTrailAndFindAnotherWordCoroutine()
	{
		ClearArrowTrail ();	// clear existing word trail

		// wait for 0.5s
		yield return new WaitForSeconds (0.5f);

		// search for another word, setup trail
		SearchForWordTrail ();
		SetupArrowsTrail (_wordTrailFound);
	}

	void ClearArrowTrail()
	{
		// Safe to call when no trail is shown, as Trigger does on its first use.
		if (_instantiatedArrows == null)
		{
			return;
		}

		// For each _instantiatedArrows, fade out and recycle to pool
		for (int i = 0; i < _instantiatedArrows.Length; ++i)
		{
			// Tween arrow alpha to 0 over the duration of 0.15 seconds
			SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(_instantiatedArrows[i], 0.15f, 0.0f);
			Go.to(_instantiatedArrows[i].transform, 0.15f, _scaleOutTweenConfig);

			// The recycle is delayed by 0.3 s so the fade and scale-out can play first.
			ObjectPoolManager.RecycleToPool(_instantiatedArrows[i], 0.3f);
		}
		_instantiatedArrows = null;

		// set _wordTrailFound = null
		_wordTrailFound = null;
	}
		
	#endregion

	#region Private Variables
	/// <summary>
	/// dx and dy are paired by index: k = 0..7 gives the neighbour offsets clockwise from straight
	/// up.
	/// </summary>
	int[] dx = new int[]{0, 1, 1, 1, 0, -1, -1, -1};
	int[] dy = new int[]{1, 1, 0, -1, -1, -1, 0, 1};
	int _maxWordLength = 5;
	SharpDawg _sharpDawg;
	TileBoard _tileBoard;

	List<PointInt> _trail = new List<PointInt>(25);
	List<char> _charList = new List<char>(25);
	UnityRandom _rand = new UnityRandom();

	GameObject _arrowPrefab; // get this from resources

	GameObject[] _instantiatedArrows;
	PointInt[] _wordTrailFound;

	float _startTime;

	Job _waitForShuffleEndJob;
	SecuredInt _level = 1;
	SecuredBool _isHint = false;
	#endregion
}
