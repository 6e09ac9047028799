using System.Collections;
using UnityEngine;

/// <summary>
/// A singleton panel that slides onto the screen with AnimateIn and off it with AnimateOut. It stays
/// active while hidden, parked below the screen, so Instance always finds it. The slide runs on
/// unscaled time, since the pause panel opens just before Time.timeScale is set to 0.
/// </summary>
public class SolvaraMonoSingletonFloatingPanel<T> : SolvaraMonoSingleton<T> where T : SolvaraMonoSingletonFloatingPanel<T>
{
	#region Variables

	private static readonly Vector3 HiddenOffset = new Vector3(0f, -2000f, 0f);

	/// <summary>
	/// Length of each slide in seconds.
	/// </summary>
	[SerializeField]
	protected float _animationDuration = 0.5f;

	private bool _isOpen;
	private bool _isShowing;
	private bool _isShownPositionSet;
	// Where the panel sits when shown: its position when it was first set up.
	private Vector3 _shownPosition;
	// Each slide gets a number; a slide stops as soon as a newer one starts.
	private int _slideNumber;

	#endregion

	#region Properties

	/// <summary>
	/// True from AnimateIn until the slide of AnimateOut has ended.
	/// </summary>
	public bool IsShowing
	{
		get
		{
			return _isShowing;
		}
	}

	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();
		SetUpShownPosition();
		if (!_isOpen)
		{
			transform.localPosition = _shownPosition + HiddenOffset;
		}
	}

	/// <summary>
	/// Also safe while already showing: the panel just stays (or slides back) in place.
	/// </summary>
	public virtual void AnimateIn()
	{
		SetUpShownPosition();
		_isShowing = true;
		if (!_isOpen)
		{
			_isOpen = true;
			SolvaraMonoSingleton<AudioController>.Instance.PlayPanelSlideIn();
		}
		Slide(_shownPosition, false);
	}

	public virtual void AnimateOut()
	{
		SetUpShownPosition();
		if (!_isOpen)
		{
			return;
		}
		_isOpen = false;
		SolvaraMonoSingleton<AudioController>.Instance.PlayPanelSlideOut();
		Slide(_shownPosition + HiddenOffset, true);
	}

	private void SetUpShownPosition()
	{
		if (!_isShownPositionSet)
		{
			_isShownPositionSet = true;
			_shownPosition = transform.localPosition;
		}
	}

	private void Slide(Vector3 to, bool hideAtEnd)
	{
		_slideNumber++;
		if (!gameObject.activeInHierarchy)
		{
			// No coroutine runs on an inactive panel, so it jumps.
			transform.localPosition = to;
			_isShowing = !hideAtEnd;
			return;
		}
		StartCoroutine(SlideCoroutine(to, hideAtEnd, _slideNumber));
	}

	private IEnumerator SlideCoroutine(Vector3 to, bool hideAtEnd, int slideNumber)
	{
		Vector3 from = transform.localPosition;
		float startTime = Time.realtimeSinceStartup;
		float t = 0f;
		while (t < 1f)
		{
			yield return null;
			if (slideNumber != _slideNumber)
			{
				yield break;
			}
			t = _animationDuration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / _animationDuration) : 1f;
			// Eases out: fast at first, slowing into place.
			float eased = 1f - (1f - t) * (1f - t);
			transform.localPosition = from + (to - from) * eased;
		}
		if (hideAtEnd)
		{
			_isShowing = false;
		}
	}

	#endregion
}
