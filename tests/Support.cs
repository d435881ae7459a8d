using System;
using System.IO;
using System.Linq;
using Example;
using Xunit;

// The engine stand-in and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// A game started in a new data folder as the README's start command does; Restart starts it
	// again on the same folder, as a new process would.
	public sealed class Game : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		public GameHost Host;

		public Game()
		{
			GameData.DailyBonus.Now = () => DateTime.Now;
			Host = GameHost.Start(Folder);
		}

		// Runs the lines in order; the answer is the screen after the last one.
		public string Run(params string[] lines)
		{
			string screen = "";
			foreach (string line in lines) screen = Host.Run(line);
			return screen;
		}

		// example/try.txt's commands: the daily bonus, then a 3x3 level (up, up, right) made in the
		// editor into "Stage 1" / "LEVEL 01", to build.
		public static string[] TryLines()
		{
			string d = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(d, "example", "try.txt"))) d = Path.GetDirectoryName(d);
			return File.ReadAllLines(Path.Combine(d, "example", "try.txt")).Where(l => l.Length > 0 && l[0] != '#').ToArray();
		}

		// Swipes the board's recorded solution (the host's path command) until the round is over.
		public string Solve()
		{
			string screen = Host.Run("path");
			string[] moves = screen.Substring(screen.LastIndexOf("path:") + 5).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			BaseScreen at = UI.CurrentScreen;
			int round = GameData.Tournament.ChalangeIndex;
			foreach (string m in moves)
			{
				if (UI.CurrentScreen != at || GameData.Tournament.ChalangeIndex != round) break;
				screen = Host.Run(m == "R" ? "swipe 100 0" : m == "L" ? "swipe -100 0" : m == "U" ? "swipe 0 100" : "swipe 0 -100");
			}
			return screen;
		}

		public void Restart()
		{
			Host.Stop();
			Host = GameHost.Start(Folder);
		}

		public void Dispose()
		{
			Host.Stop();
			Directory.Delete(Folder, true);
		}
	}
}
