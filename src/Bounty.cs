/*
 * Holds one bounty's saved state in Secured fields and derives its title, icons and completion
 * from them. Every property carries JsonIgnore, so only the fields are written by Newtonsoft.Json.
 * The reward kind is stored as an int in RewardTypeValue and read and written through RewardType.
 */
using System;
using Newtonsoft.Json;

public class Bounty
{
	public BountyType Type;

	public SecuredInt Level;

	public SecuredInt Progress;

	/// <summary>
	/// Starts at 1. FindWord bounties keep this value because their generator sets no goal, so a
	/// single match completes them.
	/// </summary>
	public SecuredInt Goal = 1;

	/// <summary>
	/// Compared in whole 86400-unit buckets of server time to decide when a claimed bounty is
	/// replaced.
	/// </summary>
	public SecuredInt TimeIssued;

	public SecuredInt TimeSkipped;

	public SecuredInt RewardTypeValue;

	public SecuredInt Reward;

	public SecuredBool IsClaimed;

	[JsonIgnore]
	public virtual string Title
	{
		get
		{
			// Goal is concatenated as-is. FindWord and any unlisted type get an empty title, which
			// WordBounty overrides.
			switch (Type)
			{
			case BountyType.AccumulateClearXTiles:
				return "Clear " + Goal + " tiles in total";
			case BountyType.ClearXTilesInAGame:
				return "Clear " + Goal + " tiles in 1 game";
			case BountyType.AccumulateXPoints:
				return "Achieve " + Goal + " points in total";
			case BountyType.GetAboveXPointsInAGame:
				return "Achieve " + Goal + " points in 1 game";
			case BountyType.AccumulateXWords:
				return "Form " + Goal + " words in total";
			case BountyType.GetXWordsInAGame:
				return "Form " + Goal + " words in 1 game";
			case BountyType.LearnXNewWords:
				return "Learn " + Goal + " new words";
			case BountyType.GetXNewWordsInAGame:
				return "Form " + Goal + " new words in 1 game";
			default:
				return string.Empty;
			}
		}
	}

	[JsonIgnore]
	public virtual string IconSpriteName
	{
		get
		{
			switch (Type)
			{
			case BountyType.FindWord:
			case BountyType.AccumulateXWords:
			case BountyType.GetXWordsInAGame:
			case BountyType.LearnXNewWords:
			case BountyType.GetXNewWordsInAGame:
				return "bountyWords";
			case BountyType.AccumulateClearXTiles:
			case BountyType.ClearXTilesInAGame:
				return "bountyTiles";
			case BountyType.AccumulateXPoints:
			case BountyType.GetAboveXPointsInAGame:
				return "bountyPoints";
			default:
				return "bountyPoints";
			}
		}
	}

	[JsonIgnore]
	public virtual UnityEngine.Vector3 IconSpriteSize
	{
		get
		{
			// Switches on the reward, not the bounty type: power-up rewards shrink to 85% and all
			// other rewards keep unit scale.
			switch (RewardType)
			{
			case RewardType.Crystals:
			case RewardType.Lives:
				return UnityEngine.Vector3.one;
			case RewardType.Powerup_Freeze:
			case RewardType.Powerup_Frenzy:
			case RewardType.Powerup_Shuffle:
			case RewardType.Powerup_Inspiration:
			case RewardType.Powerup_Vision:
				return UnityEngine.Vector3.one * 0.85f;
			default:
				return UnityEngine.Vector3.one;
			}
		}
	}

	[JsonIgnore]
	public virtual string RewardSpriteName
	{
		get
		{
			switch (RewardType)
			{
			case RewardType.Crystals:
				return "currency";
			case RewardType.Lives:
				return "heartIcon";
			case RewardType.Powerup_Freeze:
				return "powerUpFreeze";
			case RewardType.Powerup_Frenzy:
				return "powerUpFrenzy";
			case RewardType.Powerup_Inspiration:
				return "powerUpInspiration";
			case RewardType.Powerup_Shuffle:
				return "powerUpShuffle";
			case RewardType.Powerup_Vision:
				return "powerUpVision";
			default:
				return string.Empty;
			}
		}
	}

	[JsonIgnore]
	public bool IsComplete => Progress >= Goal;

	[JsonIgnore]
	public RewardType RewardType
	{
		get
		{
			// Casts the stored int with no range check, so an unlisted value falls to the default
			// branch of each reward switch.
			return (RewardType)RewardTypeValue.Value;
		}
		set
		{
			RewardTypeValue.Value = (int)value;
		}
	}
}
