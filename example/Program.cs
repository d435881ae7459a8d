// The start's command line: dotnet run --project example -- <dataFolder> [-v]
// Reads commands from standard input, one a line, until quit or the end of input, and prints the
// screen after each (-v also copies the game's log to standard error).
using System;
using System.Text;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			string folder = "mygame";
			foreach (string a in args)
			{
				if (a == "-v") GameHost.LogEcho = Console.Error;
				else folder = a;
			}
			bool echo = Console.IsInputRedirected;
			using (GameHost host = GameHost.Start(folder))
			{
				if (!echo) Console.WriteLine(GameHost.Help);
				Console.WriteLine(host.Startup);
				string line;
				while (!host.Quit && (line = Console.ReadLine()) != null)
				{
					string answer = host.Run(line);
					if (answer.Length == 0) continue;
					if (echo) Console.WriteLine("> " + line.Trim());
					Console.WriteLine(answer);
				}
			}
			return 0;
		}
	}
}
