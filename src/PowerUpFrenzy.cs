/*
 * Runs a timed score multiplier. While active it scales each score passed through two
 * ScoreController events and shows a flickering full-screen overlay. From level 2 it also adds
 * time for every cleared tile that carried a multiplier. The constructor reads the upgrade level
 * once to fix the multiplier, duration and per-tile bonus, and prepares the overlay and a pool of
 * time popups. Trigger starts one coroutine that subscribes the handlers, fades in, counts
 * _timeLeft down, fades out and unsubscribes. While it counts, tile-board events can raise
 * _timeLeft.
 */
using UnityEngine;
using System.Collections;

public class PowerUpFrenzy : PowerUpBase
{
	/// <summary>
	/// Popups spawn at this fixed position and rise 100 units from it over
	/// timeExtensionTweenDuration seconds.
	/// </summary>
	private static Vector3 timeExtensionPosition = new Vector3(540f, 150f, -20f);
	private static float timeExtensionTweenDuration = 2f;

    private SecuredInt _level = 1;
    private GameObject _screenOverlayPrefab;
	private GameObject _timeExtensionPrefab;

    private GameObject _screenOverlayObject;
	private Job _job;
    private SecuredFloat _multiplier;
    private SecuredFloat _timeLeft;
    private SecuredFloat _timeBonusAmt = 0;
	private Color _overlayColor;
	private AbstractTween _flickerTween;

    public PowerUpFrenzy()
    {
        UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue(LabUpgradesEnum.FrenzyLvlUpgrade, out _level);
        // Multiplier by level: below 3 gives 2x, 3–5 gives 2.5x, 6–8 gives 3x, 9 gives 3.5x, and
        // 10 and above gives 4x.
        if (_level >= 10)
        {
            _multiplier = 4.0f;
        }
        else if (_level >= 9)
        {
            _multiplier = 3.5f;
        }
        else if (_level >= 6)
        {
            _multiplier = 3.0f;
        }
        else if (_level >= 3)
        {
            _multiplier = 2.5f;
        }
        else
        {
            _multiplier = 2.0f;
        }

        // Starting duration: 10s below level 4, 15s at 4–6, and 20s from 7.
        if (_level >= 7)
        {
            _timeLeft = 20.0f;
        }
        else if (_level >= 4)
        {
            _timeLeft = 15.0f;
        }
        else
        {
            _timeLeft = 10.0f;
        }

        // Seconds added per bonus tile: 1s at levels 2–4, 1.5s at 5–7 and 2s from 8. Below level 2
        // it stays 0, which also skips loading the popup prefab further down.
        if (_level >= 8)
        {
            _timeBonusAmt = 2.0f;
        }
        else if (_level >= 5)
        {
            _timeBonusAmt = 1.5f;
        }
        else if (_level >= 2)
        {
            _timeBonusAmt = 1.0f;
        }

        _screenOverlayPrefab = Resources.Load("PowerUps/Frenzy/ScreenOverlay") as GameObject;
        // The overlay is instantiated once and then switched on and off for each charge instead of
        // being created on every Trigger.
        Job.Make(CreateScreenOverlayObjectWhenResourceLoadedCoroutine());

		if (_timeBonusAmt > 0.0f)
		{
			_timeExtensionPrefab = Resources.Load("PowerUps/Frenzy/FrenzyExtension") as GameObject;
			Job.Make(CreateTimeExtensionObjectsWhenResourceLoadedCoroutine());
		}
    }

    private IEnumerator CreateScreenOverlayObjectWhenResourceLoadedCoroutine()
    {
        while (_screenOverlayPrefab == null)
        {
            yield return null;
        }

        _screenOverlayObject = Object.Instantiate(_screenOverlayPrefab, Vector3.zero, Quaternion.identity);
        _screenOverlayObject.SetActive(false);
    }

	private IEnumerator CreateTimeExtensionObjectsWhenResourceLoadedCoroutine()
	{
		while (_timeExtensionPrefab == null)
		{
			yield return null;
		}

		// Pools five popups so the tile-board handler takes them from ObjectPoolManager rather
		// than instantiating each one.
		ObjectPoolManager.CreatePool(_timeExtensionPrefab, 5);
	}

