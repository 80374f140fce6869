// The scenes' contents, as the start gives them: each scene is the objects holding the scene's own
// scripts, since engine scenes are not written; likewise each prefab the code loads from Resources.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// The first scene: the splash, whose ViberLogo then loads "Casino".
	/// </summary>
	public const string FIRST = "Splash";

	public static void Register()
	{
		EngineHost.RegisterPrefab("LotterySoundStore", () => new GameObject("LotterySoundStore", typeof(SoundStore)));
		EngineHost.RegisterScene(FIRST, () => new GameObject("ViberLogo", typeof(ViberLogo)));
		EngineHost.RegisterScene("Casino", BuildCasino);
		EngineHost.RegisterScene("BlackjackTable", () => new GameObject("Blackjack", typeof(Blackjack)));
		EngineHost.RegisterScene("RouletteTable", () => new GameObject("Roulette", typeof(Roulette)));
	}

	/// <summary>
	/// Scene "Casino" holds the main managers and the start class.
	/// </summary>
	private static void BuildCasino()
	{
		new GameObject("Main", typeof(ThreadDispatcher), typeof(GameClient), typeof(StatisticManager), typeof(AssetBundleManager), typeof(GameManager));
		new GameObject("Screenshot", typeof(ScreenshotManager));
		// The table manager with its games' loaders, which take the play-now events from the start.
		PluginUtility.CreateSinglton<TableManager>();
	}
}
