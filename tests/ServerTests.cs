using System;
using System.Linq;
using GameData;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ServerTests
	{
		// Issue 5, 12: a level saved from the editor comes back after a restart as the catalogue's level, board unchanged,
		// also behind an empty first stage.
		[Fact]
		public void SavedLevelLoadsAsCatalogueLevel()
		{
			using (Game g = new Game())
			{
				g.Run("call CollectButton.OnClick", "call EditorButton.OnClick");
				g.Run(StartTests.EditorLevel("dir_Stage 22", "LEVEL 01", "dir_LEVEL 016"));
				Level saved = LevelData.Selected.Level;
				Assert.Single(saved.Path);
				g.Restart();
				Assert.Empty(GameData.Game.Stages[0].Levels);
				Assert.Single(GameData.Game.Stages[1].Levels);
				Level level = GameData.Game.Stages[1].Levels[0];
				Assert.NotSame(saved, level);
				Assert.Equal(new[] { saved.Width, saved.Height, saved.StartBox }, new[] { level.Width, level.Height, level.StartBox });
				Assert.Equal(saved.Colors, level.Colors);
				Assert.Equal(saved.Path, level.Path);
				Assert.Equal(1001, level.GlobalId);
				string s = g.Run("call PlayButton.OnClick", "swipe -150 0");
				Assert.Contains("StageTitle: Stage 2", s);
				Assert.Contains("PopupStars: 0", s);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		static void Submit(Game g, string uid, string name, int score)
		{
			Engine.User.UID = uid;
			Engine.User.Name = name;
			Server.SubmitScore(score);
			g.Run("wait 0.1");
		}

		// Issue 5: the tournament top orders the uids' best scores, names the winner and each one's place.
		[Fact]
		public void TopOrdersScoresWithWinnerAndPlace()
		{
			using (Game g = new Game())
			{
				Submit(g, "a", "Ann", 500);
				Submit(g, "b", "Bob", 900);
				Submit(g, "a", "Ann", 300);
				Assert.Equal(new[] { "b:Bob:900", "a:Ann:500" }, Tournament.World.Select(u => u.Id + ":" + u.Name + ":" + u.Score));
				Assert.Equal("b", Tournament.WinnerId);
				Assert.Equal("Bob", Tournament.WinnerName);
				Assert.Equal(2, Tournament.Place);
				Assert.Equal(500, Tournament.Score);
				Assert.False(Tournament.IsWinner);
				Engine.User.UID = "b";
				Server.GetTop();
				g.Run("wait 0.1");
				Assert.Equal(1, Tournament.Place);
				Assert.True(Tournament.IsWinner);
				Assert.Empty(PlayerLoop.Errors);
			}
		}

		// Issue 5: submitted progress is kept by the server across a restart and restores cleared local progress.
		[Fact]
		public void ProgressComesBackFromServer()
		{
			using (Game g = new Game())
			{
				GameData.Game.Stages = new[] { new Stage { Levels = new[] { new Level { Id = 1, GlobalId = 1, Steps = 4, BestSteps = 4, Star = true } } } };
				Engine.User.Wins = 5;
				Server.SubmitProgress();
				g.Run("wait 0.1");
				g.Restart();
				Assert.Equal(5, Engine.User.Wins);
				Level level = new Level { Id = 1, GlobalId = 1 };
				GameData.Game.Stages = new[] { new Stage { Levels = new[] { level } } };
				Server.GetProgress();
				g.Run("wait 0.1");
				Assert.Equal(4, level.Steps);
				Assert.True(level.Star);
				Assert.Empty(PlayerLoop.Errors);
			}
		}
	}
}
