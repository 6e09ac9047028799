/*
 * Plays a one-time hint: after one second the first tile lights up and the pointer slides right,
 * the second tile lights 0.7 seconds later, and after another 0.7 seconds every tile turns green.
 * The sprite ids are looked up in Awake so that the coroutine started in Start can use them.
 */
using System.Collections;
using UnityEngine;

public class Lesson1 : MonoBehaviour
{
	public Transform Pointer;

	public tk2dSprite[] Tiles;

	private int _tileLightedSpriteId;

	private int _tileGreenSpriteId;

	private void Awake()
	{
		// Both ids come from the first tile's sprite collection and are then used with SetSprite
		// on every tile.
		_tileLightedSpriteId = Tiles[0].GetSpriteIdByName("tileLighted");
		_tileGreenSpriteId = Tiles[0].GetSpriteIdByName("tileGreen");
	}

	private void Start()
	{
		Pointer.localPosition = new Vector3(-185f, -140f, -0.2f);
		StartCoroutine(AnimateHint());
	}

	private IEnumerator AnimateHint()
	{
		yield return new WaitForSeconds(1f);
		Tiles[0].SetSprite(_tileLightedSpriteId);
		// The tween runs while the waits below count down, so the tiles turn green after 1.4
		// seconds, just before the 1.5-second move ends.
		Go.to(Pointer, 1.5f, new TweenConfig().localPosition(new Vector3(250f, -140f, -0.2f), false));
		yield return new WaitForSeconds(0.7f);
		Tiles[1].SetSprite(_tileLightedSpriteId);
		yield return new WaitForSeconds(0.7f);
		for (int i = 0; i < Tiles.Length; i++)
		{
			Tiles[i].SetSprite(_tileGreenSpriteId);
		}
	}
}
