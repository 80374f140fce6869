// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	/// <summary>
	/// Loads assets from the folder EngineHost.ResourcesPath. A path "a/b" names the file a/b.txt, .xml, .json or
	/// .bytes, else any file a/b.* (names compared without case when no exact match). Files come back as TextAssets;
	/// any other type asked for gets a blank placeholder of that type when the file exists (a texture of the PNG's
	/// size). Prefabs (GameObject) have no data here: null, unless the host registered one (EngineHost.RegisterPrefab).
	/// </summary>
	public static class Resources {
		static readonly string[] s_Extensions = { ".txt", ".xml", ".json", ".bytes" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>();

		internal static void RegisterPrefab(string path, Func<GameObject> build) {
			lock (s_Cache) s_Prefabs[path] = build;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>The asset at the path as the type, or null when there is no such file or it cannot be that type.</summary>
		public static Object Load(string path, Type systemTypeInstance) {
			if (path == null || systemTypeInstance == null) return null;
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			lock (s_Cache) {
				if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
			}
			Func<GameObject> prefab;
			lock (s_Cache) s_Prefabs.TryGetValue(path, out prefab);
			string file = prefab == null ? FindFile(path) : null;
			if (prefab == null && file == null) return null;
			Object asset = prefab != null ? Template(prefab, systemTypeInstance) : Make(file, systemTypeInstance);
			if (asset == null) return null;
			if (file != null) asset.name = Path.GetFileNameWithoutExtension(file);
			lock (s_Cache) s_Cache[key] = asset;
			return asset;
		}

		/// <summary>A registered prefab: the object it builds, kept across scene loads, for Instantiate to clone.</summary>
		static Object Template(Func<GameObject> build, Type type) {
			if (!type.IsAssignableFrom(typeof(GameObject))) return null;
			GameObject template = build();
			Object.DontDestroyOnLoad(template);
			return template;
		}

		static Object Make(string file, Type type) {
			if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file));
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			if (type.IsAssignableFrom(typeof(Texture2D))) return BlankTexture(File.ReadAllBytes(file));
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return LoadScriptableObject(file, type);
			try {
				return (Object)Activator.CreateInstance(type, true);
			} catch (MissingMethodException) {
				return null;
			}
		}

		/// <summary>
		/// A settings asset: a new instance whose public fields are set from the file's JSON object,
		/// as Unity's JsonUtility does (fields the file does not name keep their defaults).
		/// </summary>
		static Object LoadScriptableObject(string file, Type type) {
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			try {
				using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file))) {
					foreach (System.Text.Json.JsonProperty prop in doc.RootElement.EnumerateObject()) {
						System.Reflection.FieldInfo field = type.GetField(prop.Name);
						if (field != null)
							field.SetValue(asset, System.Text.Json.JsonSerializer.Deserialize(prop.Value.GetRawText(), field.FieldType));
					}
				}
			} catch (System.Text.Json.JsonException e) {
				Debug.LogException(e);
			}
			return asset;
		}

		/// <summary>A blank texture of the image's size (read from a PNG header), else 2x2.</summary>
		internal static Texture2D BlankTexture(byte[] data) {
			int w = 2, h = 2;
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G') {
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				if (w <= 0 || h <= 0 || w > 16384 || h > 16384) w = h = 2;
			}
			return new Texture2D(w, h, TextureFormat.RGBA32, false);
		}

		static string FindFile(string path) {
			string root = EngineHost.ResourcesPath;
			if (string.IsNullOrEmpty(root)) return null;
			string rel = path.Replace('\\', '/').Trim('/');
			if (rel.Length == 0) return null;
			string full = Path.Combine(root, rel.Replace('/', Path.DirectorySeparatorChar));
			foreach (string ext in s_Extensions) {
				if (File.Exists(full + ext)) return full + ext;
			}
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) dir = FindDirIgnoringCase(root, Path.GetDirectoryName(rel.Replace('/', Path.DirectorySeparatorChar)));
			if (dir == null) return null;
			string loose = null;
			foreach (string f in Directory.GetFiles(dir)) {
				string stem = Path.GetFileNameWithoutExtension(f);
				if (stem == name) return f;
				if (loose == null && string.Equals(stem, name, StringComparison.OrdinalIgnoreCase)) loose = f;
			}
			return loose;
		}

		static string FindDirIgnoringCase(string root, string rel) {
			string dir = root;
			if (string.IsNullOrEmpty(rel)) return dir;
			foreach (string part in rel.Split(Path.DirectorySeparatorChar)) {
				string next = null;
				foreach (string d in Directory.GetDirectories(dir)) {
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) {
						next = d;
						break;
					}
				}
				if (next == null) return null;
				dir = next;
			}
			return dir;
		}

		/// <summary>Nothing is held that could be freed; returns at once.</summary>
		public static void UnloadUnusedAssets() {
		}

		/// <summary>Forgets the asset so the next Load reads the file again.</summary>
		public static void UnloadAsset(Object assetToUnload) {
			lock (s_Cache) {
				foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache)) {
					if (ReferenceEquals(kv.Value, assetToUnload)) s_Cache.Remove(kv.Key);
				}
			}
		}

		internal static void ClearCache() {
			lock (s_Cache) s_Cache.Clear();
		}
	}
}
