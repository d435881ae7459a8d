using System;
using System.IO;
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
