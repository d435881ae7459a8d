/*
 * One tournament leaderboard row; Tournament.World and Friends hold arrays of these.
 */
using System;

namespace GameData
{
	public class TournamentUser
	{
		public string Id;
		public string Name;
		public int Score;
		public Avatar Avatar;
	}
}
