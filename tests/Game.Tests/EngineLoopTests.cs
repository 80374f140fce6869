using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A first-commit MonoBehaviour living through the engine stand-in's loop as the program uses it.
/// </summary>
public class EngineLoopTests
{
	[Fact]
	public void ViberLogoWaitsItsTimeThenLoadsCasino()
	{
		EngineHost.Reset();
		bool casinoBuilt = false;
		EngineHost.RegisterScene("Casino", () => { casinoBuilt = true; new GameObject("GameManager"); });

		GameObject splash = new GameObject("Splash");
		ViberLogo logo = splash.AddComponent<ViberLogo>();
		typeof(ViberLogo).GetField("m_AnimationTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logo, 2f);

		EngineHost.Run(1.9f);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.False(casinoBuilt);
		Assert.True(logo != null);

		EngineHost.Run(0.3f);
		Assert.True(casinoBuilt);
		Assert.True(logo == null);	// a single load replaces the splash scene
		Assert.NotNull(GameObject.Find("GameManager"));
	}
}
