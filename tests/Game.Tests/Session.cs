using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The test classes that run in the one guest session of the process.</summary>
[CollectionDefinition("Session")]
public class SessionCollection : ICollectionFixture<NetworkSession> { }

/// <summary>
/// One guest session from the start for the test process (J1): the login screen, a tap on the guest button, the login
/// against the game server's stand-in. The program's managers are made once per process by static constructors
/// (PluginUtility.CreateSinglton), so after an EngineHost.Reset they are gone: one login a test process.
/// </summary>
public sealed class NetworkSession : IDisposable
{
	public readonly Server Server;
	public readonly List<string> Seen = new List<string>();

	public NetworkSession()
	{
		// The default lookup walks up from the output folder, which --artifacts-path puts outside the tree.
		EngineHost.ResourcesPath = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "001_Network", "Resources"));
		EngineHost.PrefsPath = Path.Combine(Path.GetTempPath(), "casino-test-" + Guid.NewGuid().ToString("N"), "prefs.txt");
		Server = new Server(new ServerOptions { Log = null });	// on 20011, where GameClient resolves the game server
		EngineHost.Reset();
		EngineHost.Paced = true;
		Server.Start();
		Scenes.Register();
		SceneManager.LoadScene("Casino");
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("button_guest") != null, 5f));
		Assert.True(UIRender.HostTap("button_guest"));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info != null && Account.instance.Info.ID != 0, 20f));
	}

	private static string SourceFolder([CallerFilePath] string _File = null)
	{
		return Path.GetDirectoryName(_File);
	}

	public void Dispose()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		Server.Dispose();
	}
}

