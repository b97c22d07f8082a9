// Stand-in for the game's server (the serverless backend ServerlessManager talks to): plain, in memory; the console program: dotnet run --project stubs/GameServer [port]
using System;
using System.Net;
using System.Threading;

static class Program
{
	static int Main(string[] _args)
	{
		int port = 0;
		if (_args.Length > 1 || (_args.Length == 1 && (!int.TryParse(_args[0], out port) || port < 0 || port > 65535)))
		{
			Console.Error.WriteLine("usage: dotnet run --project stubs/GameServer [port]   (no port or 0: a free one)");
			return 2;
		}

		using (var server = new GameServer(port))
		{
			server.Log = Console.WriteLine;
			try
			{
				server.Start();
			}
			catch (HttpListenerException e)
			{
				Console.Error.WriteLine("GameServer: can't listen on port {0}: {1}", port, e.Message);
				return 1;
			}
			Console.WriteLine("GameServer: listening on {0} (Ctrl+C stops); start the game with: dotnet run --project play -- --server {0}", server.BaseUrl);

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.Wait();
		}
		return 0;
	}
}
