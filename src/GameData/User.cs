using System;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// The local player: identity, avatar and lifetime counters, kept in PlayerPrefs under "user_*".
	/// </summary>
	public class User
	{
		public string Name = "Player";
		public string UID = string.Empty;
		public Avatar Avatar = Avatars.items[0];
		public string[] Friends = new string[0];
		public int Wins;
		public int Lose;
		public int ResetCount;
		public int HelpCount;

		public int Achivements
		{
			get { return Achievements.ReachedCount(); }
		}

		/// <summary>
		/// A blitz win: counts in the lifetime wins (Blitz.Wins) and in today's Blitz.DailyWins.
		/// </summary>
		public void AddWin()
		{
			Wins++;
			Blitz.AddDailyWin();
		}

		public void Load()
		{
			Name = PlayerPrefs.GetString("user_name", Name);
			UID = PlayerPrefs.GetString("user_uid", UID);
			int avatar = PlayerPrefs.GetInt("user_avatar", 0);
			Avatar = Avatars.items[avatar >= 0 && avatar < Avatars.items.Length ? avatar : 0];
			Wins = PlayerPrefs.GetInt("user_wins", 0);
			Lose = PlayerPrefs.GetInt("user_lose", 0);
			ResetCount = PlayerPrefs.GetInt("user_reset", 0);
			HelpCount = PlayerPrefs.GetInt("user_help", 0);
		}

		public void Save()
		{
			PlayerPrefs.SetString("user_name", Name);
			PlayerPrefs.SetString("user_uid", UID);
			PlayerPrefs.SetInt("user_avatar", Avatar.Id);
			PlayerPrefs.SetInt("user_wins", Wins);
			PlayerPrefs.SetInt("user_lose", Lose);
			PlayerPrefs.SetInt("user_reset", ResetCount);
			PlayerPrefs.SetInt("user_help", HelpCount);
			PlayerPrefs.Save();
		}
	}
}
