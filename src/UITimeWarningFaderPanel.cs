/*
 * Pulses a warning sprite while the clock is low. Start creates the fade job paused; TurnOnWarning
 * and TurnOffWarning unpause and pause it, and IsWarningOn reports an unpaused job. The pulse loop
 * ends for good once time reaches zero or the TimeController is gone.
 */
using System.Collections;
using UnityEngine;

public class UITimeWarningFaderPanel : MonoBehaviour
{
	public bool IsWarningOn
	{
		get
		{
			return this._warningJob != null && !this._warningJob.Paused;
		}
	}

	private void Start()
	{
		this._warningJob = Job.Make(this.WarningFadeCoroutine());
		this._warningJob.Pause();
	}

	public void TurnOnWarning()
	{
		if (this.WarningSprite != null)
		{
			this.WarningSprite.gameObject.SetActive(true);
		}
		this._warningJob.Unpause();
	}

	public void TurnOffWarning()
	{
		this._warningJob.Pause();
		this.WarningSprite.gameObject.SetActive(false);
	}

	private IEnumerator WarningFadeCoroutine()
	{
		while (TimeController.Reference && TimeController.Instance.GameTimeLeftUnChecked > 0f)
		{
			// The interval is 0.17 s plus an eased term of the time left measured against 15 s, so
			// pulse speed follows the clock.
			float interval = 0.17f + Quadratic.EaseIn(TimeController.Instance.GameTimeLeftUnChecked, 0f, 0.75f, TimeController.WARNING_INDICATOR_TRIGGER_TIME);
			SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(this.WarningSprite.gameObject, interval, 0f, 0.25f, null, 0f, true).play();
			yield return new WaitForSeconds(interval);
			SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(this.WarningSprite.gameObject, interval, 0f, null, 0f, true).play();
			yield return new WaitForSeconds(interval);
		}
		yield break;
	}

	public tk2dBaseSprite WarningSprite;

	private Job _warningJob;
}
