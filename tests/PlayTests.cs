using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayTests
	{
		const string R = "swipe 100 0", L = "swipe -100 0", U = "swipe 0 100", D = "swipe 0 -100";

		static Battle B { get { return Battle.Instance; } }
		static int[] Colors() { return B.Boxes.Select(x => x.ColorIndex).ToArray(); }
		static bool Solved() { return B.Boxes.All(x => x.ColorIndex == B.FinalColorIndex); }
		static bool On(string name) { return GameHost.Find(name).activeInHierarchy; }

		static void Load(Game g, int size, int[] colors, int[] moves, int globalId, params int[] path)
		{
			Battle.ResetGameParams();
			LevelData.Selected = null;
			Battle.Level = new GameData.Level { GlobalId = globalId, Width = size, Height = size, Colors = colors, MoveBoxes = moves, StartBox = 0, Path = path };
			Battle.LoadMode = true;
			UI.ShowScreen("GameScreen");
			g.Run("wait 1");
		}

		static void Simple(Game g, int globalId = 0, params int[] path)
		{
			Load(g, 3, new[] { 0, 2, 2, 0, 0, 2, 0, 0, 0 }, new int[0], globalId, path.Length > 0 ? path : new[] { 1, 2, 5 });
		}

		// Issue 2: the engine stand-in drives the scene into the board Battle builds for a random puzzle.
		[Fact]
		public void RandomPuzzleBoardIsBuiltAndShown()
		{
			using (Game g = new Game())
			{
				string s = g.Run("call CollectButton.OnClick", "call RandomButton.OnClick", "call StartBattleGenerate.OnClick", "wait 1");
				Assert.Contains("board 3x3", s);
				Assert.Equal(9, B.Boxes.Length);
				Assert.Same(B.Player.StartLevelBox, B.Player.CurrentBox);
				Assert.Equal(B.Player.StartLevelBox.transform.localPosition, B.Player.transform.localPosition);
				Assert.True(B.Player.gameObject.activeInHierarchy);
				Assert.False(Solved());
				Assert.NotEmpty(B.LevelPath);
				Assert.Equal(B.LevelPath.Count, B.TargetStep);
				Assert.All(B.Boxes, x => Assert.Equal(B.Colors[x.ColorIndex], x.Sprite.color));
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 3, job 7: a board of every difficulty band is solved by hint playback of its recorded path.
		[Fact]
		public void EveryBandIsSolvedByItsPath()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick", "call RandomButton.OnClick");
				foreach (float band in new[] { 1f, 1.5f, 2f, 3f })
				{
					g.Run("call StartBattleGenerate.OnClick");
					Assert.Equal(band, Battle.Complexity);
					Assert.Equal(band > 2, B.Reverse);
					Assert.Equal(band >= 2, B.Boxes.Any(x => x.MoveBox != 0));
					Assert.False(Solved());
					B.PlayPath();
					Assert.True(B.IsPlayPath);
					bool solved = false;
					for (int i = 0; i < 5000 && B.IsPlayPath; i++)
					{
						PlayerLoop.Step();
						solved |= Solved();
					}
					Assert.True(solved, "band " + band);
					g.Run("call HomeButton.OnClick", "call ComplexityControl.Next");
				}
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 3: a swipe back onto the tile just left is refused and shown as a locked back move.
		[Fact]
		public void SwipeBackIsRefused()
		{
			using (Game g = new Game())
			{
				Simple(g);
				g.Run(R, L);
				Assert.Equal(1, B.Player.Step);
				Assert.Same(B.Get(1, 0), B.Player.CurrentBox);
				Assert.Equal(B.Get(0, 0).transform.localPosition, BattleInput.Instance.BackLocked.transform.localPosition);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 3: undo takes back an arrow carry-on and a warp jump with their colours and steps.
		[Fact]
		public void UndoRestoresArrowAndWarpMoves()
		{
			using (Game g = new Game())
			{
				Load(g, 3, Enumerable.Repeat(1, 9).ToArray(), new[] { 0, 1, 0, 0, 0, 6, 0, 6, 0 }, 0, 1, 2, 5, 7);
				int[] start = Colors();
				g.Run(R);
				Assert.Equal(2, B.Player.Step);
				Assert.Same(B.Get(2, 0), B.Player.CurrentBox);
				int[] mid = Colors();
				g.Run(U);
				Assert.Equal(4, B.Player.Step);
				Assert.Same(B.Get(1, 2), B.Player.CurrentBox);
				Assert.Equal(2, B.Get(2, 1).ColorIndex);
				g.Run("call BackButton.OnClick");
				Assert.Equal(mid, Colors());
				Assert.Equal(2, B.Player.Step);
				Assert.Same(B.Get(2, 0), B.Player.CurrentBox);
				Assert.Equal(B.Get(2, 0).transform.localPosition, B.Player.transform.localPosition);
				g.Run("call BackButton.OnClick");
				Assert.Equal(start, Colors());
				Assert.Equal(0, B.Player.Step);
				Assert.Same(B.Get(0, 0), B.Player.CurrentBox);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 3: a lock keeps its colour and opens on the first entry; the second entry turns it.
		[Fact]
		public void LockOpensThenTurns()
		{
			using (Game g = new Game())
			{
				Load(g, 2, new[] { 1, 1, 1, 1 }, new[] { 0, 7, 0, 0 }, 0, 1, 3, 2, 0, 1);
				Box lk = B.Get(1, 0);
				Assert.True(lk.LockObject.activeSelf);
				g.Run(R);
				Assert.Equal(1, lk.ColorIndex);
				Assert.True(lk.Unlock);
				Assert.False(lk.LockObject.activeSelf);
				g.Run(U, L, D, R);
				Assert.Equal(5, B.Player.Step);
				Assert.Equal(2, lk.ColorIndex);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 3, job 9: the challenge plays rounds of 3x3, 4x4 and 3x3 and ends on the score screen.
		[Fact]
		public void ChallengePlaysThreeRounds()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				Engine.Fish.Value = 200;
				g.Run("call OnlineButton.OnClick", "call TournamentButton.OnClick", "call TourPlay.OnClick");
				List<string> sizes = new List<string>();
				string s = "";
				for (int round = 0; round < 3; round++)
				{
					sizes.Add(B.BattleWidth + "x" + B.BattleHeight);
					s = g.Solve();
					Assert.Equal(round + 1, GameData.Tournament.ChalangeIndex);
				}
				Assert.Equal(new[] { "3x3", "4x4", "3x3" }, sizes);
				Assert.Equal(100, Engine.Fish.Value);
				Assert.StartsWith("== EndChalangeScreen", s);
				Assert.True(GameData.Tournament.ChalangeScore > 0);
				Assert.Contains("UserScore: " + GameData.Tournament.ChalangeScore, s);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Job 5: a level made in the editor is played from the stage map to victory, saved, with the ad break and the next level.
		[Fact]
		public void CatalogueLevelPlayedToVictory()
		{
			using (Game g = new Game())
			{
				g.Run(Game.TryLines());
				g.Run("call EditorHome.OnClick", "call \"dir_Stage 11\".OnClick", "call NewFolder.OnClick", "set FolderName LEVEL 02",
					"call SaveFolder.OnClick", "call \"dir_LEVEL 027\".OnClick", "call EditorScreen.NewLevel 3 3 false Second", "tap 0 0",
					"call StartButton.OnClick", "swipe 0 0", R, "call SaveButton.OnClick", "set ToBuild true", "call SavePrefs.OnClick");
				Assert.Empty(PlayerLoop.Errors);
				g.Restart();
				string s = g.Run("call PlayButton.OnClick", "call 0_0.OnClick", U);
				Assert.Contains("BattleUI/Step: 1", s);
				Assert.Contains("TargetStep: 3", s);
				s = g.Run(U, R);
				Assert.StartsWith("== Victory", s);
				Assert.Contains("Steps: 3", s);
				Assert.Contains("\n  Star\n", s);
				Assert.Equal(3, Battle.Level.Steps);
				Assert.True(Battle.Level.Star);
				Assert.Contains("Ad break", g.Host.Log);
				s = g.Run("call NextButton.OnClick");
				Assert.True(s.StartsWith("== GameScreen"), s);
				Assert.Equal(2, Battle.Level.GlobalId);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 12, job 5: ads are paced by the launch count: the video interstitial after the fifth launch, none early in a first launch.
		[Fact]
		public void AdsPacedByLaunchCount()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick");
				PlayerPrefs.SetInt("gamestart", 5);
				PlayerPrefs.SetInt("rate", -1);
				PlayerPrefs.Save();
				g.Restart();
				g.Run("call RandomButton.OnClick", "call StartBattleGenerate.OnClick");
				Assert.StartsWith("== LevelScreen", g.Solve());
				Assert.Contains("Advertisement: video shown", g.Host.Log);
			}
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick", "call RandomButton.OnClick", "call StartBattleGenerate.OnClick");
				Assert.StartsWith("== LevelScreen", g.Solve());
				Assert.Contains("Ad break", g.Host.Log);
				Assert.DoesNotContain("InterstitialAd: shown", g.Host.Log);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Job 6, issue 16: undo spends a saved charge; at zero the charge window's video refills them to 21; a plain video (no window) rewards.
		[Fact]
		public void UndoChargesAndRefill()
		{
			using (Game g = new Game())
			{
				Simple(g);
				Assert.Equal(21, B.BackCharge.Value);
				g.Run(R, "call BackButton.OnClick");
				Assert.Equal(20, B.BackCharge.Value);
				Assert.Equal(0, B.Player.Step);
				g.Restart();
				Simple(g);
				Assert.Equal(20, B.BackCharge.Value);
				B.BackCharge.Value = 0;
				string s = g.Run(R, "call BackButton.OnClick");
				Assert.Contains("Charges: 0", s);
				Assert.Contains("-- ChargeProposelWindow", s);
				Assert.Equal(1, B.Player.Step);
				g.Run("call ChargeOk.OnClick");
				Assert.Equal(21, B.BackCharge.Value);
				bool rewarded = false;
				Engine.ShowVideoAds(() => rewarded = true);
				Assert.True(rewarded);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Job 6, issue 10: reset restores the start; the help tooltip, hint playback by video, and the help path from the third hint to victory.
		[Fact]
		public void ResetAndHints()
		{
			using (Game g = new Game())
			{
				Simple(g);
				int[] start = Colors();
				g.Run(R, U);
				g.Run("call ResetButton.OnClick");
				Assert.Equal(start, Colors());
				Assert.Equal(0, B.Player.Step);
				Assert.Same(B.Get(0, 0), B.Player.CurrentBox);
				Assert.True(On("HelpButtonTooltip"));
				g.Run("call HelpButtonFake.OnClick");
				Assert.True(B.IsPlayPath);
				Assert.True(On("HelpButton"));
				g.Run("wait 2");
				Assert.False(B.IsPlayPath);
				Assert.Contains("-- HelpProposelWindow", g.Run("call HelpButton.OnClick"));
				g.Run("call HelpOk.OnClick");
				Assert.True(B.IsPlayPath);
				g.Run("wait 2", "call HelpButton.OnClick", "call HelpOk.OnClick");
				Assert.False(B.IsPlayPath);
				Assert.True(Tutorial.IsActive);
				Assert.True(On("LineRight"));
				g.Run(R, R);
				Assert.True(On("LineTop"));
				Assert.StartsWith("== Victory", g.Run(U));
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Job 6: level 1 shows its tutorial object, level 2 runs the scripted phases, and the restart tooltip.
		[Fact]
		public void Tutorials()
		{
			using (Game g = new Game())
			{
				Simple(g, 1);
				Assert.True(On("Level1Tutorial"));
				Simple(g, 2);
				Assert.False(On("Level1Tutorial"));
				Assert.True(On("LineRight"));
				g.Run(U);
				Assert.Equal(0, B.Player.Step);
				g.Run(R);
				Assert.Equal(1, B.Player.Step);
				Assert.True(On("LineLeft"));
				g.Run(L, "wait 0.5");
				Assert.True(On("BackButtonFake"));
				g.Run("call BackButtonFake.OnClick", "wait 0.5");
				Assert.Equal(0, B.Player.Step);
				Assert.True(On("LineTop"));
				Simple(g, 0, 1);
				g.Run(R, R);
				Assert.True(On("ResetButtonTooltip"));
				Assert.Equal("2", GameHost.Find("TotalStep").GetComponent<UILabel>().text);
				g.Run("call ResetButtonFake.OnClick");
				Assert.False(On("ResetButtonTooltip"));
				Assert.Equal(0, B.Player.Step);
				Assert.Equal(1, Engine.User.ResetCount);
				Assert.Empty(PlayerLoop.Errors);
			}
		}
	}
}
