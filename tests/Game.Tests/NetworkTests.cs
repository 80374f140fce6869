using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using GameServer;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The network layer as the program uses it: GameClient and NetState against the game server's stand-in. Covers the
/// frames and AES of NetState, the request timeout, and the resend of unanswered requests after a reconnect
/// (Connector → GameClient.ResendRequests).
/// </summary>
[Collection("Session")]
public class NetworkTests
{
	private readonly NetworkSession m_Session;

	public NetworkTests(NetworkSession _Session)
	{
		m_Session = _Session;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected, 10f));
	}

	/// <summary>J1: the guest the start logged in is the player the server made for it.</summary>
	[Fact]
	public void GuestLoginFromTheStart()
	{
		UserAccount guest = m_Session.Server.Accounts.Find((long)Account.instance.Info.ID);
		Assert.Equal(guest.Nick, Account.instance.Info.Nick);
		Assert.Equal(guest.Chips, Account.instance.Info.Amount);
		Assert.Equal(guest.Token, Account.instance.AuthToken);
	}

	/// <summary>
	/// J1: the lobby's sign-in button logs the guest out to the login screen (the connection closed, no menu bar),
	/// where a player logs in with his e-mail; after his sign-out the login field shows his stored e-mail, and the
	/// password alone logs him in with it. The guest button then logs the same guest in again.
	/// </summary>
	[Fact]
	public void SignInButtonLogsOutToTheLoginScreen()
	{
		ulong id = Account.instance.Info.ID;
		string nick = "Walker" + Guid.NewGuid().ToString("N").Substring(0, 6);
		UserAccount walker = m_Session.Server.Accounts.Create(nick + "@example.com", "secret", nick);
		SignOut("MENU_BASE_SIGNIN");
		Assert.Null(Account.instance.Info);
		Assert.False(GameClient.instance.IsConnected);
		Assert.Null(UIRender.HostFindNode("menu_bar_button_store"));
		Type("move_group/login", walker.Login);
		LogIn("secret", walker.ID);

		SignOut("MENU_BASE_SIGNOUT");
		Assert.Equal(walker.Login, ((UITextField)UIRender.HostFindNode("move_group/login")).Text);
		LogIn("secret", walker.ID);

		SignOut("MENU_BASE_SIGNOUT");
		Assert.True(UIRender.HostTap("button_guest"));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info != null && UIRender.HostFindNode("button_playnow") != null, 20f));
		Assert.Equal(id, Account.instance.Info.ID);
	}

	/// <summary>Taps the mini button of that text (the game selector of a first lobby closed first) and waits for the login screen.</summary>
	private static void SignOut(string _Key)
	{
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("button_playnow") != null, 10f));
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
		Assert.True(UIRender.HostTap("\"" + Language.Get(_Key).ToUpperInvariant() + "\""));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("button_guest") != null, 5f));
	}

	/// <summary>Taps the field and types into it.</summary>
	private static void Type(string _Field, string _Text)
	{
		Assert.True(UIRender.HostTap(_Field));
		Assert.True(UIRender.HostType(_Text));
	}

	/// <summary>Types the password and taps the login button: the lobby opens for the player.</summary>
	private static void LogIn(string _Password, long _ID)
	{
		Type("move_group/password", _Password);
		Assert.True(UIRender.HostTap("button_login"));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info != null && UIRender.HostFindNode("button_playnow") != null, 20f));
		Assert.Equal((ulong)_ID, Account.instance.Info.ID);
	}

	/// <summary>A request whose reply payload /R/P/ECHO@V is read by its parser, as the program's packets do.</summary>
	private sealed class Echo : Packet
	{
		public string Reply;

		public Echo(string _Text, Action _Success) : base("ECHO -m" + _Text, _Success, (Action)null) { }

		public override void ResponseParser(XContainer _Packet)
		{
			base.ResponseParser(_Packet);
			XElement echo = _Packet.SelectSingleElement("/R/P/ECHO");
			Reply = echo != null ? echo.GetStrAttr("V") : null;
		}
	}

	/// <summary>Records each command text of a verb; answers it (OK, echoing -m) only when _Answer says so.</summary>
	private void Record(string _Verb, Func<Command, bool> _Answer)
	{
		m_Session.Server.Handle(_Verb, (_Connection, _Command) =>
		{
			lock (m_Session.Seen)
				m_Session.Seen.Add(_Command.Text);
			if (_Answer(_Command))
				_Connection.Reply(_Command, new XElement("ECHO", new XAttribute("V", _Command.Get('m', string.Empty))));
		});
	}

	private int SeenCount(string _Text)
	{
		lock (m_Session.Seen)
			return m_Session.Seen.FindAll(_Seen => _Seen == _Text).Count;
	}

	[Fact]
	public void CommandsGoOutFramedAndEncryptedAndRepliesComeBackToSuccess()
	{
		Record("ECHO", _Command => true);
		string longText = new string('a', 600);
		Assert.True(new Wire(m_Session.Server.Options.Secret).Encrypt("ECHO -m" + longText).Length > Wire.SHORT_FRAME_MAX);

		int succeeded = 0;
		Echo shortEcho = new Echo("short", () => succeeded++);
		Echo longEcho = new Echo(longText, () => succeeded++);
		GameClient.instance.Send(shortEcho);
		GameClient.instance.Send(longEcho);

		Assert.True(EngineHost.RunUntil(() => succeeded == 2, 5f));
		Assert.Equal(1, SeenCount("ECHO -mshort -x" + shortEcho.ID));
		Assert.Equal(1, SeenCount("ECHO -m" + longText + " -x" + longEcho.ID));
		Assert.Equal("short", shortEcho.Reply);
		Assert.Equal(longText, longEcho.Reply);
		Assert.True(GameClient.instance.IsConnected);
	}

	[Fact]
	public void UnansweredRequestIsCancelledAfterThirtySeconds()
	{
		Record("SILENT", _Command => false);
		bool answered = false, cancelled = false;
		Packet silent = new Packet("SILENT", () => answered = true, (Action)null, () => cancelled = true);
		GameClient.instance.Send(silent);
		Assert.True(EngineHost.RunUntil(() => SeenCount(silent.Data) == 1, 5f));

		// NetState.Time is the wall clock (Utility.GetUnixTimeStamp, whole seconds), so the frames are paced.
		Assert.False(EngineHost.RunUntil(() => cancelled, 27f));
		Assert.True(EngineHost.RunUntil(() => cancelled, 6f));
		Assert.False(answered);
		Assert.True(GameClient.instance.IsConnected);
	}

	[Fact]
	public void UnansweredRequestIsSentAgainWithItsIdAfterReconnect()
	{
		Record("HOLD", _Command => SeenCount(_Command.Text) > 1);
		bool answered = false;
		Packet hold = new Packet("HOLD", () => answered = true, (Action)null);
		GameClient.instance.Send(hold);
		Assert.True(EngineHost.RunUntil(() => SeenCount(hold.Data) == 1, 5f));

		foreach (Connection connection in m_Session.Server.Connections)
			connection.Close();
		Assert.True(EngineHost.RunUntil(() => !GameClient.instance.IsConnected, 5f));

		// Connector reconnects after 2 s, logs in with the token and resends: same text, same "-x<ID>".
		Assert.True(EngineHost.RunUntil(() => answered, 15f));
		Assert.Equal(2, SeenCount("HOLD -x" + hold.ID));
		Assert.True(GameClient.instance.IsConnected);
	}

	/// <summary>J1: the server resolution's HTTP reply is read whole, past one 512-byte receive, until the server closes.</summary>
	[Fact]
	public void HttpReplyIsReadWholeUntilTheClose()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string body = new string('s', 2000);
		listener.AcceptTcpClientAsync().ContinueWith(_Accept =>
		{
			using (TcpClient client = _Accept.Result)
			{
				NetworkStream stream = client.GetStream();
				stream.Read(new byte[1024], 0, 1024);
				byte[] reply = System.Text.Encoding.UTF8.GetBytes("HTTP/1.0 200 OK\r\nP-Magic-Token: i-am-here\r\n\r\n" + body);
				stream.Write(reply, 0, reply.Length);
				client.Client.Shutdown(SocketShutdown.Send);
				while (stream.Read(new byte[64], 0, 64) > 0) { }
			}
		});
		HttpClient result = null;
		HttpClient.GET("resolve test", "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "/Casino", _Client => result = _Client);
		Assert.True(EngineHost.RunUntil(() => result != null, 5f));
		listener.Stop();
		Assert.Equal(string.Empty, result.error);
		Assert.Equal(body, result.text);
	}
}
