using System;
using System.Collections;
using UnityEngine;

public static class Utility
{
	#region Variables

	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#endregion

	#region Methods

	/// <summary>
	/// The device clock now, in Unix seconds.
	/// </summary>
	public static int DateTimeToUnixTimestamp()
	{
		return DateTimeToUnixTimestamp(DateTime.UtcNow);
	}

	/// <summary>
	/// Unix seconds of a date; a local date (callers pass DateTime.Now) is converted to UTC first, so
	/// the result agrees with server time.
	/// </summary>
	public static int DateTimeToUnixTimestamp(DateTime dateTime)
	{
		return (int)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
	}

	/// <summary>
	/// Day number since the epoch: consecutive days differ by 1.
	/// </summary>
	public static int UnixTimeToDay(int unixTime)
	{
		return unixTime / 86400;
	}

	/// <summary>
	/// Week number since the epoch (604800 seconds a week): consecutive weeks differ by 1.
	/// </summary>
	public static int UnixTimeToWeek(int unixTime)
	{
		return unixTime / 604800;
	}

	/// <summary>
	/// Cuts a display name to maxChars characters (a null name gives an empty string); with
	/// addEllipsis a cut name ends in "...".
	/// </summary>
	public static string NameStringFormatter(string name, int maxChars, bool addEllipsis)
	{
		if (name == null)
		{
			return string.Empty;
		}
		name = name.Trim();
		if (name.Length <= maxChars)
		{
			return name;
		}
		if (addEllipsis && maxChars > 3)
		{
			return name.Substring(0, maxChars - 3).TrimEnd() + "...";
		}
		return name.Substring(0, maxChars).TrimEnd();
	}

	/// <summary>
	/// 1st, 2nd, 3rd, 4th ... 11th, 12th, 13th ... 21st.
	/// </summary>
	public static string Ordinal(int number)
	{
		int lastTwo = number % 100;
		if (lastTwo >= 11 && lastTwo <= 13)
		{
			return number + "th";
		}
		switch (number % 10)
		{
		case 1:
			return number + "st";
		case 2:
			return number + "nd";
		case 3:
			return number + "rd";
		default:
			return number + "th";
		}
	}

	/// <summary>
	/// Waits the given seconds (scaled time), then calls the callback.
	/// </summary>
	public static IEnumerator WaitForSecondsCallBackCoroutine(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}

	#endregion
}
