// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>The running app: an Android phone on a local network.</summary>
	public static class Application {
		/// <summary>Receives each logged message.</summary>
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Fired for each Debug message (on the thread that logged it).</summary>
		public static event LogCallback logMessageReceived;

		/// <summary>Fired for each Debug message, from any thread.</summary>
		public static event LogCallback logMessageReceivedThreaded;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static bool isPlaying { get { return true; } }

		/// <summary>Scenes load between frames here, never in the background.</summary>
		public static bool isLoadingLevel { get { return false; } }

		/// <summary>ReachableViaLocalAreaNetwork by default. The setter is a host member (Unity's is read-only).</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Kept but not used: the host sets the pace.</summary>
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The "data" folder beside the PlayerPrefs file.</summary>
		public static string dataPath { get { return Folder("data"); } }

		/// <summary>The "persistent" folder beside the PlayerPrefs file.</summary>
		public static string persistentDataPath { get { return Folder("persistent"); } }

		/// <summary>The "cache" folder beside the PlayerPrefs file.</summary>
		public static string temporaryCachePath { get { return Folder("cache"); } }

		static string Folder(string name) {
			string prefs = EngineHost.PrefsPath;
			string root = string.IsNullOrEmpty(prefs) ? Path.Combine(Path.GetTempPath(), "casino-client") : Path.GetDirectoryName(Path.GetFullPath(prefs));
			string path = Path.Combine(root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>Loads the scene registered under that name (see SceneManager.LoadScene).</summary>
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

		/// <summary>No browser here: the URL is only logged.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		/// <summary>Runs OnApplicationQuit on the live behaviours and marks EngineHost.QuitRequested.</summary>
		public static void Quit() { EngineHost.Quit(); }

		internal static void Report(string condition, string stackTrace, LogType type) {
			Fire(logMessageReceivedThreaded, condition, stackTrace, type);
			Fire(logMessageReceived, condition, stackTrace, type);
		}

		/// <summary>Calls each handler; one that throws is reported on standard error only, so logging cannot loop.</summary>
		static void Fire(LogCallback handlers, string condition, string stackTrace, LogType type) {
			if (handlers == null) return;
			foreach (LogCallback h in handlers.GetInvocationList()) {
				try {
					h(condition, stackTrace, type);
				} catch (Exception e) {
					Console.Error.WriteLine("Exception in a log handler: " + e);
				}
			}
		}

		internal static void Reset() {
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
		}
	}
}
