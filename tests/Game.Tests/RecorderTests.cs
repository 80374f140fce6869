using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The roulette track recorder from its start: TrackRecordMenu's immediate-mode menu loads a table, whose
/// PhysicsRoulette records a launched spin. It resets the engine itself, so it stays out of the session's collection.
/// </summary>
public class RecorderTests
{
	[Fact]
	public void MenuChoiceLoadsItsTableWhoseLaunchRecordsATrack()
	{
		EngineHost.ResourcesPath = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "001_Network", "Resources"));
		EngineHost.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Physics");
		Assert.True(EngineHost.RunUntil(() => EngineHost.GUITap("European 18mm slow"), 1f));

		// The table of scene PhysicsEur with its stored list (one track) for ball B18 at the slow speed.
		Assert.True(EngineHost.RunUntil(() => EngineHost.GUITap("Launch"), 1f));
		Assert.True(SceneManager.GetSceneByName("PhysicsEur").isLoaded);
		Assert.Same(PhysicsBall.B18, PhysicsRoulette.Instance.m_Ball);
		Assert.Equal(30f, PhysicsRoulette.Instance.m_Wheel.StartWhellSpeed);
		Assert.Contains(EngineHost.GUIControls, c => c.Text == "Used tracks: 1");

		// The placeholder ball does not move, so the spin ends after a few samples and Record is offered.
		Assert.True(EngineHost.RunUntil(() => EngineHost.GUIControls.Any(c => c.Text == "Record"), 2f));
		Track track = (Track)typeof(PhysicsRoulette).GetField("m_RecTrack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PhysicsRoulette.Instance);
		Assert.True(track.BallKeys.Count > 1);
		Assert.True(track.WheelKeys.Count > 1);

		Assert.True(EngineHost.GUITap("Switch"));
		Assert.True(EngineHost.RunUntil(() => EngineHost.GUIControls.Any(c => c.Text == "European 18mm fast"), 1f));
		Assert.False(PhysicsRoulette.Instance.enabled);
		EngineHost.Reset();
	}

	private static string SourceFolder([CallerFilePath] string _File = null)
	{
		return Path.GetDirectoryName(_File);
	}
}
