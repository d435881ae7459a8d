using System;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// The daily tournament: Id is today's date (yyyyMMdd), entry (Access) is bought for that Id
	/// and saved under "tour_access"; TournamentId is the tournament the server holds our score for.
	/// </summary>
	public static class Tournament
	{
		/// <summary>
		/// The winner's prize shown on the end screen: PrizeFactor times the entry fee.
		/// </summary>
		private const int PrizeFactor = 10;

		public static int Attempt;
		public static int Score;
		public static int Place;
		public static int TournamentId;
		public static int UpdateTrack;

		public static string WinnerId = string.Empty;
		public static string WinnerName = "-";
		public static Avatar WinnerAvatar = Avatars.items[0];

		public static TournamentUser[] World = new TournamentUser[0];
		public static TournamentUser[] Friends = new TournamentUser[0];

		public static int ChalangeIndex;
		public static int ChalangeScore;
		public static float ChalangeTime;
		public static int ChalangeRestarts;
		public static int ChalangeBackMoves;

		public static int Id
		{
			get
			{
				DateTime now = DailyBonus.Now();
				return now.Year * 10000 + now.Month * 100 + now.Day;
			}
		}

		public static float TimeLeft
		{
			get
			{
				DateTime now = DailyBonus.Now();
				return (float)(now.Date.AddDays(1) - now).TotalSeconds;
			}
		}

		public static bool Access
		{
			get { return PlayerPrefs.GetInt("tour_access", 0) == Id; }
			set { PlayerPrefs.SetInt("tour_access", value ? Id : 0); }
		}

		public static int Price
		{
			get { return TourScreen.TourPrice * PrizeFactor; }
		}

		public static bool IsWinner
		{
			get { return !string.IsNullOrEmpty(WinnerId) && WinnerId == Engine.User.UID; }
		}

		public static string PlaceTostring()
		{
			return Place > 0 ? Place.ToString() : "-";
		}

		public static void StartNewTournament()
		{
			Access = true;
			PlayerPrefs.Save();
			Attempt = 0;
		}

		/// <summary>
		/// Clears the three-round challenge counters before a run; Attempt counts the runs.
		/// </summary>
		public static void ResetChalange()
		{
			Attempt++;
			ChalangeIndex = 0;
			ChalangeScore = 0;
			ChalangeTime = 0f;
			ChalangeRestarts = 0;
			ChalangeBackMoves = 0;
		}

		/// <summary>
		/// One round's score with the terms of the blitz end screen: time in hundredths of a second.
		/// </summary>
		public static int CalculateScore(float time, int stepDelta, int restarts, int backMoves)
		{
			int hundredths = (int)(time * 100f);
			int score = stepDelta * 300 + 1000;
			score += 3000 - hundredths;
			score += 3000 - restarts * 100;
			score += 3000 - backMoves * 20;
			return score;
		}
	}
}
