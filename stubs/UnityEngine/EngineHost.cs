// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
//
// THE HOST'S PART. This class is not Unity API: it is what Unity's player does around the scripts, for the program
// or test that hosts them. The host builds its objects (or registers scenes and loads one), then drives frames:
//
//   EngineHost.Reset();                               // a clean engine: no objects, time 0, no scenes, prefs reread
//   EngineHost.PrefsPath = "/tmp/x/prefs.txt";        // where PlayerPrefs live (and Application.*Path beside it)
//   EngineHost.RegisterScene("Casino", () => new GameObject("Main", typeof(Main)));
//   SceneManager.LoadScene("Casino");                 // loads at the start of the next frame, like Unity
//   EngineHost.Run(2f);                               // 2 s of frames at 60 per second
//   bool ok = EngineHost.RunUntil(() => Main.Ready, 10f);
//
// Time is simulated: a frame of deltaTime advances Time.time (times Time.timeScale) and realtimeSinceStartup by that
// much, however long it took. Set Paced to keep game time from running ahead of the wall clock (for real sockets).
// Frames run on the caller's thread, which is the "main thread" of the scripts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine {
	/// <summary>The host's hooks (not Unity API): runs frames, registers scenes, quits, resets, and sets the folders.</summary>
	public static class EngineHost {
		static string s_ResourcesPath;
		static bool s_ResourcesPathSet;
		static string s_PrefsPath;
		static bool s_PrefsPathSet;
		static bool s_Paced;
		static double s_PaceOrigin;
		static readonly Stopwatch s_Wall = Stopwatch.StartNew();

		/// <summary>Runs one frame of <paramref name="deltaTime"/> seconds (unscaled) and advances Time.</summary>
		public static void Frame(float deltaTime) {
			PlayerLoop.Frame(deltaTime);
			if (s_Paced) {
				double ahead = s_PaceOrigin + PlayerLoop.s_UnscaledTime - s_Wall.Elapsed.TotalSeconds;
				if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
		}

		/// <summary>Runs frames of <paramref name="step"/> seconds until <paramref name="seconds"/> (unscaled) have passed.</summary>
		public static void Run(float seconds, float step = 1f / 60f) {
			if (step <= 0f) throw new ArgumentOutOfRangeException("step");
			int frames = (int)Math.Ceiling(seconds / step - 1e-4);
			for (int i = 0; i < frames; i++) Frame(step);
		}

		/// <summary>Runs frames until <paramref name="cond"/> is true (checked before each frame and at the end) or
		/// <paramref name="maxSeconds"/> (unscaled) have passed; returns whether it came true.</summary>
		public static bool RunUntil(Func<bool> cond, float maxSeconds, float step = 1f / 60f) {
			if (cond == null) throw new ArgumentNullException("cond");
			if (step <= 0f) throw new ArgumentOutOfRangeException("step");
			double elapsed = 0;
			while (true) {
				if (cond()) return true;
				if (elapsed >= maxSeconds - 1e-4) return false;
				Frame(step);
				elapsed += step;
			}
		}

		/// <summary>Makes a scene loadable by SceneManager.LoadScene / Application.LoadLevel: <paramref name="build"/> creates its objects.</summary>
		public static void RegisterScene(string name, Action build) {
			if (name == null) throw new ArgumentNullException("name");
			if (build == null) throw new ArgumentNullException("build");
			PlayerLoop.s_SceneBuilders[name] = build;
		}

		/// <summary>Makes Resources.Load(<paramref name="path"/>) give a prefab: the object <paramref name="build"/> creates.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) {
			if (path == null) throw new ArgumentNullException("path");
			if (build == null) throw new ArgumentNullException("build");
			Resources.RegisterPrefab(path, build);
		}

		/// <summary>A click at <paramref name="point"/> (GUI space: pixels, origin top-left): in the next OnGUI pass the
		/// first GUI.Button whose rect holds it returns true, then the click is used up.</summary>
		public static void GUIClick(Vector2 point) { GUI.s_Click = point; }

		/// <summary>The controls the last OnGUI pass drew (Label, Box, Button), in drawing order.</summary>
		public static IList<GUIControl> GUIControls { get { return GUI.s_Drawn.AsReadOnly(); } }

		/// <summary>Clicks the middle of the button with this text that the last OnGUI pass drew; false if there is none.</summary>
		public static bool GUITap(string text) {
			foreach (GUIControl control in GUI.s_Drawn) {
				if (control.Kind != "Button" || control.Text != text) continue;
				GUIClick(control.Rect.center);
				return true;
			}
			return false;
		}

		/// <summary>Runs OnApplicationQuit on all live behaviours (once) and sets QuitRequested; Application.Quit calls it.</summary>
		public static void Quit() {
			if (QuitRequested) return;
			QuitRequested = true;
			PlayerLoop.Quit();
		}

		/// <summary>Whether Quit (or Application.Quit) was called since the last Reset; the host should stop running frames.</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>Runs OnApplicationPause(paused) on all live behaviours, as when the app goes to or comes back from the background.</summary>
		public static void Pause(bool paused) { PlayerLoop.Pause(paused); }

		/// <summary>
		/// Destroys every object at once (OnDisable/OnDestroy run) and clears all state: time, frame count, scenes, the
		/// registry, coroutines, invokes, input, the GUI's controls and click, screen size, reachability and the in-memory
		/// PlayerPrefs (read again from PrefsPath on next use). PrefsPath, ResourcesPath, Paced and the
		/// Application.logMessageReceived handlers are kept.
		/// </summary>
		public static void Reset() {
			PlayerLoop.Reset();
			Input.Reset();
			GUI.BeginPass();
			GUI.EndPass();
			Screen.width = Screen.DefaultWidth;
			Screen.height = Screen.DefaultHeight;
			Application.Reset();
			PlayerPrefs.Unload();
			Resources.ClearCache();
			QuitRequested = false;
			s_PaceOrigin = s_Wall.Elapsed.TotalSeconds;
		}

		/// <summary>
		/// The folder Resources.Load reads. Default: the "001_Network/Resources" folder found by walking up from the
		/// current directory, then from AppContext.BaseDirectory; null if there is none.
		/// </summary>
		public static string ResourcesPath {
			get {
				if (!s_ResourcesPathSet) {
					s_ResourcesPath = FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory);
					s_ResourcesPathSet = true;
				}
				return s_ResourcesPath;
			}
			set {
				s_ResourcesPath = value;
				s_ResourcesPathSet = true;
				Resources.ClearCache();
			}
		}

		static string FindResources(string start) {
			try {
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
					string candidate = Path.Combine(d.FullName, "001_Network", "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			} catch (Exception) {
				// An unreadable folder on the way up: no default.
			}
			return null;
		}

		/// <summary>
		/// The PlayerPrefs file. Default: casino-client/prefs.txt under the user's local application data folder. Null
		/// keeps prefs in memory only. Application.dataPath/persistentDataPath/temporaryCachePath are folders beside it.
		/// </summary>
		public static string PrefsPath {
			get {
				if (!s_PrefsPathSet) {
					s_PrefsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "casino-client", "prefs.txt");
					s_PrefsPathSet = true;
				}
				return s_PrefsPath;
			}
			set {
				s_PrefsPath = value;
				s_PrefsPathSet = true;
			}
		}

		/// <summary>When true, Frame sleeps so that unscaled game time never runs ahead of the wall clock (counted from
		/// when it was switched on, or from the last Reset). False by default: frames run as fast as they can.</summary>
		public static bool Paced {
			get { return s_Paced; }
			set {
				if (value && !s_Paced) s_PaceOrigin = s_Wall.Elapsed.TotalSeconds - PlayerLoop.s_UnscaledTime;
				s_Paced = value;
			}
		}
	}
}
