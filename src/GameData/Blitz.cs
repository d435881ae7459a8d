using System;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// Blitz standing. Wins are the user's wins; today's wins are saved under "blitz_daily" with
	/// their day in "blitz_daily_day".
	/// </summary>
	public static class Blitz
	{
		/// <summary>
		/// A new player is in league MaxLeague (the easiest band) and goes one league up (a lower
		/// id) every WinsPerLeague wins, down to league 1.
		/// </summary>
		private const int MaxLeague = 20;
		private const int WinsPerLeague = 10;

		public static BlitzUser[] World = new BlitzUser[0];
		public static BlitzUser[] Daily = new BlitzUser[0];
		public static BlitzUser[] League = new BlitzUser[0];

		public static int WorldPlace;
		public static int DailyPlace;
		public static int LeaguePlace;

		public static int Wins
		{
			get { return Engine.User.Wins; }
		}

		public static int LeagueId
		{
			get { return Mathf.Max(1, MaxLeague - Wins / WinsPerLeague); }
		}

		public static int WinsForLeague(int id)
		{
			return (MaxLeague - id) * WinsPerLeague;
		}

		public static int DailyWins
		{
			get { return PlayerPrefs.GetInt("blitz_daily_day", -1) == DailyBonus.DayNumber ? PlayerPrefs.GetInt("blitz_daily", 0) : 0; }
		}

		public static void AddDailyWin()
		{
			int wins = DailyWins + 1;
			PlayerPrefs.SetInt("blitz_daily_day", DailyBonus.DayNumber);
			PlayerPrefs.SetInt("blitz_daily", wins);
		}
	}
}
