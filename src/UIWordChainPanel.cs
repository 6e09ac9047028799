/*
 * Shows the chain's letters and, for a positive score, a points board placed beside the text.
 */
using UnityEngine;

public class UIWordChainPanel : MonoBehaviour
{
	public tk2dTextMesh WordChain;
	public tk2dTextMesh Points;
	public GameObject PointsBoard;

	public void SetWordChainToDisplay (string text)
	{
		WordChain.text = text;
		WordChain.Commit ();
	}

	public void SetPointsForChain (int points)
	{
		if (points <= 0) {
			PointsBoard.SetActive (false);
			return;
		} else
			PointsBoard.SetActive (true);

		Vector2 boardSize = WordChain.GetEstimatedMeshBoundsForString(WordChain.text).size;
		// Offset from the text's position by half its estimated size plus 7: a 200 by 40 string
		// gives (107, -13).
		PointsBoard.transform.position = WordChain.transform.position + new Vector3(boardSize.x/2 + 7, - boardSize.y / 2 + 7, 0);
		
		Points.text = points.ToString();
		Points.Commit();
	}
}
