/*
 * One blitz leaderboard row; Blitz.World, Daily and League hold arrays of these.
 */
using System;

namespace GameData
{
	public class BlitzUser
	{
		public string Id;
		public string Name;
		public int Wins;
		public int DailyWins;
		public int League;
		public Avatar Avatar;
	}
}
