/*
 * Each test starts a Game on a fresh data folder, drives it with host command lines and restarts,
 * then checks the static game data that a restart, the daily bonus, the tournament, the avatar
 * screen and the name generator leave behind. Server replies are awaited with short waits, and
 * every test ends by checking that the player loop logged no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using GameData;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DataTests
	{
		/// <summary>
		/// Builds a submit-progress request for the level keyed "1", with steps used for both steps
		/// and best; Progress(5, 0) sends {"1":{"steps":5,"best":5,"star":0}} under the current
		/// user's uid.
		/// </summary>
		static Dictionary<string, object> Progress(int steps, int star)
		{
			string p = "{\"1\":{\"steps\":" + steps + ",\"best\":" + steps + ",\"star\":" + star + "}}";
			return new Dictionary<string, object> { { "m", Server.M_SUBMIT_PROGRESS }, { "uid", Engine.User.UID }, { "uprogress", p } };
		}

		// Issue 4: a won level's steps and star survive a restart; a server reply never lowers them, a better one is taken, also at start.
		[Fact]
		public void ProgressSurvivesRestartAndServerKeepsBetter()
		{
			using (Game g = new Game())
			{
				g.Run(Game.TryLines());
				g.Restart();
				// Up, up, right solves the 3x3 level from the try lines in three steps, which is
				// why 3 and a star are expected after the restart.
				Assert.Contains("== Victory", g.Run("call PlayButton.OnClick", "call 0_0.OnClick", "swipe 0 100", "swipe 0 100", "swipe 100 0"));
				g.Restart();
				Level level = GameData.Game.Stages[0].Levels[0];
				Assert.Equal(3, level.Steps);
				Assert.True(level.Star);
				Assert.Contains("0_0: level 1, open, star", g.Run("call PlayButton.OnClick"));
				// Five steps with no star is worse than the stored 3 with a star, so the fetch
				// that follows must leave both unchanged.
				HttpRequestMaster.Request("worse", Progress(5, 0), null);
				g.Run("wait 0.1");
				Server.GetProgress();
				g.Run("wait 0.1");
				Assert.Equal(3, level.Steps);
				Assert.Equal(3, level.BestSteps);
				Assert.True(level.Star);
				HttpRequestMaster.Request("better", Progress(2, 1), null);
				Server.GetProgress();
				g.Run("wait 0.1");
				Assert.Equal(2, level.Steps);
				// Clearing the saved prefs means the 2 steps seen after this restart can only come
				// from the server's progress at start.
				PlayerPrefs.DeleteKey(GameData.Game.PrefsKey);
				PlayerPrefs.Save();
				g.Restart();
				Assert.Equal(2, GameData.Game.Stages[0].Levels[0].Steps);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 4: the daily bonus counts consecutive days, starts again after a gap, pays once a day.
		[Fact]
		public void DailyBonusCountsDays()
		{
			// Captured once so that the one-day and three-day offsets are measured from the same
			// moment.
			DateTime day = DateTime.Now;
			using (Game g = new Game())
			{
				try
				{
					Assert.Contains("== MainScreen | fish 20", g.Run("call CollectButton.OnClick"));
					UI.ShowScreen("DailyBonusScreen");
					Assert.Contains("fish 20", g.Run("call CollectButton.OnClick"));
					DailyBonus.Now = () => day.AddDays(1);
					g.Restart();
					Assert.Contains("DailyBonusScreen", g.Host.Startup);
					Assert.Equal(2, DailyBonus.CountDay);
					Assert.Contains("fish 40", g.Run("call CollectButton.OnClick"));
					// Three days from the start is two days after the last collection, a gap, so
					// the count falls back to 1 and nothing is collected yet.
					DailyBonus.Now = () => day.AddDays(3);
					g.Restart();
					Assert.Equal(1, DailyBonus.CountDay);
					Assert.False(DailyBonus.Collected);
					Assert.Empty(PlayerLoop.Errors);
				}
				finally
				{
					// The clock hook is static, so it is reset here even when an assertion fails.
					DailyBonus.Now = () => DateTime.Now;
				}
			}
		}

		// Issue 4: the tournament score has the blitz end screen's terms; a lower round does not replace a stored better score.
		[Fact]
		public void TournamentScoreTermsAndBetterScoreKept()
		{
			using (Game g = new Game())
			{
				Server.SubmitScore(50000);
				Tournament.StartNewTournament();
				g.Run("call CollectButton.OnClick", "call OnlineButton.OnClick", "call TournamentButton.OnClick", "call TourPlay.OnClick");
				Assert.Equal(Tournament.Id, Tournament.TournamentId);
				// Index 2 is the last round, so solving it ends on the challenge end screen.
				Tournament.ChalangeIndex = 2;
				int track = Tournament.UpdateTrack;
				Assert.Contains("== EndChalangeScreen", g.Solve());
				// An unchanged track counter shows this round's lower score did not replace the
				// stored 50000.
				Assert.Equal(track, Tournament.UpdateTrack);
				Server.GetTop();
				g.Run("wait 0.1");
				Assert.Equal(50000, Tournament.Score);

				Battle bt = Battle.Instance;
				bt.StartLevelTime = Time.time - 12.34f;
				bt.TargetStep = 10;
				bt.Player.Step = 8;
				bt.RestartCount = 3;
				bt.BackwardCount = 4;
				UI.ShowScreen("BlizEndScreen");
				// The 2 is TargetStep 10 minus Step 8; the 3 and 4 match the restart and backward
				// counts set above.
				int score = Tournament.CalculateScore(Time.time - bt.StartLevelTime, 2, 3, 4);
				Assert.EndsWith(": " + score, GameHost.Find("P1Score").GetComponent<UILabel>().text);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 4: a chosen avatar is saved and shown selected after a restart; a locked one is refused.
		[Fact]
		public void AvatarChoiceSurvivesRestart()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick", "call AvatarsButton.OnClick", "call AvatarItem#1.OnClick");
				g.Restart();
				Assert.Equal(1, Engine.User.Avatar.Id);
				Assert.Contains("AvatarItem#1/Desc: FOXY / Selected", g.Run("call AvatarsButton.OnClick"));
				// Avatar 3 is locked, so the click leaves the chosen avatar at 1.
				string screen = g.Run("call AvatarItem#3.OnClick");
				Assert.Equal(1, Engine.User.Avatar.Id);
				Assert.Contains("AvatarItem#3/Locked", screen);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 4: generated names are new: mostly distinct and never one of the samples.
		[Fact]
		public void GeneratedNamesAreNew()
		{
			// The sample names are a private static field, read by reflection.
			string[] samples = (string[])typeof(MarkovNameGenerator).GetField("DefaultSamples", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			MarkovNameGenerator gen = MarkovNameGenerator.CreateDefault();
			List<string> names = Enumerable.Range(0, 20).Select(i => gen.GetNextName()).ToList();
			// At least 15 of 20 names must differ; the message lists them on failure.
			Assert.True(names.Distinct().Count() >= 15, string.Join(",", names));
			Assert.DoesNotContain(names, n => samples.Contains(n, StringComparer.OrdinalIgnoreCase));
		}
	}
}
