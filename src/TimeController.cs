/*
 * Runs the round clock: a ready/go intro, a per-frame countdown that updates the time readout, a
 * warning fader and a ticking sound that speeds up in the last seconds, an idle-hint timer, and a
 * closing tile blast once time is up. MyStart must be called after Awake to start the intro and
 * hook up the pause button and the board-modified event. The three Job fields are shared by
 * coroutines that start, kill and null one another, and a null hint job means its timer may be
 * restarted. Subscribers hear OnTimeOver when the clock reaches zero and OnTimeOverComplete after
 * the closing blast.
 */
using System.Collections;
using UnityEngine;

public class TimeController : SolvaraMonoSingleton<TimeController>
{
	/// <summary>
	/// Raised each time the countdown reaches zero; a handler may call AddTime to resume the round.
	/// </summary>
	public event TimeController.BasicEventHandler OnTimeOver;

	public event TimeController.BasicEventHandler OnTimeOverComplete;

	/// <summary>
	/// Raw remaining seconds, read every frame by the warning fader; the countdown clamps it to
	/// zero when it passes below.
	/// </summary>
	public float GameTimeLeftUnChecked
	{
		get
		{
			return this._internalClock;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// _potentialGameLength starts at the initial time and grows with every AddTime, giving the
		// longest round the clock allows for IsGameDurationCheat.
		this._potentialGameLength.Value = TimeController.INITIAL_STARTING_TIME;
		// Integer division and modulo split 90 seconds into 1 and 30, shown as 1:30.
		this.TimePanel.SetTimeDisplay((int) TimeController.INITIAL_STARTING_TIME / 60, (int) TimeController.INITIAL_STARTING_TIME % 60);
	}

	protected override void OnDestroy()
	{
		// Stops each job that is still running before the singleton base tears down.
		if (this._countDownJob != null && !this._countDownJob.Completed)
		{
			this._countDownJob.Kill();
		}
		if (this._giveHintToPlayerJob != null && !this._giveHintToPlayerJob.Completed)
		{
			this._giveHintToPlayerJob.Kill();
		}
		if (this._audioCountdownJob != null && !this._audioCountdownJob.Completed)
		{
			this._audioCountdownJob.Kill();
		}
		base.OnDestroy();
	}

	public void MyStart()
	{
		// The countdown field first holds the intro job, which replaces it with the real countdown
		// when it ends, so PauseCountDown during the intro pauses the intro.
		this._countDownJob = Job.Make(this.ReadyGoCoroutine());
		this._internalClock = TimeController.INITIAL_STARTING_TIME;
		this.PauseButton.OnClick += this.PauseGame;
		TileBoardController.Instance.OnTileBoardModified += this.HandleTileBoardManagerInstanceOnConnectedTilesTriggered;
	}

	private void OnApplicationFocus(bool focus)
	{
		// Losing focus pauses the game only outside the editor; focus changes in the editor are
		// ignored.
		if (!Application.isEditor && !focus)
		{
			this.PauseGame();
		}
	}

	private IEnumerator ReadyGoCoroutine()
	{
		// Ready plays after 0.3 s and Go 1 s later, and only then do the countdown and hint timers
		// start.
		yield return new WaitForSeconds(0.3f);
		tk2dUIAudioManager.Instance.Play(this.ReadyAudio, 1f);
		ToastController.Instance.CreateToast(ToastController.ToastType.Ready, 0.7f);
		yield return new WaitForSeconds(1f);
		ToastController.Instance.CreateToast(ToastController.ToastType.Go, 0.5f);
		tk2dUIAudioManager.Instance.Play(this.GoAudio, 1f);
		this._countDownJob = Job.Make(this.TimeCountdownCoroutine());
		this._giveHintToPlayerJob = Job.Make(this.HintCountDownCoroutine());
		yield break;
	}

	private IEnumerator TimeCountdownCoroutine()
	{
		while (this._internalClock > 0f)
		{
			// Time.deltaTime is scaled, so the zero timeScale set by PauseGame also freezes the
			// clock.
			this._internalClock -= Time.deltaTime;
			if (this._internalClock <= 0f)
			{
				this._internalClock = 0f;
				if (this.OnTimeOver != null)
				{
					this.OnTimeOver();
				}
				// Checked again because an OnTimeOver handler may have called AddTime; only if the
				// clock is still zero are the end time recorded and the times-up toast shown,
				// after which the loop ends.
				if (this._internalClock <= 0f)
				{
					this._gameLengthAtGameOver = Time.timeSinceLevelLoad;
					ToastController.Instance.CreateToast(ToastController.ToastType.TimesUp, 1.5f);
					yield return new WaitForSeconds(1.5f);
				}
			}
			// A finished hint timer leaves the field null; it is restarted with a fresh idle
			// count, but only while more than 12 seconds remain.
			if (this._giveHintToPlayerJob == null && this._internalClock > this._timePassedBeforeGivingHint)
			{
				this._timeSinceLastValidWord = 0f;
				this._giveHintToPlayerJob = Job.Make(this.HintCountDownCoroutine());
			}
			// Example: 75.4 seconds left shows as 1:15.
			this.TimePanel.SetTimeDisplay((int) (this._internalClock / 60f), (int) (this._internalClock % 60f));
			// The warning turns on once when the clock drops below 15 s and turns off again if
			// time runs out or AddTime lifts it above 15 s, killing the ticking sound with it.
			if (this._internalClock > 0f && this._internalClock < TimeController.WARNING_INDICATOR_TRIGGER_TIME && !this.TimeWarningFaderPanel.IsWarningOn)
			{
				this.TimeWarningFaderPanel.TurnOnWarning();
				this._audioCountdownJob = Job.Make(this.AudioCountdownCoroutine());
			}
			else if ((this._internalClock <= 0f || this._internalClock > TimeController.WARNING_INDICATOR_TRIGGER_TIME) && this.TimeWarningFaderPanel.IsWarningOn)
			{
				this.TimeWarningFaderPanel.TurnOffWarning();
				if (this._audioCountdownJob != null)
				{
					this._audioCountdownJob.Kill();
					this._audioCountdownJob = null;
				}
			}
			yield return null;
		}
		// Once time is over, no further hints are given.
		if (this._giveHintToPlayerJob != null)
		{
			this._giveHintToPlayerJob.Kill();
			this._giveHintToPlayerJob = null;
		}
		// OnTimeOverComplete fires only after the closing blast and its final 1 s wait are done.
		yield return base.StartCoroutine(this.LastBlastCoroutine());
		if (this.OnTimeOverComplete != null)
		{
			this.OnTimeOverComplete();
		}
		this._countDownJob = null;
		yield break;
	}

	private IEnumerator AudioCountdownCoroutine()
	{
		while (this._internalClock > 0f)
		{
			// Pitch rises one step for every 2 s spent in the warning period, capped at 8 steps:
			// with 7 s left, (15 - 7) / 2 = 4, so the pitch is 1.05946 to the 4th power.
			float pitch = Mathf.Pow(1.05946f, Mathf.Min(Mathf.RoundToInt((TimeController.WARNING_INDICATOR_TRIGGER_TIME - this._internalClock) / 2f), 8));
			tk2dUIAudioManager.Instance.Play(this.TimerCountdownAudio, pitch);
			// The gap between ticks shrinks linearly from 1 s at 15 s left to 0.5 s near zero; at
			// 7.5 s left it is 0.75 s.
			yield return new WaitForSeconds(Mathf.Lerp(0.5f, 1f, this._internalClock / TimeController.WARNING_INDICATOR_TRIGGER_TIME));
		}
		yield break;
	}

	/// <summary>
	/// Kills the countdown, ticking and hint jobs, so the clock freezes at its current value and
	/// neither time-over event fires unless MyStart runs again.
	/// </summary>
	public void StopAudioCountdown()
	{
		if (this._countDownJob != null)
		{
			this._countDownJob.Kill();
			this._countDownJob = null;
		}
		if (this._audioCountdownJob != null)
		{
			this._audioCountdownJob.Kill();
			this._audioCountdownJob = null;
		}
		if (this._giveHintToPlayerJob != null)
		{
			this._giveHintToPlayerJob.Kill();
			this._giveHintToPlayerJob = null;
		}
	}

	private IEnumerator LastBlastCoroutine()
	{
		ToastController.Instance.CreateToast(ToastController.ToastType.WordBlast, 1.5f);
		int randomTileBlastCount = UnityRandom.Instance.Range(10, 16);
		int blastSoFar = 0;
		TileBoard boardInstance = TileBoardController.Instance.TileBoardInstance;
		// The first pass blasts every settled tile with a multiplier, 0.3 s apart, and each one
		// counts toward the target; if they already meet the target, no random blasts follow.
		for (int i = 0; i < TileBoard.BOARD_NUM_TILE_WIDTH; i++)
		{
			for (int j = 0; j < TileBoard.BOARD_NUM_TILE_HEIGHT; j++)
			{
				WordTileObject tile = boardInstance.GetTile(i, j);
				if (tile != null && tile.IsSettled)
				{
					if (tile.Multiplier > 1)
					{
						TileBoardController.Instance.ProcessUserConnectTiles(new WordTileObject[]
						{
							tile
						});
						blastSoFar++;
						yield return new WaitForSeconds(0.3f);
					}
				}
			}
		}
		// A random pick that lands on an empty or unsettled cell still counts, so the target
		// limits attempts, not hits; a target of 12 after 4 multiplier tiles makes 8 random
		// attempts.
		while (blastSoFar < randomTileBlastCount)
		{
			int randTileX = UnityRandom.Instance.Range(0, TileBoard.BOARD_NUM_TILE_WIDTH);
			int randTileY = UnityRandom.Instance.Range(0, TileBoard.BOARD_NUM_TILE_HEIGHT);
			WordTileObject randomTile = boardInstance.GetTile(randTileX, randTileY);
			if (randomTile != null && randomTile.IsSettled)
			{
				TileBoardController.Instance.ProcessUserConnectTiles(new WordTileObject[]
				{
					randomTile
				});
				yield return new WaitForSeconds(0.1f);
			}
			blastSoFar++;
		}
		yield return new WaitForSeconds(1f);
		yield break;
	}

	public void PauseCountDown(bool isPause)
	{
		if (isPause)
		{
			// Requires _countDownJob to be set; it is null before MyStart, after
			// StopAudioCountdown and once the round has ended.
			this._countDownJob.Pause();
		}
		else
		{
			this._countDownJob.Unpause();
		}
	}

	public void AddTime(float seconds)
	{
		this._internalClock += seconds;
		// The cast applies before the division, so 61.7 s shows as 1:01.
		this.TimePanel.SetTimeDisplay((int) this._internalClock / 60, (int) this._internalClock % 60);
		this._potentialGameLength.Value += seconds;
	}

	public bool IsGameDurationCheat()
	{
		// True when scaled time from level load to time over exceeds the allowed length by more
		// than 10 s; with 90 s plus 20 s added, time over at 125 s gives 15 > 10.
		return this._gameLengthAtGameOver - this._potentialGameLength.Value > 10f;
	}

	private void PauseGame()
	{
		// Stops all UI audio and sets timeScale to 0, which halts the countdown and every
		// WaitForSeconds in these coroutines.
		tk2dUIAudioManager.Instance.Stop();
		PausePanel.Instance.AnimateIn();
		Time.timeScale = 0f;
	}

	private IEnumerator HintCountDownCoroutine()
	{
		// Counts idle time in 0.5 s steps up to 12 s; each board modification resets
		// _timeSinceLastValidWord to 0 through the handler below, so a hint comes only after 12 s
		// without one.
		while (this._timeSinceLastValidWord < this._timePassedBeforeGivingHint)
		{
			this._timeSinceLastValidWord += 0.5f;
			yield return new WaitForSeconds(0.5f);
		}
		// While the flag is set, a running Inspiration or Vision power-up cancels the hint and one
		// with charges left gets only a reminder; the flag clears only when neither applies, and
		// from then on hints are given directly. Power-ups are matched by their ToString text.
		if (this._checkIfPlayerHasInspirationOrVisionCharges)
		{
			PowerUpBase[] powerUps = PowerUpsController.Instance.PowerUps;
			for (int i = 0; i < powerUps.Length; i++)
			{
				if (powerUps[i].ToString().Equals("PowerUpInspiration") || powerUps[i].ToString().Equals("PowerUpVision"))
				{
					if (powerUps[i].IsRunning())
					{
						this._giveHintToPlayerJob = null;
						yield break;
					}
					if (powerUps[i].NumChargesLeft > 0)
					{
						PowerUpsController.Instance.RemindUserActivateWordHint();
						this._giveHintToPlayerJob = null;
						yield break;
					}
				}
			}
			this._checkIfPlayerHasInspirationOrVisionCharges = false;
		}
		base.StartCoroutine(this.GivePlayerHintCoroutine());
		// Clearing the field lets the countdown restart this timer.
		this._giveHintToPlayerJob = null;
		yield break;
	}

	private void HandleTileBoardManagerInstanceOnConnectedTilesTriggered(WordTileObject[] connectedTiles, WordTileObject[] additionalTriggeredTiles)
	{
		this._timeSinceLastValidWord = 0f;
	}

	private IEnumerator GivePlayerHintCoroutine()
	{
		PowerUpBase wordHint = new PowerUpVision(true);
		// Waits for the hint power-up's resources to load; Reference turning false, as when the
		// controller is destroyed, also ends the wait.
		while (!wordHint.IsResourcesLoaded() && TimeController.Reference)
		{
			yield return null;
		}
		wordHint.Trigger();
		yield break;
	}

	public static float INITIAL_STARTING_TIME = 90f;
	/// <summary>
	/// Seconds; the warning fader, ticking pitch and tick interval are all measured against this
	/// value.
	/// </summary>
	public static float WARNING_INDICATOR_TRIGGER_TIME = 15f;
	public AudioClip ReadyAudio;
	public AudioClip GoAudio;
	public AudioClip TimerCountdownAudio;
	public UITimeMeterPanel TimePanel;
	public UITimeWarningFaderPanel TimeWarningFaderPanel;
	public tk2dUIItem PauseButton;
	private Job _countDownJob;
	private Job _giveHintToPlayerJob;
	private Job _audioCountdownJob;
	/// <summary>
	/// SecuredFloat and SecuredBool hold the timing state and are assigned and compared here as
	/// plain float and bool values.
	/// </summary>
	private SecuredFloat _internalClock = default(SecuredFloat);
	private SecuredFloat _gameLengthAtGameOver = default(SecuredFloat);
	private SecuredFloat _potentialGameLength = default(SecuredFloat);
	private SecuredFloat _timeSinceLastValidWord = 0f;
	/// <summary>
	/// Idle seconds before a hint, and also the least time left at which a hint timer restarts.
	/// </summary>
	private SecuredFloat _timePassedBeforeGivingHint = 12f;
	private SecuredBool _checkIfPlayerHasInspirationOrVisionCharges = true;

	public delegate void BasicEventHandler();
}
