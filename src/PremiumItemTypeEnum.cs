/// <summary>
/// What a lab catalogue item grants. The first value is what an empty catalogue slot gets, so it is
/// not one of the button actions (Exp, Restore).
/// </summary>
public enum PremiumItemTypeEnum
{
	PermanentDoubleCoin,
	PermanentTripleExp,
	Heart,
	Crystal,
	Exp,
	Restore
}
