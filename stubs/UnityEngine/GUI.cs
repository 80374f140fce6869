// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): the immediate-mode GUI and gizmos draw nothing.
namespace UnityEngine {
	public class GUIStyleState {
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle {
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public int fontSize { get; set; }
	}

	/// <summary>Draws nothing and is never clicked: Button is false, controls return the value they are given.</summary>
	public static class GUI {
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
