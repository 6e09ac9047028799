/*
 * Static lookup tables for power-ups: usage cost, icon sprite name, short text, upgrade cost and
 * unlock level per level, and upgrade and ability descriptions. The level getter and setter read
 * and change the user's NewLabUpgrades entries, one LabUpgradesEnum key per power-up. The ability
 * text turns a level into the values each tier grants. Nothing here holds state; every call reads
 * either its arguments or the user data directly.
 */
using UnityEngine;

public static class PowerUpsData
{
	
	/// <summary>
	/// Vision has no case, so it and any other unlisted value cost int.MaxValue.
	/// </summary>
	public static int GetUsageCost(PowerUpsEnum powerUpEnum)
	{
		switch (powerUpEnum)
		{
			case PowerUpsEnum.Inspiration:
			return 50;
		case PowerUpsEnum.Shuffle:
			return 60;
		case PowerUpsEnum.Freeze:
			return 70;
		case PowerUpsEnum.Frenzy:
			return 90;
		default:
			return int.MaxValue;
		}
	}

	/// <summary>
	/// Unlisted values return string.Empty rather than a sprite name.
	/// </summary>
	public static string GetIconSpriteName(PowerUpsEnum powerup)
	{
		switch (powerup)
		{
		case PowerUpsEnum.Inspiration:
			return "powerUpInspiration";
		case PowerUpsEnum.Freeze:
			return "powerUpTimeFreeze";
		case PowerUpsEnum.Shuffle:
			return "powerUpShuffle";
		case PowerUpsEnum.Frenzy:
			return "powerUpFrenzy";
		case PowerUpsEnum.Vision:
			return "powerUpVision";
		default:
			return string.Empty;
		}
	}

