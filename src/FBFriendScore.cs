/*
 * Pairs an fbid string with a score, sorted highest first.
 */
using System;

[Serializable]
public class FBFriendScore : IComparable<FBFriendScore>
{
	public string fbid;

	public int score;

	public FBFriendScore()
	{
	}

	public FBFriendScore(string id, int scoreParam)
	{
		fbid = id;
		score = scoreParam;
	}

	public int CompareTo(FBFriendScore other)
	{
		// Compares other to this, reversing order.
		return other.score.CompareTo(score);
	}
}
