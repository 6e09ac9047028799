/*
 * Plays a one-time hint that lights four tiles in turn while the pointer slides across them, then
 * turns every tile green. Tiles must hold at least four sprites because indices 0 to 3 are lit
 * directly.
 */
using System.Collections;
using UnityEngine;

public class Lesson4 : MonoBehaviour
{
	public Transform Pointer;

	public tk2dSprite[] Tiles;

	private int _tileLightedSpriteId;

	private int _tileGreenSpriteId;

	private void Awake()
	{
		_tileLightedSpriteId = Tiles[0].GetSpriteIdByName("tileLighted");
		_tileGreenSpriteId = Tiles[0].GetSpriteIdByName("tileGreen");
	}

	private void Start()
	{
		Pointer.localPosition = new Vector3(-375f, -140f, -0.2f);
		StartCoroutine(AnimateHint());
	}

	private IEnumerator AnimateHint()
	{
		yield return new WaitForSeconds(1f);
		Tiles[0].SetSprite(_tileLightedSpriteId);
		// The 2.5-second move matches the lighting schedule: three waits of 0.6 seconds plus 0.7
		// seconds add up to 2.5 seconds, so the tiles turn green as the pointer arrives.
		Go.to(Pointer, 2.5f, new TweenConfig().localPosition(new Vector3(395f, -140f, -0.2f), false));
		for (int i = 1; i <= 3; i++)
		{
			yield return new WaitForSeconds(0.6f);
			Tiles[i].SetSprite(_tileLightedSpriteId);
		}
		yield return new WaitForSeconds(0.7f);
		for (int i = 0; i < Tiles.Length; i++)
		{
			Tiles[i].SetSprite(_tileGreenSpriteId);
		}
	}
}
