using NPack;
using URandom;

/// <summary>
/// Letters A to Z with the usual English word-game tile counts (98 tiles) and points.
/// </summary>
public static class AlphabetData
{
	#region Variables

	//                                      A  B  C  D   E  F  G  H  I  J  K  L  M  N  O  P  Q  R  S  T  U  V  W  X  Y  Z
	private static readonly int[] Counts = { 9, 2, 2, 4, 12, 2, 3, 2, 9, 1, 1, 4, 2, 6, 8, 2, 1, 6, 4, 6, 4, 2, 2, 1, 2, 1 };
	private static readonly int[] Points = { 1, 3, 3, 2,  1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10 };

	#endregion

	#region Methods

	/// <summary>
	/// A bag holding every letter as many times as its count, drawn in an order fixed by the seed.
	/// </summary>
	public static ShuffleBagCollection<char> CreateShuffleBag(int seed)
	{
		ShuffleBagCollection<char> bag = new ShuffleBagCollection<char>(98, new MersenneTwister(seed));
		for (int i = 0; i < Counts.Length; i++)
		{
			bag.Add((char)('A' + i), Counts[i]);
		}
		return bag;
	}

	/// <summary>
	/// Points of one letter (either case); 0 for anything that is not a letter.
	/// </summary>
	public static int GetScoreForAlphabet(char alphabet)
	{
		int index = char.ToUpperInvariant(alphabet) - 'A';
		if (index < 0 || index >= Points.Length)
		{
			return 0;
		}
		return Points[index];
	}

	/// <summary>
	/// Sum of the letters' points, without multipliers.
	/// </summary>
	public static int GetScoreForString(string word)
	{
		int score = 0;
		for (int i = 0; i < word.Length; i++)
		{
			score += GetScoreForAlphabet(word[i]);
		}
		return score;
	}

	#endregion
}