    public override bool IsResourcesLoaded()
    {
        // Also requires the extension prefab, which is only loaded when _timeBonusAmt is above
        // zero; below level 2 there is none to wait for.
        return _screenOverlayPrefab != null && (_timeExtensionPrefab != null || _timeBonusAmt <= 0f);
    }

	public override void Trigger()
	{
        base.Trigger();
		// The whole starting duration is handed in as an argument, but the loop below counts down
		// the _timeLeft field, so extensions added mid-run still take effect; the field gets the
		// duration back at the end for the next charge.
		_job = Job.Make(FrenzyForDurationJobCoroutine(_timeLeft));
	}

	/// <summary>
	/// True from Trigger until the coroutine finishes its fade-out and sets _job back to null.
	/// </summary>
	public override bool IsRunning()
	{
		return _job != null;
	}

	/// <summary>
	/// Rewrites the score in place for both events. The cast truncates, so 5 points at 2.5x become
	/// 12.
	/// </summary>
	private void HandleScoreControllerInstanceOnAddScore(ref int score)
	{
		score = (int)(score * _multiplier);
	}

	private IEnumerator FrenzyForDurationJobCoroutine(float duration)
	{
		AudioController.Instance.PlayAudioClip(PowerUpsEnum.Frenzy);
		ScoreController.Instance.OnAddScore += HandleScoreControllerInstanceOnAddScore;
		ScoreController.Instance.OnUpdateWordStringScore += HandleScoreControllerInstanceOnAddScore;
        if (_level >= 2)
        {
            TileBoardController.Instance.OnTileBoardModified += HandleTileBoardControllerInstanceOnTileBoardModified;
        }

        _screenOverlayObject.SetActive(true);
        tk2dBaseSprite overlay = _screenOverlayObject.GetComponentInChildren<tk2dBaseSprite>();
		ParticleSystem particle = _screenOverlayObject.GetComponentInChildren<ParticleSystem>();
		// The prefab's colour is kept so every later tween changes only alpha. The overlay starts
		// at alpha 0 and rises to 1 over 0.5s.
		_overlayColor = overlay.color;
		overlay.color = new Color(_overlayColor.r, _overlayColor.g, _overlayColor.b, 0f);
		Go.to(overlay, 0.5f, new TweenConfig().addTweenProperty(new SolvaraGoKitTk2dBaseSpriteColorTweenProperty(new Color(_overlayColor.r, _overlayColor.g, _overlayColor.b, 1f))));
        yield return new WaitForSeconds(0.5f);

        // Subtracts the fade-in time here, and the loop stops at 1s left to leave room for the 1s
        // fade-out. The overlay therefore lasts the whole duration: at 10s that is 0.5 + 8.5 + 1.
        _timeLeft -= 0.5f;
        Job flickerJob = Job.Make(FlickerFire(overlay));
		while (_timeLeft > 1f)
		{
			if (Time.timeScale > 0f)
			{
                _timeLeft -= Time.deltaTime;
			}
			yield return null;
		}

        particle.Stop();
		tk2dUIAudioManager.Instance.Stop();

		// The flicker job and its last tween are stopped first so they stop setting alpha on the
		// same sprite while it fades to 0.
		flickerJob.Kill();
		_flickerTween.destroy();
		_flickerTween = null;

		Go.to(overlay, 1f, new TweenConfig().addTweenProperty(new SolvaraGoKitTk2dBaseSpriteColorTweenProperty(new Color(_overlayColor.r, _overlayColor.g, _overlayColor.b, 0f))));
        yield return new WaitForSeconds(1f);

		_screenOverlayObject.SetActive(false);
        TileBoardController.Instance.OnTileBoardModified -= HandleTileBoardControllerInstanceOnTileBoardModified;
		ScoreController.Instance.OnAddScore -= HandleScoreControllerInstanceOnAddScore;
		ScoreController.Instance.OnUpdateWordStringScore -= HandleScoreControllerInstanceOnAddScore;
		// Restores the starting duration, so bonus seconds earned in this run do not carry into
		// the next charge.
		_timeLeft = duration;
		_job = null;
	}

