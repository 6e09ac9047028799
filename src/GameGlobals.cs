/*
 * Holds game-wide tuning constants and link strings as static values; only Build comes from an
 * asset, a GameGlobalsSO loaded from the Resources path "globals" on first read.
 */
using UnityEngine;

public static class GameGlobals
{
	public static readonly float ScoreThreshold = 7000f;
	public static readonly int ScoreInterval = 600;
	// Seconds per free life.
	public static readonly int TimeBeforeNewLifeIsGenerated = 600;
	public static readonly int NumDailyBounties = 4;
	// Units/s^2 of the tile fly-out: a 350-unit rise takes half a second.
	public static readonly float GRAVITY = 2800f;
	private static GameGlobalsSO _globals;
	/// <summary>
	/// Each read goes through LoadGlobals; if no asset loads, _globals stays null and this access
	/// throws.
	/// </summary>
	public static int Build
	{
		get
		{
			LoadGlobals();
			return _globals.Build;
		}
	}
	public static SecuredInt DefaultCount = 4;
	public static string SaveGameKey = "spellwords_save_game";
	public static string LeaderboardId => "HighScores";
	public static string StoreLink => "http://onelink.to/spellwords";
	public static string CommunityPage => "https://www.facebook.com/groups/spellwords";
	public static string ServerUrl => "http://www.zalvetra.example/apps/spellwords";
	private static void LoadGlobals()
	{
		// Checking for null means a failed load is retried on the next read.
		if (_globals == null)
		{
			_globals = Resources.Load<GameGlobalsSO>("globals");
		}
	}
}
