using System;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// Daily reward calendar: CountDay counts consecutive days of collection (1..MaxDay, then a
	/// new cycle from 1); a missed day starts again at 1. Saved under "daily_last" (day number of
	/// the last collection) and "daily_count" (its CountDay).
	/// </summary>
	public static class DailyBonus
	{
		private const int MaxDay = 10;
		private const int FishPerDay = 10;

		/// <summary>
		/// The clock of every daily rule (bonus, tournament, daily wins); tests may replace it.
		/// </summary>
		public static Func<DateTime> Now = () => DateTime.Now;

		public static int CountDay = 1;
		public static bool Collected;

		/// <summary>
		/// Whole days since 2000-01-01 of the clock's date.
		/// </summary>
		public static int DayNumber
		{
			get { return (int)(Now().Date - new DateTime(2000, 1, 1)).TotalDays; }
		}

		public static int Prize(int day)
		{
			return day * FishPerDay;
		}

		public static void Load()
		{
			int today = DayNumber;
			int last = PlayerPrefs.GetInt("daily_last", int.MinValue);
			int count = PlayerPrefs.GetInt("daily_count", 0);

			Collected = last == today;
			if(Collected)
			{
				CountDay = Mathf.Max(count, 1);
			}
			else if(last == today - 1)
			{
				CountDay = count % MaxDay + 1;
			}
			else
			{
				CountDay = 1;
			}
		}

		public static void Collect()
		{
			if(Collected)
			{
				return;
			}

			Engine.Fish.Value += Prize(CountDay);
			Collected = true;
			PlayerPrefs.SetInt("daily_last", DayNumber);
			PlayerPrefs.SetInt("daily_count", CountDay);
			PlayerPrefs.Save();
		}
	}
}