	public static string GetShortDescriptionForPowerUp(PowerUpsEnum powerUp)
	{
		switch (powerUp)
		{
		case PowerUpsEnum.Freeze:
			return "Stops the time";
		case PowerUpsEnum.Frenzy:
			return "Multiply your score gained for a short time";
		case PowerUpsEnum.Inspiration:
			return "Provides word hints for a short time";
		case PowerUpsEnum.Shuffle:
			return "Swap tiles randomly";
		case PowerUpsEnum.Vision:
			return "Points out a word on the board";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Picks the lab upgrade key matching the power-up; an unlisted power-up returns the starting
	/// value 0 without reading user data.
	/// </summary>
	public static int GetUserUpgradeLevel (PowerUpsEnum powerup) {
		SecuredInt level = 0;
		switch (powerup) {
		case PowerUpsEnum.Inspiration:
			UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue 
			(LabUpgradesEnum.InspirationLvlUpgrade, out level);
			break;
		case PowerUpsEnum.Freeze:
			UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue 
			(LabUpgradesEnum.FreezeLvlUpgrade, out level);
			break;
		case PowerUpsEnum.Shuffle:
			UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue 
			(LabUpgradesEnum.ShuffleLvlUpgrade, out level);
			break;
		case PowerUpsEnum.Frenzy:
			UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue 
			(LabUpgradesEnum.FrenzyLvlUpgrade, out level);
			break;
		case PowerUpsEnum.Vision:
			UserDataManager.Instance.Data.NewLabUpgrades.TryGetValue 
			(LabUpgradesEnum.VisionLvlUpgrade, out level);
			break;
		default:
			break;
		}

		return level;
	}

	/// <summary>
	/// labUpgrade starts as InspirationLvlUpgrade, so an unlisted power-up changes that entry.
	/// </summary>
	public static void SetUserUpgradeLevel (PowerUpsEnum powerup, int deltaLevel) {
		LabUpgradesEnum labUpgrade = LabUpgradesEnum.InspirationLvlUpgrade;
		switch (powerup) {
		case PowerUpsEnum.Inspiration:
			labUpgrade = LabUpgradesEnum.InspirationLvlUpgrade;
			break;
		case PowerUpsEnum.Freeze:
			labUpgrade = LabUpgradesEnum.FreezeLvlUpgrade;
			break;
		case PowerUpsEnum.Shuffle:
			labUpgrade = LabUpgradesEnum.ShuffleLvlUpgrade;
			break;
		case PowerUpsEnum.Frenzy:
			labUpgrade = LabUpgradesEnum.FrenzyLvlUpgrade;
			break;
		case PowerUpsEnum.Vision:
			labUpgrade = LabUpgradesEnum.VisionLvlUpgrade;
			break;
		default:
			break;
		}

		// just making sure there is a pair of key & value for this powerup type
		if (UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(labUpgrade)) {
			// An existing entry is shifted by deltaLevel, so level 3 with deltaLevel 1 becomes 4;
			// a missing entry is added at 1 whatever deltaLevel is.
			UserDataManager.Instance.Data.NewLabUpgrades[labUpgrade] += deltaLevel;
		} else {
			UserDataManager.Instance.Data.NewLabUpgrades.Add (labUpgrade, 1);
		}
	}


	/// <summary>
	/// Cost is keyed by upgrade level 1 to 10, with level 1 free; any other level, including 0 or
	/// 11, gives 100000.
	/// </summary>
	public static int GetUpgradeCost(int upgradeLvl) {
		switch (upgradeLvl) {
		case 1:
			return 0;
		case 2:
			return 100;
		case 3:
			return 250;
		case 4:
			return 500;
		case 5:
			return 750;
		case 6:
			return 1000;
		case 7:
			return 1500;
		case 8:
			return 2000;
		case 9:
			return 3000;
		case 10:
			return 5000;
		default:
			// this is for debugging purpose only
			return 100000;
		}
	}

	/// <summary>
	/// Spaces each power-up's levels five apart and offsets them by the power-up's position 1 to 5,
	/// so every level of every power-up maps to its own value: Inspiration level 1 gives 1, Vision
	/// level 1 gives 5, Vision level 2 gives (2-1)*5+5 = 10, and level 10 of the five reaches 46 to
	/// 50. Unlisted power-ups get 100.
	/// </summary>
	public static int GetUnlockLevel(PowerUpsEnum powerup, int powerUpLevel) {
		switch (powerup) {
		case PowerUpsEnum.Inspiration:
			return (powerUpLevel-1)*5 + 1;
		case PowerUpsEnum.Freeze:
			return (powerUpLevel-1)*5 + 2;
		case PowerUpsEnum.Shuffle:
			return (powerUpLevel-1)*5 + 3;
		case PowerUpsEnum.Frenzy:
			return (powerUpLevel-1)*5 + 4;
		case PowerUpsEnum.Vision:
			return (powerUpLevel-1)*5 + 5;
		default:
			return 100;
		}
	}

	/// <summary>
	/// Text for what buying a given upgrade level adds, one case per level 1 to 10 for each
	/// power-up; an unknown power-up or level returns an empty string.
	/// </summary>
	public static string GetUpgradeDescription(PowerUpsEnum powerup, int upgradeLvl)
	{
		switch (powerup)
		{
		case PowerUpsEnum.Inspiration:
			switch (upgradeLvl)
			{
			case 1:
				return "Unlock the Inspiration Power Up. Lasts for 15s.";
			case 2:
				return "Increase duration to 18s.";
			case 3:
				return "Increase maximum word length to 6.";
			case 4:
				return "Increase duration to 21s.";
			case 5:
				return "Increase number of words displayed to 2.";
			case 6:
				return "Increase duration to 23s.";
			case 7:
				return "Increase maximum word length to 7.";
			case 8:
				return "Increase duration to 25s.";
			case 9:
				return "Increase number of words displayed to 3.";
			case 10:
				return "Increase maximum word length to 8.";
			default:
				return string.Empty;
			}
		case PowerUpsEnum.Freeze:
			switch (upgradeLvl)
			{
			case 1:
				return "Unlock the Freeze Power Up. Lasts for 10s.";
			case 2:
				return "Special Tiles have 10% chance to retain their power.";
			case 3:
				return "Add 0.5s of Freeze duration per Special tile created.";
			case 4:
				return "Increase duration to 13s.";
			case 5:
				return "Special Tiles have 15% chance to retain their power.";
			case 6:
				return "Add 0.75s of Freeze duration per Special tile created.";
			case 7:
				return "Increase duration to 16s.";
			case 8:
				return "Special Tiles have 20% chance to retain their power.";
			case 9:
				return "Add 1s of Freeze duration per Special tile created.";
			case 10:
				return "Increase duration to 20s.";
			default:
				return string.Empty;
			}
		case PowerUpsEnum.Shuffle:
			switch (upgradeLvl)
			{
			case 1:
				return "Unlock the Shuffle Power Up. Shuffle 8 Tiles.";
			case 2:
				return "Shuffled tiles have 10% chance to become 2x Special tile.";
			case 3:
				return "Increase number of tiles Shuffled to 12.";
			case 4:
				return "Shuffled tiles have 7% chance to become 3x Special tile.";
			case 5:
				return "Increase number of tiles Shuffled to 16.";
			case 6:
				return "Shuffled tiles have 4% chance to become 4x Special tile.";
			case 7:
				return "Increase number of tiles Shuffled to 20.";
			case 8:
				return "Shuffled tiles have 2% chance to become 5x Special tile.";
			case 9:
				return "Increase number of tiles Shuffled to 24.";
			case 10:
				return "Add an additional Charge to the Shuffle Power Up.";
			default:
				return string.Empty;
			}
		case PowerUpsEnum.Frenzy:
			switch (upgradeLvl)
			{
			case 1:
				return "Unlock the Frenzy Power Up. Grants 2x score bonus. Lasts for 10s.";
			case 2:
				return "Add 1s to Frenzy duration per Special tile consumed.";
			case 3:
				return "Increase score bonus to 2.5x.";
			case 4:
				return "Increase duration to 15s.";
			case 5:
				return "Add 1.5s to Frenzy duration per Special tile consumed.";
			case 6:
				return "Increase score bonus to 3x.";
			case 7:
				return "Increase duration to 20s.";
			case 8:
				return "Add 2s to Frenzy duration per Special tile consumed.";
			case 9:
				return "Increase score bonus to 3.5x.";
			case 10:
				return "Increase score bonus to 4x.";
			default:
				return string.Empty;
			}
		case PowerUpsEnum.Vision:
			switch (upgradeLvl)
			{
			case 1:
				return "Unlock the Vision Power Up. Maximum word length 5.";
			case 2:
				return "Start with 2 charges.";
			case 3:
				return "Increase maximum length of a revealed word to 6.";
			case 4:
				return "25% chance to start with 3 Charges.";
			case 5:
				return "Increase maximum length of a revealed word to 7.";
			case 6:
				return "50% chance to start with 3 Charges.";
			case 7:
				return "Increase maximum length of a revealed word to 8.";
			case 8:
				return "Start with 3 charges.";
			case 9:
				return "Increase maximum length of a revealed word to 9.";
			case 10:
				return "Vision keeps finding a new word until a revealed word is cleared.";
			default:
				return string.Empty;
			}
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Builds a multi-line summary of a power-up at the given level by picking, for each stat, the
	/// highest tier the level reaches, then joining the lines with newlines; optional lines are
	/// left out when their value is zero.
	/// </summary>
	public static string GetPowerUpCurrentAbilitiesDescription (PowerUpsEnum powerup, int level) {
		switch (powerup)
		{
		case PowerUpsEnum.Inspiration:
			// Example: level 9 gives 3 words, 25s and max length 7, so the result is three lines
			// reading 25s duration, 7 letter max word length and 3 word shown.
			int numWords = 1;
			int duration = 15;
			int maxWordLength = 5;
			if (level >= 9) {
				numWords = 3;
			}
			else if (level >= 5) {
				numWords = 2;
			}
			else  {
				numWords = 1;
			}
			if (level >= 8) {
				duration = 25;
			}
			else if (level >= 6) {
				duration = 23;
			}
			else if (level >= 4) {
				duration = 21;
			}
			else if (level >= 2) {
				duration = 18;
			}
			else {
				duration = 15;
			}
			if (level >= 10) {
				maxWordLength = 8;
			}
			else if (level >= 7) {
				maxWordLength = 7;
			}
			else if (level >= 3) {
				maxWordLength = 6;
			}
			else {
				maxWordLength = 5;
			}
			return "- " + duration + "s duration\n- " + maxWordLength + " letter max word length\n- " + numWords + " word shown";
		case PowerUpsEnum.Freeze:
			// Level 1 keeps retention and secGainPerSpecial at 0, so only the duration line
			// appears; level 6 gives 13s, 15% and 0.75, which "0.##" prints as "0.75", while 1.0
			// prints as "1".
			int retentionPercent = 0;
			int baseDuration = 10;
			float secGainPerSpecial = 0.0f;
			// retention chance
			if ( level >= 8) {
				retentionPercent = 20;
			}
			else if (level >= 5 ) {
				retentionPercent = 15;
			}
			else if (level >= 2 ) {
				retentionPercent = 10;
			}
			else {
				retentionPercent = 0;
			}
			// base duration
			if (level >= 10) {
				baseDuration = 20;
			}
			else if (level >= 7) {
				baseDuration = 16;
			}
			else if (level >= 4) {
				baseDuration = 13;
			}
			else {
				baseDuration = 10;
			}

			// add seconds per special
			if (level >= 9) {
				secGainPerSpecial = 1.0f;
			}
			else if (level >= 6) {
				secGainPerSpecial = 0.75f;
			}
			else if (level >= 3) {
				secGainPerSpecial = 0.5f;
			}

			return "- " + baseDuration + "s duration\n"
				+ (retentionPercent > 0 ? "- Special Tiles have " + retentionPercent + "% chance to retain their power\n" : string.Empty)
				+ (secGainPerSpecial > 0.0f ? "- Adds " + secGainPerSpecial.ToString("0.##") + "s of Freeze duration per Special tile created" :  string.Empty);
		case PowerUpsEnum.Shuffle:
			// base number of tiles
			int numBaseyTilesShuffled = 0;
			// The tile count steps up at levels 3, 5, 7 and 9, so level 6 gives 10.
			if (level >= 9) {
				numBaseyTilesShuffled = 15;
			}
			else if (level >= 7) {
				numBaseyTilesShuffled = 12;
			}
			else if (level >= 5) {
				numBaseyTilesShuffled = 10;
			}
			else if (level >= 3) {
				numBaseyTilesShuffled = 8;
			}
			else {
				numBaseyTilesShuffled = 5;
			}

			// how many charges
			int numCharges = 1;
			if (level >= 10) {
				numCharges = 2;
			}

			// Each extra-tile line is added once its level is reached, so level 8 lists all four;
			// the second charge line needs level 10.
			return "- " + numBaseyTilesShuffled + " tiles shuffled\n"
				+ (numCharges > 1 ? "- 2 charges\n" : string.Empty)
				+ (level >= 2 ? "- 10% chance to become 2x tile\n" : string.Empty)
				+ (level >= 4 ? "- 10% chance to become 3x tile\n" : string.Empty)
				+ (level >= 6 ? "- 10% chance to become 4x tile\n" : string.Empty)
				+ (level >= 8 ? "- 10% chance to become 5x tile\n" : string.Empty);
		case PowerUpsEnum.Frenzy:
			int frenzyDuration = 10;
			float scoreMultiplier = 0.0f;
			float secGainPerSpecialFrenzy = 0.0f;

			// Each tier chain is checked from the top down, so the first threshold met wins: level
			// 7 gives multiplier 3.0, duration 20 and 1.5s per special tile.
			if (level >= 10) {
				scoreMultiplier = 4.0f;
			}
			else if (level >= 9) {
				scoreMultiplier = 3.5f;
			}
			else if (level >= 6) {
				scoreMultiplier = 3.0f;
			}
			else if (level >= 3) {
				scoreMultiplier = 2.5f;
			}
			else{
				scoreMultiplier = 2.0f;
			}

			if (level >= 7) {
				frenzyDuration = 20;
			}
			else if (level >= 4) {
				frenzyDuration = 15;
			}
			else if (level >= 1) {
				frenzyDuration = 10;
			}
			else {
				frenzyDuration = 10;
			}

			if (level >= 8) {
				secGainPerSpecialFrenzy = 2.0f;
			}
			else if (level >= 5) {
				secGainPerSpecialFrenzy = 1.5f;
			}
			else if (level >= 2) {
				secGainPerSpecialFrenzy = 1.0f;
			}

			// "#.#" drops a zero decimal, so 3.0 prints as "3" and 2.5 as "2.5".
			return "- " + frenzyDuration + "s duration\n- " + scoreMultiplier.ToString("#.#") + "x score multiplier\n"
				+ (secGainPerSpecialFrenzy > 0.0f ? "- Adds " + secGainPerSpecialFrenzy.ToString("0.##") + "s of Frenzy duration per Special tile consumed" :  string.Empty);
		case PowerUpsEnum.Vision:
			// Charges rise at levels 2 and 8, and the 3-charge chance applies only in levels 4 to
			// 7: level 4 gives 2 charges with 25%, level 6 gives 2 with 50%, level 8 gives 3 with
			// no chance line, and level 1 shows only the length line.
			int numCharge = 1;
			int wordLength = 5;
			int chance = 0;
			if (level >= 9) {
				wordLength = 9;
			}
			else if (level >= 7) {
				wordLength = 8;
			}
			else if (level >= 5) {
				wordLength = 7;
			}
			else if (level >= 3) {
				wordLength = 6;
			}
			else {
				wordLength = 5;
			}

			if (level >= 8) {
				numCharge = 3;
			} 
			else if (level >= 4) {
				numCharge = 2;
				if (level >= 6) {
					chance = 50;
				}
				else if (level >= 4) {
					chance = 25;
				}
			} else if (level >= 2) {
				numCharge = 2;
			}
			return "- " + wordLength + " letter max word length\n" 
				+ (numCharge > 1 ? "- " + numCharge + " charges\n" : string.Empty)
				+ (chance > 0 ? "- " + chance + "% chance to start with 3 charges" : string.Empty);
		default:
			return string.Empty;
		}
	}
}
