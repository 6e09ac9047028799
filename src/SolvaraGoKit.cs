using System;
using UnityEngine;

/// <summary>
/// Alpha tweens over every tk2d sprite and text mesh under a GameObject, gathered in one TweenFlow
/// that callers play or insert into their own flows.
/// </summary>
public static class SolvaraGoKit
{
	#region Methods

	/// <summary>
	/// Fades everything under go from its alpha at the start to toAlpha over time seconds.
	/// </summary>
	public static TweenFlow TweenTk2dInstancesAlphaRecursively(this GameObject go, float time, float toAlpha)
	{
		return TweenTk2dInstancesAlphaRecursively(go, time, toAlpha, null, 0f, true);
	}

	/// <summary>
	/// A fromAlpha of 0 or more is set at once, at the call; the fade toward toAlpha then reads each
	/// part's alpha when it starts. A toAlpha below 0 fades out before its end (alpha stops at 0).
	/// </summary>
	public static TweenFlow TweenTk2dInstancesAlphaRecursively(this GameObject go, float time, float fromAlpha, float toAlpha, Action<AbstractTween> onComplete = null, float delay = 0f, bool startImmediately = true)
	{
		if (fromAlpha >= 0f)
		{
			tk2dBaseSprite[] sprites = go.GetComponentsInChildren<tk2dBaseSprite>();
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].color = WithAlpha(sprites[i].color, fromAlpha);
			}
			tk2dTextMesh[] textMeshes = go.GetComponentsInChildren<tk2dTextMesh>();
			for (int i = 0; i < textMeshes.Length; i++)
			{
				textMeshes[i].color = WithAlpha(textMeshes[i].color, fromAlpha);
				textMeshes[i].color2 = WithAlpha(textMeshes[i].color2, fromAlpha);
			}
		}
		return TweenTk2dInstancesAlphaRecursively(go, time, toAlpha, onComplete, delay, startImmediately);
	}

	/// <summary>
	/// The fades start after delay; onComplete runs when all have ended. With startImmediately the
	/// flow plays at once (inserting it into another flow hands it over to that flow).
	/// </summary>
	public static TweenFlow TweenTk2dInstancesAlphaRecursively(this GameObject go, float time, float toAlpha, Action<AbstractTween> onComplete, float delay = 0f, bool startImmediately = true)
	{
		TweenFlow flow = new TweenFlow();
		tk2dBaseSprite[] sprites = go.GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			flow.insert(delay, new Tween(sprites[i], time, new TweenConfig().addTweenProperty(new Tk2dAlphaTweenProperty(toAlpha))));
		}
		tk2dTextMesh[] textMeshes = go.GetComponentsInChildren<tk2dTextMesh>();
		for (int i = 0; i < textMeshes.Length; i++)
		{
			flow.insert(delay, new Tween(textMeshes[i], time, new TweenConfig().addTweenProperty(new Tk2dAlphaTweenProperty(toAlpha))));
		}
		flow.setOnCompleteHandler(onComplete);
		if (startImmediately)
		{
			flow.play();
		}
		return flow;
	}

	private static Color WithAlpha(Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, Mathf.Clamp01(alpha));
	}

	#endregion

	#region Nested classes

	/// <summary>
	/// Tweens the alpha of a tk2dBaseSprite, or of both colours of a tk2dTextMesh, leaving the rest
	/// of the colour as it is on each tick.
	/// </summary>
	private class Tk2dAlphaTweenProperty : AbstractTweenProperty
	{
		private readonly float _endAlpha;
		private tk2dBaseSprite _sprite;
		private tk2dTextMesh _textMesh;
		private float _startAlpha;
		private float _startAlpha2;

		public Tk2dAlphaTweenProperty(float endAlpha)
		{
			_endAlpha = endAlpha;
		}

		public override bool validateTarget(object target)
		{
			return target is tk2dBaseSprite || target is tk2dTextMesh;
		}

		public override void prepareForUse()
		{
			_sprite = _ownerTween.target as tk2dBaseSprite;
			_textMesh = _ownerTween.target as tk2dTextMesh;
			if (_sprite != null)
			{
				_startAlpha = _sprite.color.a;
			}
			else
			{
				_startAlpha = _textMesh.color.a;
				_startAlpha2 = _textMesh.color2.a;
			}
		}

		public override void tick(float totalElapsedTime)
		{
			float eased = _easeFunction(totalElapsedTime, 0f, 1f, _ownerTween.duration);
			if (_sprite != null)
			{
				_sprite.color = WithAlpha(_sprite.color, _startAlpha + (_endAlpha - _startAlpha) * eased);
			}
			else
			{
				_textMesh.color = WithAlpha(_textMesh.color, _startAlpha + (_endAlpha - _startAlpha) * eased);
				_textMesh.color2 = WithAlpha(_textMesh.color2, _startAlpha2 + (_endAlpha - _startAlpha2) * eased);
			}
		}
	}

	#endregion
}
