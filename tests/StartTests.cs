/*
 * Drives the game through text commands and checks the rendered screen text, the host log and
 * static game state, restarting on the same data folder to see what was saved. Each test opens a
 * Game on a fresh folder and usually collects the daily bonus first to reach the main screen. Each
 * test also checks PlayerLoop.Errors before every restart and at its end. EditorLevel builds the
 * command list for one small editor level. Post and B64 place records on the server directly, so
 * the next Restart loads them as another player's data.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		/// <summary>
		/// Only builds the commands; the caller runs them. They open the stage folder, create and
		/// name a subfolder, enter it, draw a 3x3 level, record two swipes, save it, mark it for
		/// build and return to the editor home. The caller must pass item, the listing name the new
		/// folder appears under; it is not derived from folder here.
		/// </summary>
		internal static string[] EditorLevel(string stage, string folder, string item)
		{
			return new[] { "call \"" + stage + "\".OnClick", "call NewFolder.OnClick", "set FolderName " + folder, "call SaveFolder.OnClick",
				"call \"" + item + "\".OnClick", "call EditorScreen.NewLevel 3 3 false Two", "tap 0 0", "call StartButton.OnClick", "swipe 0 0",
				"swipe 0 100", "call SaveButton.OnClick", "set ToBuild true", "call SavePrefs.OnClick", "call CancelButton.OnClick", "call EditorHome.OnClick" };
		}

		/// <summary>
		/// Asserts the finishing session logged no errors before the same folder is started again,
		/// so a failure points at the session that caused it.
		/// </summary>
		static void Restart(Game g)
		{
			Assert.Empty(PlayerLoop.Errors);
			g.Restart();
		}

		/// <summary>
		/// Takes name, value pairs in order: ("m", "X", "uid", "a") sends m=X and uid=a. An odd
		/// count makes f[i + 1] run past the array. The assertion only requires that the request
		/// reported no error.
		/// </summary>
		static void Post(params string[] f)
		{
			WWWForm form = new WWWForm();
			for (int i = 0; i < f.Length; i += 2) form.AddField(f[i], f[i + 1]);
			Assert.Null(new WWW(HttpRequestMaster.Url, form).error);
		}

		/// <summary>
		/// Names go to the server as Base64 of their UTF-8 bytes, as the uname fields below show;
		/// "Bob" becomes "Qm9i".
		/// </summary>
		static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

		[Fact] // Issue 6 / job 1: daily bonus until collected, then try.txt's level won by swipes after a restart, star on the map.
		public void StartBonusThenTryLevelWonBySwipes()
		{
			using (Game g = new Game())
			{
				// A first start opens on the bonus screen holding 10 fish, and collecting the
				// bonus brings the main screen with 20.
				Assert.StartsWith("== DailyBonusScreen | fish 10", g.Host.Startup);
				Assert.Contains("Day1/Prize: 10[F]", g.Host.Startup);
				Assert.StartsWith("== MainScreen | fish 20", g.Run("call CollectButton.OnClick"));
				g.Run(Game.TryLines());
				// Levels marked for build are loaded at start, so the try.txt level only appears
				// on the stage map after this restart.
				Restart(g);
				Assert.StartsWith("== MainScreen | fish 20", g.Host.Startup);
				Assert.Contains("0_0: level 1, open\n", g.Run("call PlayButton.OnClick"));
				Assert.StartsWith("== GameScreen", g.Run("call 0_0.OnClick"));
				// The level's recorded moves are up, up, right; the third swipe ends on the
				// victory screen.
				Assert.StartsWith("== Victory", g.Run("swipe 0 100", "swipe 0 100", "swipe 100 0"));
				string map = g.Run("call StagesButton.OnClick");
				Assert.Contains("0_0: level 1, open, star", map);
				Assert.Contains("Stars: 1", map);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 2 / issue 9: LangScreen restores the saved language; a toggle saves it and the labels follow.
		public void LanguageSwitchedSavedAndRestored()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				Assert.Contains("English [on]\n  Russian [off]", g.Run("call LangButton.OnClick"));
				Assert.Contains("English [off]", g.Run("set Russian true"));
				Assert.Contains("StageTitle: Этап 1", g.Run("call LangBack.OnClick", "call PlayButton.OnClick"));
				// The in-memory language is set back to English before restarting. The Russian
				// labels afterwards therefore show that the saved choice is read at start.
				Localization.language = "English";
				Restart(g);
				// The player holds 20 fish and the message asks for 80 more, which matches the
				// 100-fish tournament entry checked in TournamentFishEntryAndTop.
				Assert.Contains("NotEnoughFish: Не хватает рыбы! Нужно ещё 80[F]", g.Run("call OnlineButton.OnClick"));
				Assert.Contains("English [off]\n  Russian [on]", g.Run("call OnlineBack.OnClick", "call LangButton.OnClick"));
				g.Run("set English true");
				Assert.Contains("StageTitle: Stage 1", g.Run("call LangBack.OnClick", "call PlayButton.OnClick"));
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 3: sound, music and ads toggles saved and applied to the audio sources; the no-ads window.
		public void SettingsSavedAppliedAndNoAdsWindow()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				Assert.Contains("Sound [on]\n  Music [on]\n  Ads [on]", g.Run("call SettingsButton.OnClick"));
				g.Run("set Music false");
				// Turning off music mutes only the music source; the effects source follows the
				// separate Sound toggle.
				Assert.True(ASound.Current.MusicSource.mute);
				Assert.False(ASound.Current.EffectSource.mute);
				g.Run("set Sound false", "set Ads false");
				Assert.True(ASound.Current.EffectSource.mute);
				Restart(g);
				// Both mutes are restored from saved settings when the game starts again.
				Assert.True(ASound.Current.MusicSource.mute && ASound.Current.EffectSource.mute);
				Assert.Contains("Sound [off]\n  Music [off]\n  Ads [off]", g.Run("call SettingsButton.OnClick"));
				g.Run("set Music true");
				Assert.False(ASound.Current.MusicSource.mute);
				Assert.Contains("-- FullProposelWindow", g.Run("call NoAdsButton.OnClick"));
				// Confirming closes the window and opens the store link asserted on the next line.
				Assert.DoesNotContain("-- FullProposelWindow", g.Run("call FullOk.OnClick"));
				Assert.Contains("OpenURL: market://details?id=org.example.tiles.full", g.Host.Log);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 4, issue 16: five stages from the server (a missing stage folder gives an empty stage), tiles open in turn, paging by swipe, star gate, free build's more-levels link.
		public void StageMapOpensTilesInTurnPagesAndGates()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				g.Run(Game.TryLines());
				g.Run("call CancelButton.OnClick", "call EditorHome.OnClick");
				g.Run(EditorLevel("dir_Stage 11", "LEVEL 02", "dir_LEVEL 027"));
				g.Run(EditorLevel("dir_Stage 22", "LEVEL 01", "dir_LEVEL 018"));
				// Besides the try.txt level, this adds a second level in the first stage and one
				// in the second. It then deletes the folder listed as dir_Stage 33, so after
				// restart five stages load and the third has no levels.
				g.Run("call EditorButton.OnClick", "call \"dir_Stage 33\".OnPress true", "call DeleteFolder.OnClick");
				Restart(g);
				Assert.Equal(5, GameData.Game.Stages.Length);
				Assert.Empty(GameData.Game.Stages[2].Levels);
				string s = g.Run("call PlayButton.OnClick");
				Assert.Contains("0_0: level 1, open\n  0_1: level 2, closed\n", s);
				// Tapping a closed tile leaves the player on the stage screen.
				Assert.StartsWith("== StageScreen", g.Run("call 0_1.OnClick"));
				// Winning level 1 is what opens tile 0_1.
				g.Run("call 0_0.OnClick", "swipe 0 100", "swipe 0 100", "swipe 100 0");
				Assert.Contains("0_1: level 2, open\n", g.Run("call StagesButton.OnClick"));
				s = g.Run("swipe -150 0");
				Assert.Contains("StageTitle: Stage 2", s);
				// The second stage is gated: with 1 star against 25 needed, its page shows the
				// counters and no level tiles.
				Assert.Contains("PopupStars: 1\n  Popup/PopupMaxStars: 25", s);
				Assert.DoesNotContain(": level", s);
				Assert.Contains("StageTitle: Stage 1", g.Run("swipe 150 0"));
				// Three more pages lead to stage 4 and the next swipe to stage 5. A further swipe
				// stays on stage 5 because it is the last page, and only that page carries
				// MoreLevels.
				g.Run("swipe -150 0", "swipe -150 0", "swipe -150 0");
				s = g.Run("swipe -150 0");
				Assert.Contains("StageTitle: Stage 5", s);
				Assert.Contains("MoreLevels", s);
				Assert.Contains("StageTitle: Stage 5", g.Run("swipe -150 0"));
				g.Run("call MoreLevels.OnClick");
				Assert.Contains("OpenURL: market://details?id=org.example.tiles.full", g.Host.Log);
				Assert.DoesNotContain("MoreLevels", g.Run("swipe 150 0"));
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 8: blitz start with a made-up rival, a match played to the end screen, reward, wins, score submitted, achievements.
		public void BlitzMatchPlayedToEndScreen()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick", "call OnlineButton.OnClick");
				Social.ReportedProgress.Clear();
				// A fixed seed makes the made-up rival and the match results repeat from run to
				// run.
				UnityEngine.Random.InitState(7);
				string s = g.Run("call BlizButton.OnClick");
				Assert.StartsWith("== BlizStartScreen", s);
				string rival = Regex.Match(s, "P2Name: (.+)").Groups[1].Value;
				Assert.NotEqual("", rival);
				// The rival must get a generated name, not the default player name.
				Assert.NotEqual("Player", rival);
				Assert.StartsWith("== GameScreen", g.Run("wait 2"));
				s = g.Solve();
				// Matches can be lost, so up to five more are played until the first win. Each
				// loss must land on the end screen before the next match starts.
				for (int i = 0; i < 5 && Engine.User.Wins == 0; i++)
				{
					Assert.StartsWith("== BlizEndScreen", s);
					g.Run("call BlizEndOk.OnClick", "call BlizButton.OnClick", "wait 2");
					s = g.Solve();
				}
				Assert.Equal(1, Engine.User.Wins);
				// The expected fish is 40 plus 10 per lost match: no loss gives 40, two losses
				// give 60.
				Assert.StartsWith("== BlizEndScreen | fish " + (40 + 10 * Engine.User.Lose), s);
				Assert.Contains("P1Price: 20[F]", s);
				Assert.Contains(GameData.Blitz.World, u => u.Id == Engine.User.UID && u.Wins == 1);
				// The first blitz win reports the streak achievement as fully complete (100).
				Assert.Equal(100, Social.ReportedProgress["blitz_streak_1"]);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 9: online screen (fish, countdown, winner), fish by video, entry for 100 fish or the not-enough window, the top.
		public void TournamentFishEntryAndTop()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				// The record uses the current tournament's id, so after the restart the rival's
				// 5000 counts as the leading score.
				Post("m", "M_SUBMIT_SCORE", "tid", GameData.Tournament.Id.ToString(), "uid", "rival", "uname", B64("Rival"), "uavatar", "2", "uscore", "5000", "friends", "[]");
				Restart(g);
				string s = g.Run("call OnlineButton.OnClick");
				Assert.Contains("WinnerName: Rival", s);
				Assert.Matches(@"TourTime: \d+:\d\d:\d\d", s);
				Assert.Contains("CurrentFish: 20", s);
				Assert.Contains("-- FishProposelWindow", g.Run("call AddFishButton.OnClick"));
				// The video offer adds 70 fish: 20 becomes 90.
				Assert.StartsWith("== OnlineScreen | fish 90", g.Run("call FishOk.OnClick"));
				s = g.Run("call TournamentButton.OnClick");
				Assert.StartsWith("== OnlineScreen | fish 90", s);
				Assert.Contains("-- NotEnoughFishWindow", s);
				// 90 fish is below the 100-fish entry, so access stays closed and the not-enough
				// window opens.
				Assert.False(GameData.Tournament.Access);
				Assert.Contains("-- FishProposelWindow", g.Run("call NotEnoughFishOk.OnClick"));
				// A second video brings 160 fish. Entering then costs 100, leaving the 60 checked
				// next.
				g.Run("call FishOk.OnClick");
				s = g.Run("call TournamentButton.OnClick");
				Assert.StartsWith("== TournamentTopScreen | fish 60", s);
				Assert.True(GameData.Tournament.Access);
				Assert.Contains("000/Name: Rival\n  000/Score: 5000", s);
				g.Run("call TourBack.OnClick");
				// Once access is granted, reopening the top charges nothing; fish stay at 60.
				Assert.StartsWith("== TournamentTopScreen | fish 60", g.Run("call TournamentButton.OnClick"));
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 10, issue 16: world, daily and league tabs show the server's blitz lists, asked for when none has come yet.
		public void LeaderboardTabsShowServerLists()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				Post("m", "M_SUBMIT_BLITZ_SCORE", "uid", "ann", "uname", B64("Ann"), "uavatar", "1", "uwins", "7", "udailywins", "3", "uleague", "20");
				Post("m", "M_SUBMIT_BLITZ_SCORE", "uid", "bob", "uname", B64("Bob"), "uavatar", "2", "uwins", "12", "udailywins", "1", "uleague", "19");
				Restart(g);
				string s = g.Run("call TopButton.OnClick");
				// The world tab ranks by total wins (Bob 12, Ann 7), while the daily tab ranks by
				// daily wins (Ann 3, Bob 1).
				Assert.Contains("Top1/Name: Bob\n  Top1/Score: 12", s);
				Assert.Contains("Top2/Name: Ann\n  Top2/Score: 7", s);
				Assert.Contains("UserScore/Score: 0", s);
				s = g.Run("set DailyTab true");
				Assert.Contains("Top1/Name: Ann\n  Top1/Score: 3", s);
				Assert.Contains("Top2/Name: Bob\n  Top2/Score: 1", s);
				s = g.Run("set LeagueTab true");
				// The league tab lists only Ann, with her total wins.
				Assert.Contains("Top1/Name: Ann\n  Top1/Score: 7", s);
				Assert.DoesNotContain("Top2", s);
				// Resetting the update tracker and emptying the world list makes reopening the top
				// ask the server again; Bob reappearing shows the list was fetched again.
				GameData.Tournament.UpdateTrack = 0;
				GameData.Blitz.World = new GameData.BlitzUser[0];
				g.Run("call TopBack.OnClick", "call TopButton.OnClick");
				Assert.Contains(GameData.Blitz.World, u => u.Name == "Bob" && u.Wins == 12);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 11: the avatar list shows the selected, the available and the locked avatars with their conditions.
		public void AvatarListShowsSelectedAvailableAndLocked()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				string s = g.Run("call AvatarsButton.OnClick");
				// With no choice made, the first avatar is the selected one. Locked entries state
				// the blitz wins they need.
				Assert.Contains("AvatarItem#0/Desc: KITTY / Selected\n  AvatarItem#0/Selected\n", s);
				Assert.Contains("AvatarItem#1/Desc: FOXY / Available\n  AvatarItem#2", s);
				Assert.Contains("AvatarItem#3/Desc: BRUIN / Blitz wins needed: 10\n  AvatarItem#3/Locked", s);
				Assert.Contains("AvatarItem#7/Desc: DRAKE / Blitz wins needed: 50\n  AvatarItem#7/Locked", s);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 12, issues 11 and 16: folders, level viewer (ratings, on the grid's scale too, rename alone, clone, remove), sorting, moving, a mirrored level saved.
		public void EditorFoldersViewerSortingAndMove()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				g.Run(Game.TryLines());
				g.Run("call CancelButton.OnClick", "call EditorHome.OnClick", "call \"dir_Stage 11\".OnClick");
				string s = g.Run("call \"dir_LEVEL 016\".OnPress true");
				Assert.Contains("-- EditorFolderViewer\n  SaveFolder\n  DeleteFolder\n  CancelFolder\n  FolderName: LEVEL 01", s);
				// Renaming changes the folder's listing name, so later commands must use dir_LEVEL
				// 056.
				Assert.Contains("dir_LEVEL 056/Name: LEVEL 05", g.Run("set FolderName LEVEL 05", "call SaveFolder.OnClick"));
				// Two steps on the stars control and one on complexity give the 2 and 1 checked
				// below.
				g.Run("call \"dir_LEVEL 056\".OnClick", "call \"lvl_First steps1\".OnClick", "call Ustars.OnNext", "call Ustars.OnNext", "call Ucomplexity.OnNext");
				s = g.Run("set LevelName Easy", "call SavePrefs.OnClick");
				// The typed name Easy is stored and shown as EASY.
				Assert.Contains("lvl_First steps1/Name: EASY\n  lvl_First steps1/Stars: 2\n  lvl_First steps1/Complexity: 1", s);
				Assert.Contains("Stars: 2.0\n  Complexity: 1.0\n  Ustars/Label: 2\n  Ucomplexity/Label: 1", s);
				Assert.Contains("Path: Stage 1 / LEVEL 05", s);
				// The clone gets the next numbered name and starts with 0 stars.
				Assert.Contains("lvl_Easy2/Stars: 0", g.Run("call CloneButton.OnClick"));
				s = g.Run("call SortFun.OnClick");
				// Each SortFun click reverses the order of the two levels.
				Assert.True(s.IndexOf("lvl_Easy2/Name") < s.IndexOf("lvl_Easy1/Name"), s);
				s = g.Run("call SortFun.OnClick");
				Assert.True(s.IndexOf("lvl_Easy1/Name") < s.IndexOf("lvl_Easy2/Name"), s);
				Assert.DoesNotContain("lvl_Easy2", g.Run("call lvl_Easy2.OnClick", "call RemoveButton.OnClick"));
				g.Run("set lvl_Easy1 true", "call MoveButton.OnClick", "call \"dir_Stage 22\".OnClick", "call PasteButton.OnClick");
				// The moved level has already left, so deleting the LEVEL 05 folder loses nothing;
				// that level is still found under the second stage below.
				g.Run("call \"dir_Stage 11\".OnClick", "call \"dir_LEVEL 056\".OnPress true", "call DeleteFolder.OnClick");
				Assert.DoesNotContain("LEVEL 05", g.Run("call EditorBack.OnClick", "call EditorButton.OnClick", "call \"dir_Stage 11\".OnClick"));
				s = g.Run("call dir_0.OnClick", "call \"dir_Stage 22\".OnClick");
				Assert.Contains("lvl_Easy1/Name: EASY\n  lvl_Easy1/Stars: 2", s);
				Assert.Contains("lvl_Easy1/Name: PLAIN", g.Run("call lvl_Easy1.OnClick", "set LevelName Plain", "call SavePrefs.OnClick"));
				// Five more steps from 2 stars give 7, so moving and renaming kept the earlier
				// rating.
				s = g.Run("call Ustars.OnNext", "call Ustars.OnNext", "call Ustars.OnNext", "call Ustars.OnNext", "call Ustars.OnNext", "call SavePrefs.OnClick");
				Assert.Contains("lvl_Easy1/Stars: 7\n", s);
				g.Run("call CancelButton.OnClick", "call EditorScreen.NewLevel 3 3 true Bump", "tap 0 0", "call StartButton.OnClick", "tap 0 2",
					"call ReverseButton.OnClick", "swipe 0 0", "swipe 100 0", "call SaveButton.OnClick");
				Restart(g);
				s = g.Run("call EditorButton.OnClick", "call \"dir_Stage 22\".OnClick", "call lvl_Bump3.OnClick");
				// The mirrored Bump level is reopened after a restart and still reports its 3x3
				// size.
				Assert.Contains("Size: SIZE: 3 x 3", s);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		[Fact] // Job 13: rate prompt on the third start, its answers and store link; link button, achievements window and reset.
		public void RatePromptLinksAndAchievements()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				// After this restart the game is on its second start, and solving a level shows no
				// rate prompt.
				Restart(g);
				g.Run("call RandomButton.OnClick", "call StartBattleGenerate.OnClick");
				string s = g.Solve();
				Assert.StartsWith("== LevelScreen", s);
				Assert.DoesNotContain("RateProposelWindow", s);
				Restart(g);
				g.Run("call RandomButton.OnClick", "call StartBattleGenerate.OnClick");
				// On the third start the prompt appears after a solved level.
				Assert.Contains("-- RateProposelWindow", g.Solve());
				Assert.DoesNotContain("RateProposelWindow", g.Run("call RateLater.OnClick"));
				// Choosing Later saves the value 3, and within the same session no further prompt
				// follows.
				Assert.Equal(3, PlayerPrefs.GetInt("rate"));
				g.Run("call StartBattleGenerate.OnClick");
				s = g.Solve();
				Assert.StartsWith("== LevelScreen", s);
				Assert.DoesNotContain("RateProposelWindow", s);
				g.Run("call Engine.OnRateNo");
				// Answering no saves -1, and rating opens the store and saves -2.
				Assert.Equal(-1, PlayerPrefs.GetInt("rate"));
				g.Run("call Engine.OnRateApp");
				Assert.Contains("OpenURL: market://details?id=org.example.tiles\n", g.Host.Log);
				Assert.Equal(-2, PlayerPrefs.GetInt("rate"));
				g.Run("call LevelBack.OnClick", "call SiteButton.OnClick");
				Assert.Contains("Analytics: event Social/Site", g.Host.Log);
				Assert.Contains("OpenURL: https://example.org/", g.Host.Log);
				g.Run("call AchievementsButton.OnClick");
				Assert.Contains("Social: achievements UI", g.Host.Log);
				// Progress is added first so that the reset has something to clear. The zeros must
				// hold both in memory and after a restart.
				GameData.Achievements.AddProgress(GameData.AchievementType.Blitz, 1);
				g.Run("call Engine.ResetAchievements");
				Assert.All(GameData.Achievements.Items, a => Assert.Equal(0, a.Progress));
				Assert.Equal(0, Social.ReportedProgress["blitz_streak_1"]);
				Restart(g);
				Assert.Equal(0, GameData.Achievements.Items[0].Progress);
				Assert.Empty(PlayerLoop.Errors);
			}
		}
	}
}
