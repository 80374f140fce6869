// The game server's plain stand-in: its console start ("GameServer [--http-port N] [--tcp-port N]"), running until Ctrl+C or a stop signal.
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] _Args)
		{
			ServerOptions options = new ServerOptions();
			for (int i = 0; i < _Args.Length; i++)
			{
				string name = _Args[i];
				int port;
				bool isPort = name == "--http-port" || name == "--tcp-port";
				if (!isPort || i + 1 >= _Args.Length
					|| !int.TryParse(_Args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || port < 0 || port > 65535)
				{
					Console.Error.WriteLine("usage: GameServer [--http-port N] [--tcp-port N]   (defaults 20011 and 0 = a free port)");
					return name == "--help" || name == "-h" ? 0 : 2;
				}
				if (name == "--http-port")
					options.HttpPort = port;
				else
					options.TcpPort = port;
			}

			using (Server server = new Server(options))
			using (ManualResetEvent stop = new ManualResetEvent(false))
			{
				server.Start();
				Console.WriteLine("GameServer: http {0}:{1}, tcp {0}:{2}; Ctrl+C stops it", options.Host, server.HttpPort, server.TcpPort);

				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; try { stop.Set(); } catch (ObjectDisposedException) { } };
				AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { stop.Set(); } catch (ObjectDisposedException) { } };

				stop.WaitOne();
				Console.WriteLine("GameServer: stopping");
			}
			return 0;
		}
	}
}
