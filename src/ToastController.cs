/*
 * Shows one reusable toast sprite at a time for round messages and word ratings. Awake
 * instantiates the prefab once, caches a sprite ID for every ToastType by naming convention and
 * hides the instance. Each CreateToast call finishes the previous toast's tween, swaps the sprite,
 * then fades, scales and hides the instance over the given duration. Three rating types also play
 * a sound.
 */
using System;
using UnityEngine;

public class ToastController : SolvaraMonoSingleton<ToastController>
{
	protected override void Awake()
	{
		base.Awake();
		this._toastInstance = UnityEngine.Object.Instantiate<GameObject>(this.ToastPrefab);
		this._toastInstanceSprite = this._toastInstance.GetComponent<tk2dBaseSprite>();
		this._toastInstanceTransform = this._toastInstance.transform;
		// Sprites must be named "toast" plus the type name.
		for (int i = 0; i < (int)ToastController.ToastType.Total; i++)
		{
			// ToastType values index _toastSpriteIds, and Total must stay last because it sizes
			// the array and bounds this loop.
			this._toastSpriteIds[i] = this._toastInstanceSprite.GetSpriteIdByName("toast" + ((ToastController.ToastType)i).ToString());
		}
		this._toastInstance.SetActive(false);
	}

	public void CreateToast(ToastController.ToastType toastType, float duration = 1f)
	{
		// Default world position used by the round messages from TimeController.
		Vector3 worldPosition = new Vector3(0f, 560f, -20f);
		this.CreateToast(toastType, worldPosition, duration);
	}

	public void CreateToast(ToastController.ToastType toastType, Vector3 worldPosition, float duration = 1f)
	{
		// Finishing the old tween first keeps it from fading the reused instance while the new
		// toast is showing.
		if (this._tween != null && this._tween.state != TweenState.Complete)
		{
			this._tween.complete();
		}
		this._toastInstance.SetActive(true);
		this._toastInstanceSprite.spriteId = this._toastSpriteIds[(int)toastType];
		this._toastInstance.transform.position = worldPosition;
		this._toastInstanceTransform.localScale = new Vector3(0.3f, 0.3f, 1f);
		TweenFlow tweenFlow = new TweenFlow();
		// Alpha rises over the first 15% of the duration, while a second alpha tween, delayed by
		// that 15%, fades the toast over the remaining 85% and deactivates it; with 1.5 s that is
		// 0.225 s and 1.275 s.
		tweenFlow.insert(0f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(this._toastInstance, duration * 0.15f, 0f, 1f, null, 0f, true));
		tweenFlow.insert(0f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(this._toastInstance, duration * 0.85f, 0f, delegate(AbstractTween obj)
		{
			this._toastInstance.SetActive(false);
		}, duration * 0.15f, true));
		// Scale grows from 0.3 to 1.3 over the full duration, easing out.
		tweenFlow.insert(0f, Go.to(this._toastInstanceTransform, duration, new TweenConfig().scale(new Vector3(1.3f, 1.3f, 1f), false).setEaseType(EaseType.QuadOut)));
		tweenFlow.play();
		this._tween = tweenFlow;
		if (toastType == ToastController.ToastType.Spelltastic)
		{
			tk2dUIAudioManager.Instance.Play(this.SpelltasticAudio, 1f);
			return;
		}
		if (toastType == ToastController.ToastType.Spellicious)
		{
			tk2dUIAudioManager.Instance.Play(this.SpelliciousAudio, 1f);
			return;
		}
		if (toastType == ToastController.ToastType.Spellerific)
		{
			tk2dUIAudioManager.Instance.Play(this.SpellerificAudio, 1f);
		}
	}

	public GameObject ToastPrefab;
	public AudioClip SpelltasticAudio;
	public AudioClip SpelliciousAudio;
	public AudioClip SpellerificAudio;
	private GameObject _toastInstance;
	private tk2dBaseSprite _toastInstanceSprite;
	private Transform _toastInstanceTransform;
	private AbstractTween _tween;
	private int[] _toastSpriteIds = new int[(int)ToastController.ToastType.Total];

	public enum ToastType
	{
		Ready,
		Go,
		TimesUp,
		WordBlast,
		WordFormed,
		Spellicious,
		Spelltastic,
		Spellerific,
		Total
	}
}
