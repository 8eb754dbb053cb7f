// Stands in for the game's stats server: runs it from the command line.
using System;
using System.Globalization;
using System.Threading;

namespace StatsServer
{
	public static class Program
	{
		/// <summary>StatsServer [port]: serves on http://127.0.0.1:port/ (8080 by default) until Ctrl+C.</summary>
		public static int Main(string[] args)
		{
			int port = 8080;
			if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
			{
				Console.Error.WriteLine("usage: StatsServer [port]");
				return 2;
			}

			Server server = new Server();
			server.Start(port);
			Console.WriteLine("StatsServer: listening on " + server.Url);
			Console.WriteLine("Point the game at it with GAME_STATS_SERVER_URL=" + server.Url);

			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}
	}
}
