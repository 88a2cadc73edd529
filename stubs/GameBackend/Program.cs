// Stand-in for the game's online server (it can't be had): the console start of the loopback server.
using System;
using System.Threading;

namespace GameBackend {
	public static class Program {
		public static void Main(string[] args) {
			string env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int port = args.Length > 0 ? int.Parse(args[0]) : string.IsNullOrEmpty(env) ? 5080 : int.Parse(env);
			Backend.Start(port, Console.WriteLine);
			Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
