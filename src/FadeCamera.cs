using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen out over the given seconds, then calls back (mostly to load a scene). Nothing
/// draws the fade here, so only its timing is kept. The fader lives in the current scene, so it
/// never carries over into the next one.
/// </summary>
public class FadeCamera : MonoBehaviour
{
	#region Methods

	public static void FadeOut(Action onComplete, float seconds)
	{
		FadeCamera fader = new GameObject("FadeCamera").AddComponent<FadeCamera>();
		fader.StartCoroutine(fader.FadeOutCoroutine(onComplete, seconds));
	}

	private IEnumerator FadeOutCoroutine(Action onComplete, float seconds)
	{
		// Scaled time: callers set Time.timeScale back to 1 first.
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			elapsed += Time.deltaTime;
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	#endregion
}
