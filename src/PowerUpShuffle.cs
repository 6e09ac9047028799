/*
 * Swaps random pairs of tiles, one pair every 0.1s, while board input is paused, and from level 2
 * may give the swapped tiles a score multiplier first. The constructor reads the upgrade level to
 * set the number of swaps and, at level 10, two charges. Trigger spends a charge and starts the
 * swap coroutine. IsRunning stays true until that coroutine has unpaused input, and
 * PowerUpInspiration polls it to hold back its word cleanup until the shuffle is done.
 */
using UnityEngine;
using System.Collections;
using URandom;

public class PowerUpShuffle : PowerUpBase
{
	private static readonly float SwapTileWaitInterval = 0.1f;

	private SecuredInt _level = 1;
	private TileBoard _tileBoard;
	private GameObject _tileGlowPrefab;
	private GameObject[] _instantiatedGlows;
	private Job _shufflingJob;
    private SecuredInt _numShuffleTiles;
    private UnityRandom _rand;

    public PowerUpShuffle()
    {
        UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue(LabUpgradesEnum.ShuffleLvlUpgrade, out _level);

        if (_level >= 2)
        {
            // The generator is created only from level 2; the multiplier rolls, the only place
            // that uses it, also run only at those levels.
            _rand = new UnityRandom(GameManager.Instance.RandomSeed);
        }

        // Swaps per trigger: 4 below level 3, 6 at 3–4, 8 at 5–6, 10 at 7–8, and 12 from 9. Each
        // swap moves two tiles.
        if (_level >= 9)
        {
            _numShuffleTiles = 12;
        }
        else if (_level >= 7)
        {
            _numShuffleTiles = 10;
        }
        else if (_level >= 5)
        {
            _numShuffleTiles = 8;
        }
        else if (_level >= 3)
        {
            _numShuffleTiles = 6;
        }
        else
        {
            _numShuffleTiles = 4;
        }

        if (_level >= 10)
        {
            _numChargesLeft = 2;
        }

		_tileBoard = TileBoardController.Instance.TileBoardInstance;
	}

    public override bool IsResourcesLoaded()
    {
        return true;
    }

	public override void Trigger()
	{
        _numChargesLeft--;
		_shufflingJob = Job.Make(ShuffleJobCoroutine(_numShuffleTiles));
	}

	public override bool IsRunning()
	{
		return _shufflingJob != null;
	}

	private IEnumerator ShuffleJobCoroutine(int totalSwaps)
	{
		// The shuffle bag is seeded with the game seed and the charges left, so the sequence of tile
		// pairs repeats for the same seed, but a second charge does not swap the first one's pairs back.
		URandom.ShuffleBagCollection<int> tileIndexShuffleBag = new URandom.ShuffleBagCollection<int>(_tileBoard.TotalTiles, new NPack.MersenneTwister(GameManager.Instance.RandomSeed + _numChargesLeft));
		// Every tile index goes into the bag, and each swap takes two of them with Next().
		for (int i = 0; i < _tileBoard.TotalTiles; i++)
		{
			tileIndexShuffleBag.Add(i);
		}

        // Input stays paused for the whole run. It is restored after the last swap's wait, before
        // _shufflingJob is cleared.
        TileboardInputController.Instance.Pause(true);
        AudioController.Instance.PlayAudioClip(PowerUpsEnum.Shuffle);
		for (int i = 0; i < totalSwaps; i++)
		{
            PointInt tilePt1 = _tileBoard.IndexToBoardCoordinate(tileIndexShuffleBag.Next());
            PointInt tilePt2 = _tileBoard.IndexToBoardCoordinate(tileIndexShuffleBag.Next());
            // A cell emptied by a word just cleared gets its new tile on the next frame.
            while (_tileBoard.GetTile(tilePt1) == null || _tileBoard.GetTile(tilePt2) == null)
            {
                yield return null;
            }

            // From level 2, each tile whose Multiplier is 1 or less gets one roll. Below 10 gives
            // 2x; 10–16 gives 3x from level 4; 17–20 gives 3x from level 6; 21–22 gives 4x from
            // level 8. At level 5 a roll of 18 changes nothing, while at level 8 a roll of 22
            // gives 4x.
            if (_level >= 2)
            {
                WordTileObject wordTile = _tileBoard.GetTile(tilePt1);
                if (wordTile.Multiplier <= 1)
                {
					int rand = _rand.Range(0, 101);
                    if (_level >= 2 && rand < 10)
                    {
                        wordTile.Multiplier = 2;
                    }
                    else if (_level >= 4 && rand < 17)
                    {
                        wordTile.Multiplier = 3;
                    }
                    else if (_level >= 6 && rand < 21)
                    {
                        wordTile.Multiplier = 3;
                    }
                    else if (_level >= 8 && rand < 23)
                    {
                        wordTile.Multiplier = 4;
                    }
                }
                
                // The second tile gets its own roll against the same table.
                wordTile = _tileBoard.GetTile(tilePt2);
                if (wordTile.Multiplier <= 1)
                {
                    int rand = _rand.Range(0, 101);
                    if (_level >= 2 && rand < 10)
                    {
                        wordTile.Multiplier = 2;
                    }
                    else if (_level >= 4 && rand < 17)
                    {
                        wordTile.Multiplier = 3;
                    }
                    else if (_level >= 6 && rand < 21)
                    {
                        wordTile.Multiplier = 3;
                    }
                    else if (_level >= 8 && rand < 23)
                    {
                        wordTile.Multiplier = 4;
                    }
                }
            }

            TileBoardController.Instance.SwapTile(tilePt1, tilePt2);
			// Waits 0.1s after each swap, so 12 swaps take at least 1.2s plus any frames spent
			// waiting for empty cells to be refilled.
			yield return new WaitForSeconds(SwapTileWaitInterval);
		}
        TileboardInputController.Instance.Pause(false);
		_shufflingJob = null;
	}
}
