/*
 * Scores words as the player builds and connects tile chains, keeps the round's total, coins and
 * orbs in SecuredInt counters, and lists the words formed. MyStart must run first: it creates the
 * counters, subscribes to board and input events, and resets the panels and lists. While a chain
 * is drawn or backtracked, UpdateWordStringUI shows a preview score. When the board reports
 * connected tiles, the final score is computed, passed through OnAddScore, added to the total and
 * animated, and words of three or more tiles are filed as new or old. EndGame commits the user's
 * word library.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScoreController : SolvaraMonoSingleton<ScoreController>
{
	#region events
    /// <summary>
    /// Handlers get the score by ref and may change it before it is shown or added.
    /// </summary>
    public delegate void ScoreRefHandler (ref int score);
    public event ScoreRefHandler OnAddScore;
    public event ScoreRefHandler OnUpdateWordStringScore;
	#endregion
	
	#region variables
	public UIScorePanel ScorePanel;
	public UIWordChainPanel WordChainPanel;
	public GameObject ScoreAdditionTextMeshPrefab;
	public AudioClip ScorePointAudio;

	UserWordsLibrary _userWordsLibrary;
	TileboardInputController _userInputController;
    SecuredInt _curWordChainScore;

	#region score handling
	/// <summary>
	/// Static, so TotalScore can be read without an instance; MyStart replaces these with new
	/// counters.
	/// </summary>
	static SecuredInt _totalScore;
    static SecuredInt _coinsCollected;
    static SecuredInt _expOrbsCollected;
	#endregion

	#region accounting
	/// <summary>
	/// Shared across instances; Reset clears them, and the properties below hand out copies as new
	/// arrays.
	/// </summary>
	static List<string> _oldWordsFormedThisGame = new List<string>(50);
	static List<string> _newWordsFormedThisGame = new List<string>(50);
    #endregion

    #region vfx
    /// <summary>
    /// Zero means not yet computed; LaunchScoreIndicator fills it once from the score label's
    /// position.
    /// </summary>
    Vector3 spawnPos;
    /// <summary>
    /// Shared by every score indicator; it moves the indicator 100 units up from where it starts.
    /// </summary>
    TweenConfig scoreIndicatorMvtTweenConfigUp = new TweenConfig().position(new Vector3(0, 100, 0), true).setEaseType(EaseType.QuadOut);
    #endregion
    #endregion

    #region properties
	public static int TotalScore { get { return _totalScore.Value; } }
	public static string[] OldWordsFormed { get { return _oldWordsFormedThisGame.ToArray(); } }
	public static string[] NewWordsFormed { get { return _newWordsFormedThisGame.ToArray(); } }
	#endregion

	#region Main Methods
    public void MyStart()
    {
        _totalScore = new SecuredInt();
        _coinsCollected = new SecuredInt();
        _expOrbsCollected = new SecuredInt();


        TileBoardController.Instance.OnTileBoardModified += HandleTileBoardManagerInstanceOnConnectedTilesTriggered;

        _userInputController = TileboardInputController.Instance;
        _userInputController.OnUserBacktrackTile += HandleUserInputControllerInstanceOnUserBacktrackTile;
        _userInputController.OnUserDrawOnTile += HandleUserInputControllerInstanceOnUserDrawOnTile;


		_userWordsLibrary = UserWordsLibrary.Instance;

		Reset();
	}

	void Reset() {
		WordChainPanel.SetWordChainToDisplay(string.Empty);
		WordChainPanel.SetPointsForChain(0);
		
		// maintainence
		_oldWordsFormedThisGame.Clear();
		_newWordsFormedThisGame.Clear();
        
        // scores and coin collection
		_totalScore.Value = 0;
        _coinsCollected.Value = 0;
        _expOrbsCollected.Value = 0;
	}

    void HandleUserInputControllerInstanceOnUserDrawOnTile(PointInt tileCoord)
    {
        UpdateWordStringUI();
    }
    void HandleUserInputControllerInstanceOnUserBacktrackTile(int numBacktrackIterations)
    {
        UpdateWordStringUI();
    }
    /// <summary>
    /// Preview score is the sum of letter scores times 1 plus each tile's multiplier minus 1.
    /// Letters worth 1, 2 and 3 on tiles with multipliers 1, 2 and 3 give 6 times 4, which is 24.
    /// An invalid chain shows 0, which hides the points board.
    /// </summary>
    void UpdateWordStringUI()
    {
        WordChainPanel.SetWordChainToDisplay(_userInputController.AlphabetString);

        if (_userInputController.IsValidWord)
        {
            WordTileObject[] wordTileObjects = _userInputController.ChainedTiles;

            _curWordChainScore = 0;
            for (int i = 0; i < wordTileObjects.Length; ++i)
            {
                _curWordChainScore += AlphabetData.GetScoreForAlphabet(wordTileObjects[i].DisplayAlphabet);
            }

            // calculate end multiplier
            int endMulti = 1;
            for (int i = 0; i < wordTileObjects.Length; ++i)
            {
                endMulti += (wordTileObjects[i].Multiplier - 1);
            }

            _curWordChainScore *= endMulti;

            if (OnUpdateWordStringScore != null)
            {
				// Handlers take a ref int, so the value passes through a local and is written
				// back.
				int scoreValue = _curWordChainScore;
                OnUpdateWordStringScore(ref scoreValue);
				_curWordChainScore = scoreValue;
            }

            WordChainPanel.SetPointsForChain(_curWordChainScore);
        }
        else
        {
            WordChainPanel.SetPointsForChain(0);
        }
    }

    /// <summary>
    /// Connected letters' scores are multiplied by a multiplier summed over connected and extra
    /// triggered tiles, then the extra tiles' letter scores are added unmultiplied. Connected
    /// letters worth 2 and 3 with multipliers 1 and 2, plus one extra tile worth 4 with multiplier
    /// 3, give 5 times 4, which is 20, plus 4, which is 24.
    /// </summary>
    void HandleTileBoardManagerInstanceOnConnectedTilesTriggered(WordTileObject[] connectedTiles, WordTileObject[] additionalTriggeredTiles)
    {
        // An empty connection scores nothing and plays no sound.
        if (connectedTiles.Length <= 0)
            return;

        int score = 0;
        for (int i = 0; i < connectedTiles.Length; ++i)
        {
            score += AlphabetData.GetScoreForAlphabet(connectedTiles[i].DisplayAlphabet);
        }

        // calculate end multiplier
        int endMulti = 1;
        for (int i = 0; i < connectedTiles.Length; ++i)
        {
            endMulti += (connectedTiles[i].Multiplier - 1);
        }
        for (int i = 0; i < additionalTriggeredTiles.Length; ++i)
        {
            endMulti += (additionalTriggeredTiles[i].Multiplier - 1);
        }

        score *= endMulti;

        // incorporate additional score
        for (int fa = 0; fa < additionalTriggeredTiles.Length; ++fa)
        {
            score += AlphabetData.GetScoreForAlphabet(additionalTriggeredTiles[fa].DisplayAlphabet);
        }

        if (OnAddScore != null)
            OnAddScore(ref score);

        _totalScore.Value += score;

        // The panel gets this word's score, not the running total.
        ScorePanel.SetScore(score);

        // animate the score
        LaunchScoreIndicator(score);

        if (connectedTiles.Length > 3)
        {
            // Integer Range excludes 3, so 1 gives Spelltastic, 2 gives Spellerific and 0 gives
            // Spellicious; only chains of more than three tiles get a toast.
            int toastRoll = UnityEngine.Random.Range(0, 3);
            ToastController.ToastType toastType =
                toastRoll == 1?
                ToastController.ToastType.Spelltastic:
                (toastRoll == 2?ToastController.ToastType.Spellerific:ToastController.ToastType.Spellicious);

            ToastController.Instance.CreateToast(toastType, WordChainPanel.transform.position + Vector3.back * 10f, 1f);
        }

        // Only chains of at least three tiles count as words for the library and the lists.
        if (connectedTiles.Length >= 3)
        {
            System.Text.StringBuilder wordFormed = new System.Text.StringBuilder(connectedTiles.Length);
            for (int i = 0; i < connectedTiles.Length; ++i)
            {
                wordFormed.Append(connectedTiles[i].DisplayAlphabet);
            }
            ProcessUserWordLibrary(wordFormed.ToString());
        }

        tk2dUIAudioManager.Instance.Play(ScorePointAudio);
    }
    void ProcessUserWordLibrary(string wordFormed)
    {
        // True means the word was new to the user's library, so it goes to the new list; otherwise
        // to the old one.
        bool newWordAddedToUserDict = _userWordsLibrary.TryAddWord(wordFormed);

        if (newWordAddedToUserDict)
        {
            _newWordsFormedThisGame.Add(wordFormed);
        }
        else
        {
            _oldWordsFormedThisGame.Add(wordFormed);
        }
    }
    public void EndGame()
    {
        // save wordUserDict
        _userWordsLibrary.Commit();
    }

    #region Special effects
    void LaunchScoreIndicator(int score)
    {
        if (ScoreAdditionTextMeshPrefab == null)
            return;
		
		if(spawnPos == Vector3.zero) {
			spawnPos = ScorePanel.labelCurrent.transform.position + new Vector3(120, -50, -1);
		}

		GameObject scoreAdditionGO = ObjectPoolManager.InstantiateGO(ScoreAdditionTextMeshPrefab, 
		                                                             spawnPos, 
		                                                             Quaternion.identity);

		tk2dTextMesh textMesh = scoreAdditionGO.GetComponentInChildren<tk2dTextMesh>();
		// N0 adds group separators and no decimals, so 1234 shows as +1,234 in cultures using
		// commas.
		textMesh.text = "+" + score.ToString("N0");
		textMesh.Commit();
		
		scoreAdditionGO.TweenTk2dInstancesAlphaRecursively(0, 0, null).play();
		scoreAdditionGO.TweenTk2dInstancesAlphaRecursively(0.3f, 0.8f, null).play();
		scoreAdditionGO.TweenTk2dInstancesAlphaRecursively(0.3f, 0, null, 0.7f).play();

		Transform textMeshTransform = scoreAdditionGO.transform;
		// The rise lasts 1 s, matching the recycle delay below.
		Go.to(textMeshTransform, 1f, scoreIndicatorMvtTweenConfigUp);

		ObjectPoolManager.RecycleToPool(scoreAdditionGO, 1f);
	}
	#endregion

	#endregion
}
