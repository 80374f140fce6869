// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	/// <summary>
	/// Saved settings: kept in memory, read lazily from EngineHost.PrefsPath and written back on Save and on each
	/// change. The file is plain text, one key a line: a type letter (i, f or s), a tab, the key, a tab, the value;
	/// backslash, tab, newline and carriage return are escaped as \\, \t, \n and \r.
	/// </summary>
	public static class PlayerPrefs {
		static readonly object s_Lock = new object();
		static Dictionary<string, KeyValuePair<char, string>> s_Values;
		static string s_LoadedPath;

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue) {
			string v = Get(key, 'i');
			int result;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue) {
			string v = Get(key, 'f');
			float result;
			return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }

		public static void SetString(string key, string value) { Set(key, 's', value ?? string.Empty); }

		public static bool HasKey(string key) {
			lock (s_Lock) return Values().ContainsKey(key ?? string.Empty);
		}

		public static void DeleteKey(string key) {
			lock (s_Lock) {
				if (Values().Remove(key ?? string.Empty)) Write();
			}
		}

		public static void DeleteAll() {
			lock (s_Lock) {
				Values().Clear();
				Write();
			}
		}

		/// <summary>Writes the prefs file (it is also written on each change).</summary>
		public static void Save() {
			lock (s_Lock) {
				Values();
				Write();
			}
		}

		/// <summary>Forgets the in-memory values; they are read again from the file on next use. Used by EngineHost.Reset.</summary>
		internal static void Unload() {
			lock (s_Lock) {
				s_Values = null;
				s_LoadedPath = null;
			}
		}

		static string Get(string key, char type) {
			lock (s_Lock) {
				KeyValuePair<char, string> v;
				return Values().TryGetValue(key ?? string.Empty, out v) && v.Key == type ? v.Value : null;
			}
		}

		static void Set(string key, char type, string value) {
			lock (s_Lock) {
				Values()[key ?? string.Empty] = new KeyValuePair<char, string>(type, value);
				Write();
			}
		}

		/// <summary>The values, loaded from the file when not loaded yet or when EngineHost.PrefsPath has changed.</summary>
		static Dictionary<string, KeyValuePair<char, string>> Values() {
			string path = EngineHost.PrefsPath;
			if (s_Values != null && s_LoadedPath == path) return s_Values;
			s_Values = new Dictionary<string, KeyValuePair<char, string>>();
			s_LoadedPath = path;
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return s_Values;
			try {
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
					string[] parts = line.Split('\t');
					if (parts.Length != 3 || parts[0].Length != 1) continue;
					s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
				}
			} catch (IOException e) {
				Console.Error.WriteLine("PlayerPrefs: cannot read " + path + ": " + e.Message);
			}
			return s_Values;
		}

		static void Write() {
			string path = s_LoadedPath;
			if (string.IsNullOrEmpty(path)) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, KeyValuePair<char, string>> kv in s_Values) {
				sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			}
			try {
				string dir = Path.GetDirectoryName(Path.GetFullPath(path));
				if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
				string temp = path + ".tmp";
				File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
				File.Move(temp, path, true);
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				Console.Error.WriteLine("PlayerPrefs: cannot write " + path + ": " + e.Message);
			}
		}

		static string Escape(string s) {
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s) {
				switch (c) {
					case '\\': sb.Append("\\\\"); break;
					case '\t': sb.Append("\\t"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length) {
					sb.Append(c);
					continue;
				}
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}
	}
}
