/*
 * Keeps a running score and eases the shown number toward it each frame. SetScore adds to the
 * score and floors it at zero. Update redraws the label and plays a sound at most every 0.15
 * seconds until the display catches up.
 */
using UnityEngine;

public class UIScorePanel : MonoBehaviour
{
	public tk2dTextMesh labelCurrent;

	public AudioClip soundAdd;

	private float m_PrevTimeScore;

	private int m_Score;

	private int m_RenderedScore;

	private float m_LocalScore;

	private void Update()
	{
		if (this.m_RenderedScore != this.m_Score)
		{
			// This closes deltaTime*4 of the gap per frame, for example 0.064 of a 100-point gap
			// at 0.016s. Rounding ends the loop once the gap is under 0.5.
			this.m_LocalScore = Mathf.Lerp(this.m_LocalScore, this.m_Score, Time.deltaTime * 4f);
			this.m_RenderedScore = Mathf.RoundToInt(this.m_LocalScore);
			this.labelCurrent.text = this.m_RenderedScore.ToString("N0");
			this.labelCurrent.Commit();

			if (Time.timeSinceLevelLoad - this.m_PrevTimeScore > 0.15f)
			{
				this.m_PrevTimeScore = Time.timeSinceLevelLoad;
				tk2dUIAudioManager.Instance.Play(this.soundAdd, 1f);
			}
		}
	}

	public void SetScore(int scoreIncrement)
	{
		this.m_Score += scoreIncrement;
		// Negative increments can push the score below zero, so it is clamped.
		if (this.m_Score < 0)
		{
			this.m_Score = 0;
		}
	}
}
