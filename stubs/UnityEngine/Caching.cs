// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
namespace UnityEngine {
	/// <summary>The download cache; there is none to wait for.</summary>
	public static class Caching {
		public static bool ready { get { return true; } }
	}
}
