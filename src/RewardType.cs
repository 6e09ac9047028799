/// <summary>
/// A bounty's reward kind; saved as an int, so the numbers must not change.
/// </summary>
public enum RewardType
{
	Crystals = 0,
	Lives = 1,
	Powerup_Shuffle = 2,
	Powerup_Frenzy = 3,
	Powerup_Inspiration = 4,
	Powerup_Freeze = 5,
	Powerup_Vision = 6
}
