/*
 * Links one found-words row's click item, word, score text and new tag.
 */
using UnityEngine;

public class WordsFoundScrollItem : SolvaraMonoBehaviour
{
	public tk2dUIItem UIItem;
	public tk2dTextMesh WordTextMesh;
	public tk2dTextMesh ScoreTextMesh;
	public GameObject NewWordTag;
	
}
