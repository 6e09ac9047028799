/// <summary>
/// Kinds of daily bounty. FindWord (0) is never drawn; the generator picks 1 to 8. Saved by name and
/// used as the achievement id, so the names must not change.
/// </summary>
public enum BountyType
{
	FindWord = 0,
	AccumulateClearXTiles = 1,
	ClearXTilesInAGame = 2,
	AccumulateXPoints = 3,
	GetAboveXPointsInAGame = 4,
	AccumulateXWords = 5,
	GetXWordsInAGame = 6,
	LearnXNewWords = 7,
	GetXNewWordsInAGame = 8
}
