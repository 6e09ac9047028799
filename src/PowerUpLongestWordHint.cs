/*
 * Looks for the longest dictionary word that can be traced through adjacent tiles and writes it,
 * with the time taken, to the debug log. Trigger runs a depth-first search from every tile,
 * starting at a random index and wrapping round. Search keeps the longest word seen so far in
 * _prevWordFound. Once any word is held, searching stops after 300 ms of wall-clock time. All of
 * the work happens inside Trigger, and IsRunning returns false.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using DotNetPerls;

// trail is something used in wordsearch algorithm because not only is word important but also, tiles to highlight is important

public class PowerUpLongestWordHint : PowerUpBase
{
	private UnityRandom _rand;
	private SharpDawg _sharpDawg;

	private List<PointInt> _trail = new List<PointInt>(25);
	private List<char> _charList = new List<char>(25);
	private TileBoard _tileBoard;
	private int[] dx = new int[] { 0, 1, 1, 1, 0, -1, -1, -1 };
	private int[] dy = new int[] { 1, 1, 0, -1, -1, -1, 0, 1 };

	private DateTime _startTime;
	private string _prevWordFound;

	public PowerUpLongestWordHint()
	{
		_rand = new UnityRandom(GameManager.Instance.RandomSeed);
		_tileBoard = TileBoardController.Instance.TileBoardInstance;
        Job.Make(AssignMemberVariablesWhenLoadedCoroutine());
	}

	private IEnumerator AssignMemberVariablesWhenLoadedCoroutine()
	{
		// Checks again every 0.1s until the dictionary is ready; IsResourcesLoaded is false until
		// then.
		while (!WordLibrary.Instance.IsDawgReady)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// Takes the full dictionary rather than the filtered one used by PowerUpInspiration.
		_sharpDawg = WordLibrary.Instance.Dawg;
	}

    public override bool IsResourcesLoaded()
    {
        return _sharpDawg != null;
    }

    public override void Trigger()
	{
		_startTime = DateTime.Now;
		_prevWordFound = null;
		// With 25 tiles and a start of 7, the starting tiles run 7–24, then 0–6.
		int startNode = _rand.Range(0, _tileBoard.TotalTiles);
		for (int i = 0; i < _tileBoard.TotalTiles; ++i)
		{
			int index = (startNode + i) % _tileBoard.TotalTiles;
			_trail.Add(IndexToBoardCoordinate(index));
			_charList.Add(_tileBoard.GetTile(_trail[_trail.Count - 1]).DisplayAlphabet);
            Search(0);
		}
		_trail.Clear();
		_charList.Clear();
		Debug.Log(DateTime.Now - _startTime);
		Debug.Log("Word found: " + _prevWordFound);
	}

	/// <summary>
	/// Unlike PowerUpInspiration's search, this one does not stop at the first word, has no length
	/// cap and does not check IsSettled. A word replaces the held one only when it is strictly
	/// longer: with "CART" held, another 4-letter word is ignored, while "CARTS" replaces it.
	/// </summary>
	private void Search(int prevNode)
	{
        if (_prevWordFound != null)
        {
            if(DateTime.Now.Subtract(_startTime).TotalMilliseconds > 300)
            {
                Debug.Log("time exceeded and returning");
                return;
            }
        }

		// add letter to word string
		char c = _charList[_charList.Count - 1];
		bool foundLastWord = _sharpDawg.CheckIfWordAndGetCurCharNode(c, prevNode, out prevNode);
		if(foundLastWord)
        {
            if (_prevWordFound == null || _prevWordFound.Length < _charList.Count)
            {
                _prevWordFound = new string(_charList.ToArray());
            }
        }

		// While the prefix can still grow, each neighbour that has a tile and is not already on
		// the path is pushed and searched. All eight directions are tried, starting from a random
		// one.
		if (prevNode > 0)
		{
			int startDir = _rand.Range(0, 8);
			PointInt lastPt = _trail[_trail.Count - 1];
			for (int i = 0; i < 8; i++)
			{
				int tryDir = (i + startDir) % 8;
				PointInt newPt = new PointInt(lastPt.x + dx[tryDir], lastPt.y + dy[tryDir]);
				if (TileBoardController.Instance.TileBoardInstance.GetTile(newPt) != null 
				    && !_trail.Exists((obj) => { return obj == newPt; }))
				{
					_trail.Add(newPt);
					_charList.Add(_tileBoard.GetTile(newPt).DisplayAlphabet);
					Search(prevNode);
				}
			}
		}

		// we will remove the word tile that did not find any words and start going down a different tile path
		_trail.RemoveAt(_trail.Count - 1);
		_charList.RemoveAt(_charList.Count - 1);
		return;
	}

	private PointInt IndexToBoardCoordinate(int index)
	{
		return new PointInt(index % TileBoard.BOARD_NUM_TILE_WIDTH, index / TileBoard.BOARD_NUM_TILE_HEIGHT);
	}

	public override bool IsRunning()
	{
        return false;
	}
}
