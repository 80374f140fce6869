// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
namespace UnityEngine {
	/// <summary>The screen of a landscape phone; the host may change the size.</summary>
	public static class Screen {
		internal const int DefaultWidth = 1280;
		internal const int DefaultHeight = 720;

		/// <summary>Pixels across; 1280 by default. The setter is a host member (Unity's is read-only).</summary>
		public static int width { get; set; } = DefaultWidth;

		/// <summary>Pixels down; 720 by default. The setter is a host member (Unity's is read-only).</summary>
		public static int height { get; set; } = DefaultHeight;
	}
}
