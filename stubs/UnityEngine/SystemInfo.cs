// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;

namespace UnityEngine {
	/// <summary>Facts about the device, as plain values.</summary>
	public static class SystemInfo {
		const string IdKey = "unity.deviceUniqueIdentifier";

		/// <summary>A stable id for this install: made once and kept in PlayerPrefs.</summary>
		public static string deviceUniqueIdentifier {
			get {
				string id = PlayerPrefs.GetString(IdKey, null);
				if (string.IsNullOrEmpty(id)) {
					id = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString(IdKey, id);
				}
				return id;
			}
		}

		public static string deviceModel { get { return "Stand-in Android device"; } }

		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }

		public static bool supportsVibration { get { return false; } }
	}

	/// <summary>Phone features.</summary>
	public static class Handheld {
		/// <summary>Nothing to vibrate here.</summary>
		public static void Vibrate() {
		}
	}
}
