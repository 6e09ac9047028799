/*
 * Shows minutes and two-digit seconds, such as 1:05, or does nothing without a text mesh.
 */
using UnityEngine;

public class UITimeMeterPanel : MonoBehaviour
{
	public tk2dTextMesh TimeTextMesh;

	public void SetTimeDisplay(int minutes, int seconds)
	{
		if (this.TimeTextMesh == null)
		{
			return;
		}
		this.TimeTextMesh.text = string.Format("{0,0:0}:{1,0:00}", minutes, seconds);
		this.TimeTextMesh.Commit();
	}
}
