// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
	/// <summary>Single replaces the loaded scenes (objects kept by DontDestroyOnLoad survive); Additive adds one.</summary>
	public enum LoadSceneMode {
		Single = 0,
		Additive = 1,
	}

	/// <summary>A scene by name; valid when it is loaded or being loaded.</summary>
	public struct Scene {
		readonly string m_Name;

		internal Scene(string name) { m_Name = name; }

		public string name { get { return m_Name; } }

		public bool isLoaded { get { return m_Name != null && PlayerLoop.s_LoadedScenes.Contains(m_Name); } }

		public bool IsValid() { return m_Name != null && (isLoaded || IsPending(m_Name)); }

		internal static bool IsPending(string name) {
			foreach (KeyValuePair<string, LoadSceneMode> p in PlayerLoop.s_PendingLoads) {
				if (p.Key == name) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Loads the scenes registered with EngineHost.RegisterScene. Like Unity, a load happens at the start of the next
	/// frame: Single destroys every object not kept by DontDestroyOnLoad, then the scene's build runs.
	/// </summary>
	public static class SceneManager {
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) {
			if (sceneName == null || !PlayerLoop.s_SceneBuilders.ContainsKey(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			PlayerLoop.s_PendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
		}

		/// <summary>Queues the load like LoadScene; yielding the operation waits until the scene is loaded.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
			LoadScene(sceneName, mode);
			return new AsyncOperation(sceneName);
		}

		/// <summary>Destroys at once the root objects of that scene; false if it was not loaded.</summary>
		public static bool UnloadScene(string sceneName) { return PlayerLoop.UnloadScene(sceneName); }

		/// <summary>The loaded (or loading) scene of that name; an invalid Scene when there is none.</summary>
		public static Scene GetSceneByName(string name) {
			if (name != null && (PlayerLoop.s_LoadedScenes.Contains(name) || Scene.IsPending(name))) return new Scene(name);
			return new Scene(null);
		}

		/// <summary>Makes new objects go to that scene; like Unity, it throws for a scene that is still loading.</summary>
		public static bool SetActiveScene(Scene scene) {
			if (!scene.IsValid()) return false;
			if (!scene.isLoaded) throw new System.ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
			PlayerLoop.s_ActiveScene = scene.name;
			return true;
		}
	}
}
