/// <summary>
/// Keys of the saved upgrade levels; saved by name, so the names must not change.
/// </summary>
public enum LabUpgradesEnum
{
	InspirationLvlUpgrade,
	FreezeLvlUpgrade,
	ShuffleLvlUpgrade,
	FrenzyLvlUpgrade,
	VisionLvlUpgrade,
	DoubleCoinsUpgrade,
	TripleExpUpgrade
}
