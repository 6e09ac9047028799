/// <summary>
/// The five power-ups are 0..4, the index into the stored counts; Null (6) is the saved value of
/// an empty slot.
/// </summary>
public enum PowerUpsEnum
{
	Shuffle = 0,
	Frenzy = 1,
	Inspiration = 2,
	Freeze = 3,
	Vision = 4,
	Total = 5,
	Null = 6
}
