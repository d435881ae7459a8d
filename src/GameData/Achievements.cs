using System;
using UnityEngine;

namespace GameData
{
	public enum AchievementType
	{
		Blitz,
		Legue,
		Tournament
	}

	/// <summary>
	/// One achievement: Progress toward Target, saved under "ach_" + Id and reported to Social.
	/// </summary>
	public class Achievement
	{
		public string Id;
		public AchievementType Type;
		public int Target;
		public int Progress;

		public Achievement(string id, AchievementType type, int target)
		{
			Id = id;
			Type = type;
			Target = target;
		}

		public bool Reached
		{
			get { return Progress >= Target; }
		}

		/// <summary>
		/// Progress is capped at Target; a reached achievement no longer changes.
		/// </summary>
		public void SetProgress(int value)
		{
			value = Math.Max(0, Math.Min(value, Target));
			if(Reached || value == Progress)
			{
				return;
			}
			Progress = value;
			Store();
		}

		public void Load()
		{
			Progress = Math.Max(0, Math.Min(PlayerPrefs.GetInt("ach_" + Id, 0), Target));
		}

		public void Report()
		{
			Social.ReportProgress(Id, 100.0 * Progress / Target, success =>
			{
				if(!success)
				{
					Debug.Log("#Achievement not reported: " + Id);
				}
			});
		}

		public void ResetAchievement()
		{
			Progress = 0;
			Store();
		}

		private void Store()
		{
			PlayerPrefs.SetInt("ach_" + Id, Progress);
			Report();
		}
	}

	/// <summary>
	/// Blitz items count wins in a row (a loss resets them), Legue items follow the wins needed
	/// for a league, Tournament is a tournament won.
	/// </summary>
	public static class Achievements
	{
		public static Achievement[] Items = Create();

		private static Achievement[] Create()
		{
			Achievement[] items = new Achievement[]
			{
				new Achievement("blitz_streak_1", AchievementType.Blitz, 1),
				new Achievement("blitz_streak_5", AchievementType.Blitz, 5),
				new Achievement("blitz_streak_10", AchievementType.Blitz, 10),
				new Achievement("league_15", AchievementType.Legue, Blitz.WinsForLeague(15)),
				new Achievement("league_10", AchievementType.Legue, Blitz.WinsForLeague(10)),
				new Achievement("league_5", AchievementType.Legue, Blitz.WinsForLeague(5)),
				new Achievement("tournament_win", AchievementType.Tournament, 1)
			};
			for(int i = 0; i < items.Length; i++)
			{
				items[i].Load();
			}
			return items;
		}

		public static int ReachedCount()
		{
			int count = 0;
			for(int i = 0; i < Items.Length; i++)
			{
				if(Items[i].Reached)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Raises the progress of every item of the type to at least value.
		/// </summary>
		public static void SetProgress(AchievementType type, int value)
		{
			for(int i = 0; i < Items.Length; i++)
			{
				if(Items[i].Type == type && value > Items[i].Progress)
				{
					Items[i].SetProgress(value);
				}
			}
			PlayerPrefs.Save();
		}

		public static void AddProgress(AchievementType type, int value)
		{
			for(int i = 0; i < Items.Length; i++)
			{
				if(Items[i].Type == type)
				{
					Items[i].SetProgress(Items[i].Progress + value);
				}
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A broken streak: items of the type not yet reached start again from 0.
		/// </summary>
		public static void SetFailed(AchievementType type)
		{
			for(int i = 0; i < Items.Length; i++)
			{
				if(Items[i].Type == type)
				{
					Items[i].SetProgress(0);
				}
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Reloads the saved progress and reports what was reached so far to the signed-in platform.
		/// </summary>
		public static void LoadAchievements()
		{
			for(int i = 0; i < Items.Length; i++)
			{
				Items[i].Load();
				if(Items[i].Progress > 0 && Social.localUser.authenticated)
				{
					Items[i].Report();
				}
			}
		}
	}
}
