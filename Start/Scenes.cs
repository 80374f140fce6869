// The scenes' contents, as the start gives them: each scene is the objects holding the scene's own
// scripts, since engine scenes are not written; likewise each prefab the code loads from Resources.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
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
		// The track recorder's two tables, each of which TrackRecordMenu loads.
		EngineHost.RegisterScene("Physics", BuildPhysics);
		EngineHost.RegisterScene("PhysicsEur", BuildPhysics);
	}

	/// <summary>
	/// A track recorder's table: its menu (the copy of a later scene destroys itself), the wheel, a ball of each type
	/// and the roulette that records them, with the asset manager that gives the stored track lists. The start values
	/// are those the stored lists were recorded with: ball at (0.45, 0.05, 0), wheel speeds slow 30 and fast 60.
	/// </summary>
	private static void BuildPhysics()
	{
		new GameObject("AssetBundleManager", typeof(AssetBundleManager));
		new GameObject("TrackRecordMenu", typeof(TrackRecordMenu));
		PhysicsWheel wheel = new GameObject("Wheel", typeof(Rigidbody), typeof(PhysicsWheel)).GetComponent<PhysicsWheel>();
		FieldInfo speedMap = typeof(PhysicsWheel).GetField("m_SpeedMap", BindingFlags.Instance | BindingFlags.NonPublic);
		Type speedDesc = speedMap.FieldType.GetElementType();
		Array speeds = Array.CreateInstance(speedDesc, 2);
		foreach (WheelSpeed speed in new WheelSpeed[] { WheelSpeed.FAST, WheelSpeed.SLOW })
		{
			object desc = Activator.CreateInstance(speedDesc, true);
			speedDesc.GetField("m_WheelSpeed").SetValue(desc, speed);
			speedDesc.GetField("m_Speed").SetValue(desc, speed == WheelSpeed.FAST ? 60f : 30f);
			speeds.SetValue(desc, (int)speed);
		}
		speedMap.SetValue(wheel, speeds);
		PhysicsRoulette roulette = new GameObject("Roulette", typeof(PhysicsRoulette)).GetComponent<PhysicsRoulette>();
		roulette.m_Wheel = wheel;
		roulette.m_Ball = BuildBall(BallType.B18);
		BuildBall(BallType.B21);
	}

	/// <summary>
	/// A recorder's ball of the type: its type is set before its Awake registers it, and each of its sounds is one blank
	/// clip.
	/// </summary>
	private static PhysicsBall BuildBall(BallType _Type)
	{
		GameObject go = new GameObject("Ball" + _Type, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource));
		go.transform.position = new Vector3(0.45f, 0.05f, 0f);
		go.SetActive(false);
		PhysicsBall ball = go.AddComponent<PhysicsBall>();
		ball.m_BallType = _Type;
		ball.m_BallMetalStrike = ball.m_BallWoodStrike = ball.m_BallFinalStrike = ball.m_BallStrikeDot
			= ball.m_BallLoopWood = ball.m_BallLoopMetal = ball.m_BallLoopOut = new AudioClip[] { new AudioClip() };
		go.SetActive(true);
		return ball;
	}

	/// <summary>
	/// Scene "Casino" holds the main managers and the start class.
	/// </summary>
	private static void BuildCasino()
	{
		new GameObject("Main", typeof(ThreadDispatcher), typeof(GameClient), typeof(StatisticManager), typeof(AssetBundleManager), typeof(GameManager));
		new GameObject("Screenshot", typeof(ScreenshotManager));
		// The table manager with its games' loaders, which take the play-now events from the start: its static constructor makes the one.
		RuntimeHelpers.RunClassConstructor(typeof(TableManager).TypeHandle);
	}
}
