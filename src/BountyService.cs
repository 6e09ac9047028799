/*
 * Manages the fixed-size bounty list kept in UserDataManager's data. UpdateBountyList fills empty
 * slots and recycles claimed bounties issued in an earlier time bucket. ReportGameEnd folds each
 * finished game's stats into every bounty's Progress. Claim pays the reward into the player's
 * stores once Progress reaches Goal. Skip swaps a bounty for a fresh one and refuses when the
 * bounty was itself skipped in the current bucket. GenerateNewBounty builds every new bounty and
 * uses the slot index as its difficulty level.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class BountyService : SolvaraMonoSingleton<BountyService>
{
	private static Achievement.ReportProgressCompletion _achievementHandlerDelegate;

	public bool IsInitialised => true;

	protected override void Awake()
	{
		base.Awake();
		// Keeps the service alive across scene loads.
		Object.DontDestroyOnLoad(this);
	}

	public bool Claim(Bounty bounty)
	{
		if (bounty.Progress < bounty.Goal)
		{
			return false;
		}
		switch (bounty.RewardType)
		{
		case RewardType.Crystals:
			UserDataManager.Instance.Data.Coins += bounty.Reward;
			break;
		case RewardType.Lives:
			UserDataManager.Instance.Data.Lives += bounty.Reward;
			break;
		// NewStoredPowerUps is indexed as 0 Inspiration, 1 Freeze, 2 Shuffle, 3 Frenzy, 4 Vision.
		case RewardType.Powerup_Inspiration:
			UserDataManager.Instance.Data.NewStoredPowerUps[0] += bounty.Reward;
			break;
		case RewardType.Powerup_Freeze:
			UserDataManager.Instance.Data.NewStoredPowerUps[1] += bounty.Reward;
			break;
		case RewardType.Powerup_Shuffle:
			UserDataManager.Instance.Data.NewStoredPowerUps[2] += bounty.Reward;
			break;
		case RewardType.Powerup_Frenzy:
			UserDataManager.Instance.Data.NewStoredPowerUps[3] += bounty.Reward;
			break;
		case RewardType.Powerup_Vision:
			UserDataManager.Instance.Data.NewStoredPowerUps[4] += bounty.Reward;
			break;
		}
		bounty.IsClaimed = true;
		// Reports full progress using the bounty type's name as the global ID. The callback only
		// logs errors, so Claim returns true whatever the report's outcome.
		NPBinding.GameServices.ReportProgressWithGlobalID(bounty.Type.ToString(), 100.0, delegate(bool _success, string _error)
		{
			if (_error != null)
			{
				Debug.Log("ReportProgressWithID error: " + _error);
			}
		});
		return true;
	}

	public bool Skip(Bounty bounty)
	{
		// Integer division by 86400 puts both times into whole buckets. A bounty skipped in the
		// current bucket can't be skipped again.
		if (bounty.TimeSkipped / 86400 == GeneralService.Instance.TryGetServerTime / 86400)
		{
			return false;
		}
		// If the bounty isn't found in the array, slot stays 0 and the first bounty is replaced.
		int slot = 0;
		for (int i = 0; i < UserDataManager.Instance.Data.Bounties.Length; i++)
		{
			if (bounty == UserDataManager.Instance.Data.Bounties[i])
			{
				slot = i;
				break;
			}
		}
		UserDataManager.Instance.Data.Bounties[slot] = GenerateNewBounty(slot);
		// Stamps the replacement, not the skipped bounty, so another Skip on this slot is refused
		// until the bucket changes.
		UserDataManager.Instance.Data.Bounties[slot].TimeSkipped = GeneralService.Instance.TryGetServerTime;
		return true;
	}

	public void UpdateBountyList()
	{
		// A missing array, or one whose length differs from NumDailyBounties, is discarded whole
		// along with any progress it held.
		if (UserDataManager.Instance.Data.Bounties == null || UserDataManager.Instance.Data.Bounties.Length != GameGlobals.NumDailyBounties)
		{
			UserDataManager.Instance.Data.Bounties = new Bounty[GameGlobals.NumDailyBounties];
		}
		for (int i = 0; i < UserDataManager.Instance.Data.Bounties.Length; i++)
		{
			// Replaces empty slots and claimed bounties issued in an earlier bucket; unclaimed
			// bounties stay however old they are. Example: issued at 90000 and checked at 180000
			// gives 2 - 1 = 1 > 0, so a claimed bounty there is replaced.
			if (UserDataManager.Instance.Data.Bounties[i] == null || (UserDataManager.Instance.Data.Bounties[i].IsClaimed && GeneralService.Instance.TryGetServerTime / 86400 - UserDataManager.Instance.Data.Bounties[i].TimeIssued / 86400 > 0))
			{
				UserDataManager.Instance.Data.Bounties[i] = GenerateNewBounty(i);
			}
		}
	}

	/// <summary>
	/// level is the slot index, and it sets both difficulty and reward size.
	/// </summary>
	private Bounty GenerateNewBounty(int level)
	{
		Bounty bounty = null;
		// Random.Range with int arguments excludes the upper bound, so this gives 1 to 8 cast to a
		// BountyType; slot 3 then overrides it with one of four cumulative types.
		BountyType bountyType = (BountyType)Random.Range(1, 9);
		if (level == 3)
		{
			BountyType[] cumulativeTypes = new BountyType[4]
			{
				BountyType.AccumulateClearXTiles,
				BountyType.AccumulateXPoints,
				BountyType.AccumulateXWords,
				BountyType.LearnXNewWords
			};
			bountyType = cumulativeTypes[Random.Range(0, cumulativeTypes.Length)];
		}
		int[] goalMultipliers = new int[5]
		{
			1,
			2,
			4,
			6,
			10
		};
		// Scales the goal bounds by level. Level 2 gives multiplier 4, so AccumulateXWords draws
		// from 60 to 100 before rounding.
		float multiplier = goalMultipliers[Mathf.Clamp(level, 0, goalMultipliers.Length)];
		switch (bountyType)
		{
		// The word comes from WordLibrary, and Goal keeps its default of 1.
		case BountyType.FindWord:
			bounty = new WordBounty
			{
				WordToFind = WordLibrary.Instance.GetRandomWord()
			};
			break;
		case BountyType.AccumulateClearXTiles:
			bounty = new Bounty();
			bounty.Goal = Mathf.RoundToInt(UnityRandom.Instance.Range(50f * multiplier, 75f * multiplier));
			break;
		case BountyType.AccumulateXPoints:
			bounty = new Bounty();
			// Rounds before multiplying by 10, so point goals are multiples of 10: level 0 draws
			// 50 to 100 and yields 500 to 1000.
			bounty.Goal = Mathf.RoundToInt(UnityRandom.Instance.Range(50f * multiplier, 100f * multiplier)) * 10;
			break;
		case BountyType.AccumulateXWords:
			bounty = new Bounty();
			bounty.Goal = Mathf.RoundToInt(UnityRandom.Instance.Range(15f * multiplier, 25f * multiplier));
			break;
		case BountyType.ClearXTilesInAGame:
			bounty = new Bounty();
			// Slot 3 never reaches this case because of the override above; levels 0 to 2 each get
			// their own tier.
			if (level <= 0)
			{
				bounty.Goal = UnityRandom.Instance.Range(15, 25);
			}
			else if (level <= 1)
			{
				bounty.Goal = UnityRandom.Instance.Range(25, 40);
			}
			else if (level <= 2)
			{
				bounty.Goal = UnityRandom.Instance.Range(40, 60);
			}
			break;
		case BountyType.GetAboveXPointsInAGame:
			bounty = new Bounty();
			if (level <= 0)
			{
				bounty.Goal = UnityRandom.Instance.Range(100, 150);
			}
			else if (level <= 1)
			{
				bounty.Goal = UnityRandom.Instance.Range(150, 250);
			}
			else if (level <= 2)
			{
				bounty.Goal = UnityRandom.Instance.Range(250, 500);
			}
			break;
		case BountyType.GetXNewWordsInAGame:
			bounty = new Bounty();
			if (level <= 0)
			{
				bounty.Goal = UnityRandom.Instance.Range(8, 12);
			}
			else if (level <= 1)
			{
				bounty.Goal = UnityRandom.Instance.Range(12, 20);
			}
			else
			{
				bounty.Goal = UnityRandom.Instance.Range(20, 40);
			}
			break;
		case BountyType.GetXWordsInAGame:
			bounty = new Bounty();
			if (level <= 0)
			{
				bounty.Goal = UnityRandom.Instance.Range(8, 12);
			}
			else if (level <= 1)
			{
				bounty.Goal = UnityRandom.Instance.Range(12, 20);
			}
			else
			{
				bounty.Goal = UnityRandom.Instance.Range(20, 40);
			}
			break;
		case BountyType.LearnXNewWords:
			bounty = new Bounty();
			if (level <= 0)
			{
				bounty.Goal = UnityRandom.Instance.Range(15, 25);
			}
			else if (level <= 1)
			{
				bounty.Goal = UnityRandom.Instance.Range(25, 50);
			}
			else if (level <= 2)
			{
				bounty.Goal = UnityRandom.Instance.Range(50, 100);
			}
			else
			{
				bounty.Goal = UnityRandom.Instance.Range(100, 150);
			}
			break;
		}
		bounty.Type = bountyType;
		bounty.Level = level;
		bounty.TimeIssued = GeneralService.Instance.TryGetServerTime;
		// Random.Range(0, 11) gives 0 to 10: rolls 0 to 4 pay crystals and rolls 5 to 10 pay
		// Vision power-ups.
		int rewardRoll = Random.Range(0, 11);
		if (rewardRoll <= 4)
		{
			bounty.RewardType = RewardType.Crystals;
			// Scales with level + 1: level 0 draws 75 to 100, and level 2 draws 225 to 300.
			bounty.Reward = Mathf.RoundToInt(UnityRandom.Instance.Range(75 * (level + 1), 100 * (level + 1)));
		}
		else if (rewardRoll <= 10)
		{
			bounty.RewardType = RewardType.Powerup_Vision;
			bounty.Reward = UnityRandom.Instance.Range(level + 1, 2 * (level + 1));
		}
		else if (rewardRoll <= 13)
		{
			bounty.RewardType = RewardType.Lives;
			bounty.Reward = UnityRandom.Instance.Range(level + 1, Mathf.Max(2 * (level + 1) - 1, 2));
		}
		else if (rewardRoll == 14)
		{
			bounty.RewardType = RewardType.Powerup_Freeze;
			bounty.Reward = UnityRandom.Instance.Range(1, 3) + level;
		}
		else if (rewardRoll == 15)
		{
			bounty.RewardType = RewardType.Powerup_Frenzy;
			bounty.Reward = UnityRandom.Instance.Range(1, 3) + level;
		}
		else if (rewardRoll == 16)
		{
			bounty.RewardType = RewardType.Powerup_Inspiration;
			bounty.Reward = UnityRandom.Instance.Range(1, 3) + level;
		}
		else if (rewardRoll == 17)
		{
			bounty.RewardType = RewardType.Powerup_Shuffle;
			bounty.Reward = UnityRandom.Instance.Range(1, 3) + level;
		}
		return bounty;
	}

	public void ReportWordFormed(string word)
	{
		for (int i = 0; i < UserDataManager.Instance.Data.Bounties.Length; i++)
		{
		}
	}

	public void ReportGameEnd()
	{
		// Returns quietly when there is no user data or bounty list yet.
		if (UserDataManager.Instance.Data == null || UserDataManager.Instance.Data.Bounties == null)
		{
			return;
		}
		for (int i = 0; i < UserDataManager.Instance.Data.Bounties.Length; i++)
		{
			Bounty bounty = UserDataManager.Instance.Data.Bounties[i];
			if (bounty == null)
			{
				continue;
			}
			switch (bounty.Type)
			{
			case BountyType.FindWord:
			{
				// Skips a FindWord entry that isn't a WordBounty. Only NewWordsFormed is searched,
				// and each ordinal match adds one.
				if (!(bounty is WordBounty wordBounty))
				{
					break;
				}
				string wordToFind = wordBounty.WordToFind.Value;
				for (int j = 0; j < ScoreController.NewWordsFormed.Length; j++)
				{
					if (string.CompareOrdinal(wordToFind, ScoreController.NewWordsFormed[j]) == 0)
					{
						bounty.Progress += 1;
					}
				}
				break;
			}
			case BountyType.AccumulateClearXTiles:
				// Accumulate types add this game's count. The in-a-game types keep the best
				// single-game value via Mathf.Max, so their progress never drops.
				bounty.Progress += TileBoardController.Instance.NumTilesCleared;
				break;
			case BountyType.ClearXTilesInAGame:
				bounty.Progress = Mathf.Max(bounty.Progress, TileBoardController.Instance.NumTilesCleared);
				break;
			case BountyType.AccumulateXPoints:
				bounty.Progress += ScoreController.TotalScore;
				break;
			case BountyType.GetAboveXPointsInAGame:
				bounty.Progress = Mathf.Max(bounty.Progress, ScoreController.TotalScore);
				break;
			case BountyType.AccumulateXWords:
				// Counts both new and old words, while LearnXNewWords and GetXNewWordsInAGame
				// count only new ones.
				bounty.Progress += ScoreController.NewWordsFormed.Length;
				bounty.Progress += ScoreController.OldWordsFormed.Length;
				break;
			case BountyType.GetXWordsInAGame:
			{
				int wordsFormed = ScoreController.NewWordsFormed.Length;
				wordsFormed += ScoreController.OldWordsFormed.Length;
				bounty.Progress = Mathf.Max(bounty.Progress, wordsFormed);
				break;
			}
			case BountyType.LearnXNewWords:
				bounty.Progress += ScoreController.NewWordsFormed.Length;
				break;
			case BountyType.GetXNewWordsInAGame:
				bounty.Progress = Mathf.Max(bounty.Progress, ScoreController.NewWordsFormed.Length);
				break;
			}
		}
	}
}