	/// <summary>
	/// Alternates dim steps (alpha 0.2–0.5, lasting rand) with bright steps (alpha 0.7–1, lasting
	/// 0.15–0.3s) until the job is killed. Each step waits only rand (0.05–0.15s), so a bright
	/// tween can still be running when the next dim one starts. The current tween is held in
	/// _flickerTween so the frenzy coroutine can destroy it.
	/// </summary>
	private IEnumerator FlickerFire(tk2dBaseSprite fireSprite)
	{
		bool isOnHighState = true;
		while (true)
		{
            float rand = UnityRandom.Instance.Range(0.05f, 0.15f);
            if (isOnHighState)
			{
				_flickerTween = Go.to(fireSprite, rand, new TweenConfig().addTweenProperty(new SolvaraGoKitTk2dBaseSpriteColorTweenProperty(new Color(_overlayColor.r, _overlayColor.g, _overlayColor.b, UnityRandom.Instance.Range(0.2f, 0.5f)))));
				isOnHighState = false;
			}
			else
			{
                _flickerTween = Go.to(fireSprite, UnityRandom.Instance.Range(0.15f, 0.3f), new TweenConfig().addTweenProperty(new SolvaraGoKitTk2dBaseSpriteColorTweenProperty(new Color(_overlayColor.r, _overlayColor.g, _overlayColor.b, UnityRandom.Instance.Range(0.7f, 1f)))));
				isOnHighState = true;
			}

			yield return new WaitForSeconds(rand);
		}
	}

	/// <summary>
	/// Each connected or additionally triggered tile with Multiplier above 1 adds _timeBonusAmt to
	/// the live countdown; at level 5, two such tiles add 3s. One popup is shown per bonus tile,
	/// with starts spaced 0.3s apart (0, 0.3, 0.6s and so on).
	/// </summary>
	private void HandleTileBoardControllerInstanceOnTileBoardModified(WordTileObject[] connectedTiles, WordTileObject[] additionalTilesTriggered)
	{
		int count = 0;
        for (int i = 0; i < connectedTiles.Length; i++)
		{
            if (connectedTiles[i].Multiplier <= 1)
            {
                continue;
            }

            _timeLeft += _timeBonusAmt;
            count++;
		}

		for (int i = 0; i < additionalTilesTriggered.Length; i++)
		{
			if (additionalTilesTriggered[i].Multiplier <= 1)
			{
				continue;
			}

			_timeLeft += _timeBonusAmt;
			count++;
		}

		for (int i = 0; i < count; i++)
		{
			Job.Make(Utility.WaitForSecondsCallBackCoroutine(i * 0.3f, () =>
			{
				GameObject go = ObjectPoolManager.InstantiateGO(_timeExtensionPrefab, timeExtensionPosition, Quaternion.identity);
                tk2dTextMesh textMesh = go.GetComponentInChildren<tk2dTextMesh>();
                // The "0.#" format drops a zero tenths digit, so 2.0 shows as "+2s" and 1.5 as
                // "+1.5s".
                textMesh.text = "+" + _timeBonusAmt.ToString("0.#") + "s";
                textMesh.Commit();
				TweenFlow tweenFlow = new TweenFlow();
				// The three tweens run in one flow. The move lasts 2s, one alpha tween covers the
				// first 0.6s, and another starts at 0.6s and runs the remaining 1.4s. The popup
				// goes back to the pool when the flow completes.
				tweenFlow.insert(0f, Go.to(go.transform, timeExtensionTweenDuration, new TweenConfig().localPosition(new Vector3(0f, 100f, 0f), true).setEaseType(EaseType.QuadOut)));
				tweenFlow.insert(0f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(go, timeExtensionTweenDuration * 0.3f, 0f, 1f));
				tweenFlow.insert(timeExtensionTweenDuration * 0.3f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(go, timeExtensionTweenDuration * 0.7f, 0f, -1f));
				tweenFlow.setOnCompleteHandler(delegate(AbstractTween obj)
				{
					ObjectPoolManager.RecycleToPool(go);
				});
				tweenFlow.play();
			}));
		}
	}
}
