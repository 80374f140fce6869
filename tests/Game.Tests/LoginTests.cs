using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J1: from the start's login screen a guest logs in against the game server's stand-in, through
/// GameManager, MenuLogin, LoginManager, GameClient and Account as the program joins them.
/// </summary>
public class LoginTests : IDisposable
{
	private readonly Server m_Server;
	private readonly string m_Prefs = Path.Combine(Path.GetTempPath(), "casino-test-" + Guid.NewGuid().ToString("N"), "prefs.txt");

	public LoginTests()
	{
		EngineHost.PrefsPath = m_Prefs;
		EngineHost.Reset();
		EngineHost.Paced = true;
		m_Server = new Server(new ServerOptions { Log = null });
		m_Server.Start();
	}

	public void Dispose()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		m_Server.Dispose();
	}

	[Fact]
	public void GuestLoginFromTheStart()
	{
		Scenes.Register();
		SceneManager.LoadScene("Casino");
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("button_guest") != null, 5f));
		Assert.True(UIRender.HostTap("button_guest"));

		Assert.True(EngineHost.RunUntil(() => Account.instance.Info != null && Account.instance.Info.ID != 0, 20f));
		UserAccount guest = m_Server.Accounts.Find((long)Account.instance.Info.ID);
		Assert.Equal(guest.Nick, Account.instance.Info.Nick);
		Assert.Equal(guest.Chips, Account.instance.Info.Amount);
		Assert.Equal(guest.Token, Account.instance.AuthToken);
	}
}
