/*
 * Runs one round in the game scene: Start yields each frame until user data exists, applies the
 * audio setting, starts the board, timer, score and power-up controllers, and listens for
 * time-over. Update ticks the board and pauses on Escape or Menu. At time-over the score ends,
 * bounties and analytics are told, and the main menu loads after a two-second fade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : SolvaraMonoSingleton<GameManager>
{
	public enum GameState
	{
		preparing,
		running,
		over
	}

	private int _randomSeed = -1;
	private IEnumerator Start()
	{
		while (UserDataManager.Instance.Data == null)
		{
			yield return null;
		}
		if (!UserDataManager.Instance.Data.IsAudioOn)
		{
			AudioListener.volume = 0f;
		}
		TileBoardController.Instance.MyStart(RandomSeed);
		TimeController.Instance.MyStart();
		ScoreController.Instance.MyStart();
		PowerUpsController.Instance.MyStart();
		TimeController.Instance.OnTimeOverComplete += OnGameOver;
		MainMenuSceneManager.DefaultScreen = MainMenuSceneManager.Screens.GameOver;
		if (UserDataManager.Instance.Data.TotalNumOfGamesPlayed == 2)
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GuidedTutorial"));
		}
	}

	private void Update()
	{
		TileBoardController.Instance.MyUpdate();
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			if (!PausePanel.Instance.IsShowing)
			{
				PausePanel.Instance.AnimateIn();
				Time.timeScale = 0f;
			}
		}
	}

	private void OnGameOver()
	{
		ScoreController.Instance.EndGame();
		BountyService.Instance.ReportGameEnd();
		FadeCamera.FadeOut(delegate
		{
			SceneManager.LoadScene("MainMenuScene");
		}, 2f);
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "BasicMode", ScoreController.TotalScore);
	}

	/// <summary>
	/// True only while time remains and timeScale is not zero, so the pause panel counts as not
	/// running.
	/// </summary>
	public bool IsGameRunning
	{
		get
		{
			return TimeController.Instance.GameTimeLeftUnChecked > 0f && Time.timeScale > 0f;
		}
	}

	/// <summary>
	/// Chosen once and cached, with -1 meaning unset: a pending replay's seed, else the current
	/// Unix time, so a replay hands the board its recorded seed.
	/// </summary>
	public int RandomSeed
	{
		get
		{
			if (_randomSeed < 0)
			{
				if (ReplayController.IsThereReplayToLoad)
				{
					_randomSeed = ReplayController.ReplayToLoad.seed;
				}
				else
				{
					_randomSeed = Utility.DateTimeToUnixTimestamp(DateTime.Now);
				}
			}
			return _randomSeed;
		}
	}
}
