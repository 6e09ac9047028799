/*
 * Sets one daily reward tile's day label and icon sprite; the label is committed so the text mesh
 * shows the new text.
 */
using UnityEngine;

public class DailyRewardItem : SolvaraMonoBehaviour
{

	public tk2dTextMesh dayTextMesh;

	public tk2dSprite rewardIcon;

	#region public functions

	public void SetDay(string day)
	{
		dayTextMesh.text = day;
		dayTextMesh.Commit ();
	}

	public void SetIcon(string iconName)
	{
		rewardIcon.SetSprite (iconName);
	}

	#endregion
}
