/*
 * At Start, switches every loaded tk2dTextMesh using OldFont to NewFont, scaling x and y to 45%
 * (halved, then 0.9, so 1 becomes 0.45) and committing so it shows.
 */
using UnityEngine;

public class changefont : MonoBehaviour
{
	private tk2dTextMesh[] _textMeshes;
	public tk2dFontData OldFont;
	public tk2dFontData NewFont;
	private void Start()
	{
		_textMeshes = (Resources.FindObjectsOfTypeAll(typeof(tk2dTextMesh)) as tk2dTextMesh[]);
		for (int i = 0; i < _textMeshes.Length; i++)
		{
			if (_textMeshes[i].font == OldFont)
			{
				_textMeshes[i].font = NewFont;
				_textMeshes[i].scale = new Vector3(_textMeshes[i].scale.x / 2f * 0.9f, _textMeshes[i].scale.y / 2f * 0.9f, _textMeshes[i].scale.z);
				_textMeshes[i].Commit();
			}
		}
	}
}
