// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
namespace UnityEngine {
	/// <summary>
	/// Frame time, advanced by EngineHost.Frame. All values are simulated: realtimeSinceStartup is the sum of the
	/// unscaled frame times, so tests are deterministic (see EngineHost.Paced).
	/// </summary>
	public static class Time {
		/// <summary>Game time at the start of this frame, in seconds (scaled by timeScale); in FixedUpdate, the fixed time.</summary>
		public static float time { get { return (float)(PlayerLoop.s_InFixed ? PlayerLoop.s_FixedTime : PlayerLoop.s_Time); } }

		/// <summary>The scaled length of this frame; in FixedUpdate, fixedDeltaTime.</summary>
		public static float deltaTime { get { return PlayerLoop.s_InFixed ? PlayerLoop.s_FixedDeltaTime : PlayerLoop.s_DeltaTime; } }

		/// <summary>The step of FixedUpdate, 0.02 s by default.</summary>
		public static float fixedDeltaTime {
			get { return PlayerLoop.s_FixedDeltaTime; }
			set { PlayerLoop.s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
		}

		/// <summary>How fast game time runs: 1 normal, 0 paused.</summary>
		public static float timeScale {
			get { return PlayerLoop.s_TimeScale; }
			set { PlayerLoop.s_TimeScale = value < 0f ? 0f : value; }
		}

		/// <summary>The number of frames begun; 1 during the first frame.</summary>
		public static int frameCount { get { return PlayerLoop.s_FrameCount; } }

		/// <summary>Same as frameCount: every frame is "rendered".</summary>
		public static int renderedFrameCount { get { return PlayerLoop.s_FrameCount; } }

		/// <summary>Unscaled seconds since the start (simulated).</summary>
		public static float realtimeSinceStartup { get { return (float)PlayerLoop.s_UnscaledTime; } }

		/// <summary>Game seconds since the last scene loaded in Single mode.</summary>
		public static float timeSinceLevelLoad { get { return (float)(PlayerLoop.s_Time - PlayerLoop.s_LevelLoadTime); } }
	}
}
