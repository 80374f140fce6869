// The game server's plain stand-in (not the game's server rebuilt): its listeners, its connections and the table of command handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
	public sealed class ServerOptions
	{
		/// <summary>
		/// The address both listeners bind to, and the host the resolve reply names.
		/// </summary>
		public string Host = "127.0.0.1";
		/// <summary>
		/// The resolve port; the client always asks 20011 for an IP host (GameClient.ResolveServer).
		/// 0 takes a free port.
		/// </summary>
		public int HttpPort = 20011;
		/// <summary>
		/// The game port; 0 takes a free port, which the resolve reply hands to the client.
		/// </summary>
		public int TcpPort = 0;
		/// <summary>
		/// GameClient.CONNECTION_SECRET.
		/// </summary>
		public string Secret = "CONNECTION_SECRET_PLACEHOLDER";
		/// <summary>
		/// Where one line per connection and command goes; null for none.
		/// </summary>
		public Action<string> Log = Console.Error.WriteLine;
	}

	/// <summary>
	/// Answers one command (one verb). Replies go through _Connection.Reply / Fail, which send
	/// nothing for a command without "-x".
	/// </summary>
	public delegate void CommandHandler(Connection _Connection, Command _Command);

	/// <summary>
	/// The stand-in server: an HTTP resolve listener and a TCP game listener on Host. Each command
	/// family registers its handlers with Handle (see LoginHandlers.Register); a verb with no
	/// handler is answered ERROR MSG="UNKNOWN_COMMAND" when it is a request.
	/// </summary>
	public sealed class Server : IDisposable
	{
		private static readonly string[] GAMES = { "Poker", "Roulette", "Blackjack", "Casino" };
		private const int HTTP_MAX_REQUEST = 16 * 1024;
		private const int HTTP_TIMEOUT_MS = 5000;

		private readonly ServerOptions m_Options;
		private readonly Dictionary<string, CommandHandler> m_Handlers = new Dictionary<string, CommandHandler>(StringComparer.OrdinalIgnoreCase);
		private readonly List<Connection> m_Connections = new List<Connection>();
		private readonly CancellationTokenSource m_Stop = new CancellationTokenSource();
		private TcpListener m_HttpListener;
		private TcpListener m_TcpListener;
		private int m_NextConnectionID;
		private bool m_Disposed;

		public Server(ServerOptions _Options)
		{
			m_Options = _Options ?? new ServerOptions();
			Accounts = new Accounts();

			Handle("GETTIME", GetTime);
			Handle("QUIT", Quit);
			LoginHandlers.Register(this);
			EventHandlers.Register(this);
			AchievementHandlers.Register(this);
			CupHandlers.Register(this);
			SocialHandlers.Register(this);
			ProgressHandlers.Register(this);
			BlackjackHandlers.Register(this);
			RouletteHandlers.Register(this);
			PokerHandlers.Register(this);
			LobbyHandlers.Register(this);
			StoreHandlers.Register(this);
			ProfileHandlers.Register(this);
			TournamentHandlers.Register(this);
		}

		#region Public properties
		public ServerOptions Options
		{
			get { return m_Options; }
		}

		public Accounts Accounts { get; private set; }

		/// <summary>
		/// The bound ports, known after Start.
		/// </summary>
		public int HttpPort { get; private set; }
		public int TcpPort { get; private set; }

		public List<Connection> Connections
		{
			get { lock (m_Connections) return new List<Connection>(m_Connections); }
		}
		#endregion

		#region Public methods
		public void Start()
		{
			if (m_TcpListener != null || m_Disposed)
				throw new InvalidOperationException("The server was started already.");

			IPAddress address = IPAddress.Parse(m_Options.Host);
			m_TcpListener = new TcpListener(address, m_Options.TcpPort);
			m_HttpListener = new TcpListener(address, m_Options.HttpPort);
			try
			{
				m_TcpListener.Start();
				m_HttpListener.Start();
			}
			catch
			{
				m_TcpListener.Stop();
				m_HttpListener.Stop();
				throw;
			}
			TcpPort = ((IPEndPoint)m_TcpListener.LocalEndpoint).Port;
			HttpPort = ((IPEndPoint)m_HttpListener.LocalEndpoint).Port;

			Task.Run(() => AcceptLoop(m_HttpListener, ServeHttp));
			Task.Run(() => AcceptLoop(m_TcpListener, ServeGame));
			Log(string.Format("listening: http {0}:{1}, tcp {0}:{2}", m_Options.Host, HttpPort, TcpPort));
		}

		/// <summary>
		/// Sets the handler of a verb, replacing any earlier one.
		/// </summary>
		public void Handle(string _Verb, CommandHandler _Handler)
		{
			lock (m_Handlers)
				m_Handlers[_Verb] = _Handler;
		}

		/// <summary>
		/// Pushes an event document to every connection logged in as the account; returns how many
		/// got it.
		/// </summary>
		public int Push(long _AccountID, string _Xml)
		{
			int sent = 0;
			foreach (Connection connection in Connections)
			{
				UserAccount account = connection.Account;
				if (account != null && account.ID == _AccountID && connection.Send(_Xml))
					sent++;
			}
			return sent;
		}

		/// <summary>
		/// Pushes an event document to one connection.
		/// </summary>
		public bool Push(Connection _Connection, string _Xml)
		{
			return _Connection != null && _Connection.Send(_Xml);
		}

		public void Dispose()
		{
			if (m_Disposed)
				return;
			m_Disposed = true;
			m_Stop.Cancel();
			if (m_TcpListener != null)
				m_TcpListener.Stop();
			if (m_HttpListener != null)
				m_HttpListener.Stop();
			foreach (Connection connection in Connections)
				connection.Close();
		}
		#endregion

		#region Internal
		internal void Log(string _Line)
		{
			Action<string> log = m_Options.Log;
			if (log == null)
				return;
			try
			{
				log("[GameServer] " + _Line);
			}
			catch (Exception)
			{
			}
		}

		internal void Dispatch(Connection _Connection, Command _Command)
		{
			Log(string.Format("#{0} > {1}", _Connection.ID, _Command.LogText));

			CommandHandler handler;
			lock (m_Handlers)
				m_Handlers.TryGetValue(_Command.Verb, out handler);
			if (handler == null)
			{
				Log(string.Format("#{0} unknown command {1}{2}", _Connection.ID, _Command.Verb, _Command.IsRequest ? ": ERROR UNKNOWN_COMMAND" : " (no reply)"));
				_Connection.Fail(_Command, "UNKNOWN_COMMAND");
				return;
			}
			try
			{
				handler(_Connection, _Command);
			}
			catch (Exception e)
			{
				Log(string.Format("#{0} {1} failed: {2}", _Connection.ID, _Command.Verb, e));
				_Connection.Fail(_Command, "SERVER_ERROR");
			}
		}

		internal void Remove(Connection _Connection)
		{
			lock (m_Connections)
				m_Connections.Remove(_Connection);
			SocialHandlers.Status(this, _Connection.Account, false);
		}
		#endregion

		#region Built-in commands
		/// <summary>
		/// Keep-alive and clock: /R/P/TIME@VALUE in Unix milliseconds (Bases_additions.cs GetTime).
		/// </summary>
		private static void GetTime(Connection _Connection, Command _Command)
		{
			_Connection.Reply(_Command, new XElement("TIME", new XAttribute("VALUE", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())));
		}

		/// <summary>
		/// "QUIT" or "QUIT -r1": the client goes (or reconnects); the connection is closed.
		/// </summary>
		private static void Quit(Connection _Connection, Command _Command)
		{
			_Connection.Close();
		}
		#endregion

		#region Listeners
		private async Task AcceptLoop(TcpListener _Listener, Func<TcpClient, Task> _Serve)
		{
			while (!m_Stop.IsCancellationRequested)
			{
				TcpClient client;
				try
				{
					client = await _Listener.AcceptTcpClientAsync(m_Stop.Token).ConfigureAwait(false);
				}
				catch (Exception)
				{
					if (m_Stop.IsCancellationRequested)
						return;
					continue;
				}
				_ = Task.Run(() => _Serve(client));
			}
		}

		private readonly HashSet<string> m_ResetSent = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The reset-password page: "0" when a mail goes to that account's e-mail, "-1" when no
		/// account has it, "-2" when one was already sent.
		/// </summary>
		private string ResetPassword(string _Target)
		{
			string mail = string.Empty;
			int query = _Target.IndexOf('?');
			foreach (string pair in (query < 0 ? string.Empty : _Target.Substring(query + 1)).Split('&'))
			{
				if (pair.StartsWith("mail=", StringComparison.Ordinal))
					mail = Uri.UnescapeDataString(pair.Substring(5).Replace('+', ' '));
			}
			if (Accounts.FindByLogin(mail) == null)
				return "-1";
			lock (m_ResetSent)
				return m_ResetSent.Add(mail) ? "0" : "-2";
		}

		/// <summary>
		/// Reads one HTTP/1.x request (GameClient's HttpClient sends "GET /Casino?server=..&amp;.. HTTP/1.0"
		/// and a blank line) and answers it in one send, then closes. The client reads until the close
		/// and splits each header line on ':', so its header values hold no colon.
		/// </summary>
		private async Task ServeHttp(TcpClient _Client)
		{
			using (_Client)
			using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(m_Stop.Token))
			{
				timeout.CancelAfter(HTTP_TIMEOUT_MS);
				string target = string.Empty;
				try
				{
					NetworkStream stream = _Client.GetStream();
					byte[] buffer = new byte[HTTP_MAX_REQUEST];
					int count = 0;
					string head = string.Empty;
					while (count < buffer.Length && head.IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
					{
						int read = await stream.ReadAsync(buffer, count, buffer.Length - count, timeout.Token).ConfigureAwait(false);
						if (read == 0)
							break;
						count += read;
						head = Encoding.UTF8.GetString(buffer, 0, count);
					}

					string[] request = head.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
					target = request.Length > 1 ? request[1] : string.Empty;
					string path = target.Split('?')[0].Trim('/');
					bool found = request[0] == "GET" && Array.Exists(GAMES, g => string.Equals(g, path, StringComparison.OrdinalIgnoreCase));

					string page = request[0] == "GET" ? StoreHandlers.List(path, target) : null;
					if (page == null)
						page = SocialHandlers.Page(this, request[0], path, target);
					if (page == null)
						page = ProfileHandlers.Page(this, request[0], path, target, await ReadBody(stream, buffer, count, head, timeout.Token).ConfigureAwait(false));
					string reply;
					if (request[0] == "GET" && path == "poker/automation/forgot.php")
					{
						string body = "{\"code\":\"" + ResetPassword(target) + "\"}";
						reply = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body;
						found = true;
					}
					else if (page != null)
					{
						reply = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + Encoding.UTF8.GetByteCount(page) + "\r\nConnection: close\r\n\r\n" + page;
						found = true;
					}
					else if (found)
					{
						string body = "{\"host\":\"" + m_Options.Host + "\",\"port\":" + TcpPort + ",\"config\":{}}";
						reply = "HTTP/1.1 200 OK\r\n"
							+ "Content-Type: application/json\r\n"
							+ "Content-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n"
							+ "P-Magic-Token: i-am-here\r\n"
							+ "Connection: close\r\n"
							+ "\r\n" + body;
					}
					else
					{
						reply = "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
					}
					byte[] data = Encoding.UTF8.GetBytes(reply);
					await stream.WriteAsync(data, 0, data.Length, timeout.Token).ConfigureAwait(false);
					_Client.Client.Shutdown(SocketShutdown.Send);
					Log(string.Format("http {0} {1} -> {2}", request[0], target, found ? 200 : 404));
				}
				catch (Exception e)
				{
					Log(string.Format("http {0} failed: {1}", target, e.Message));
				}
			}
		}

		/// <summary>
		/// The body of a request (a POST's form, upload or log): the Content-Length bytes after the
		/// head, of which the first _Count bytes of _Buffer hold the start.
		/// </summary>
		private static async Task<byte[]> ReadBody(NetworkStream _Stream, byte[] _Buffer, int _Count, string _Head, CancellationToken _Token)
		{
			int headEnd = _Head.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			int length = 0;
			foreach (string line in _Head.Substring(0, Math.Max(0, headEnd)).Split(new string[] { "\r\n" }, StringSplitOptions.None))
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					int.TryParse(line.Substring(15).Trim(), out length);
			MemoryStream body = new MemoryStream();
			if (headEnd >= 0)
				body.Write(_Buffer, headEnd + 4, Math.Min(length, _Count - headEnd - 4));
			byte[] chunk = new byte[HTTP_MAX_REQUEST];
			while (body.Length < length)
			{
				int read = await _Stream.ReadAsync(chunk, 0, (int)Math.Min(chunk.Length, length - body.Length), _Token).ConfigureAwait(false);
				if (read == 0)
					break;
				body.Write(chunk, 0, read);
			}
			return body.ToArray();
		}

		private async Task ServeGame(TcpClient _Client)
		{
			Connection connection = new Connection(this, Interlocked.Increment(ref m_NextConnectionID), _Client, new Wire(m_Options.Secret));
			lock (m_Connections)
				m_Connections.Add(connection);
			if (m_Stop.IsCancellationRequested)
			{
				connection.Close();
				Remove(connection);
				return;
			}
			Log(string.Format("#{0} connected from {1}", connection.ID, connection.RemoteEndPoint));
			await connection.Run(m_Stop.Token).ConfigureAwait(false);
		}
		#endregion
	}

	/// <summary>
	/// One client's TCP connection: reads its frames and hands each command to the server; sends
	/// replies and pushed events, each frame in one send.
	/// </summary>
	public sealed class Connection
	{
		private readonly Server m_Server;
		private readonly TcpClient m_Client;
		private readonly NetworkStream m_Stream;
		private readonly Wire m_Wire;
		private readonly object m_SendLock = new object();
		private volatile bool m_Closed;

		internal Connection(Server _Server, int _ID, TcpClient _Client, Wire _Wire)
		{
			m_Server = _Server;
			ID = _ID;
			m_Client = _Client;
			m_Client.NoDelay = true;
			m_Stream = _Client.GetStream();
			m_Wire = _Wire;
			RemoteEndPoint = _Client.Client.RemoteEndPoint;
		}

		public int ID { get; private set; }

		public Server Server
		{
			get { return m_Server; }
		}

		public EndPoint RemoteEndPoint { get; private set; }

		/// <summary>
		/// The account logged in on this connection, or null.
		/// </summary>
		public UserAccount Account { get; set; }

		public bool IsOpen
		{
			get { return !m_Closed; }
		}

		/// <summary>
		/// Sends one XML document; false when there is nothing to send or the connection is gone.
		/// </summary>
		public bool Send(string _Xml)
		{
			if (string.IsNullOrEmpty(_Xml) || m_Closed)
				return false;
			try
			{
				byte[] frame = m_Wire.ServerFrame(_Xml);
				lock (m_SendLock)
					m_Stream.Write(frame, 0, frame.Length);
				return true;
			}
			catch (Exception e)
			{
				if (!m_Closed)
					m_Server.Log(string.Format("#{0} send failed: {1}", ID, e.Message));
				Close();
				return false;
			}
		}

		public bool Reply(Command _Command, string _Payload = "")
		{
			return Send(_Command.Ok(_Payload));
		}

		public bool Reply(Command _Command, params XNode[] _Payload)
		{
			return Send(_Command.Ok(_Payload));
		}

		public bool Fail(Command _Command, string _Message, string _ErrorID = null)
		{
			return Send(_Command.Error(_Message, _ErrorID));
		}

		public void Close()
		{
			if (m_Closed)
				return;
			m_Closed = true;
			try
			{
				m_Client.Client.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			m_Client.Close();
		}

		internal async Task Run(CancellationToken _Stop)
		{
			string reason = "closed by the client";
			try
			{
				while (!m_Closed)
				{
					byte[] cipher = await Wire.ReadClientFrame(m_Stream, _Stop).ConfigureAwait(false);
					if (cipher == null)
						break;
					string text;
					try
					{
						text = m_Wire.Decrypt(cipher);
					}
					catch (CryptographicException)
					{
						reason = "a frame that does not decrypt";
						break;
					}
					m_Server.Dispatch(this, Command.Parse(text));
				}
				if (m_Closed)
					reason = "closed by the server";
			}
			catch (Exception e)
			{
				reason = m_Closed ? "closed by the server" : e is EndOfStreamException ? "closed by the client mid-frame" : e.Message;
			}
			finally
			{
				Close();
				m_Server.Remove(this);
				m_Wire.Dispose();
				m_Server.Log(string.Format("#{0} disconnected: {1}", ID, reason));
			}
		}
	}
}
