// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): the immediate-mode GUI draws nothing but
// notes the controls each OnGUI pass asks for and takes the host's click (EngineHost.GUIClick); gizmos draw nothing.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUIStyleState {
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle {
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public int fontSize { get; set; }
	}

	/// <summary>A control the last OnGUI pass drew (host part, not Unity API): its kind, text and rect in screen pixels
	/// (origin top-left), groups and scroll views already applied.</summary>
	public struct GUIControl {
		public string Kind;
		public string Text;
		public Rect Rect;
	}

	/// <summary>Draws nothing: Label, Box and Button note what they draw; Button is true for the host's click inside it,
	/// once; the other controls return the value they are given.</summary>
	public static class GUI {
		internal static readonly List<GUIControl> s_Drawn = new List<GUIControl>();
		static readonly Stack<Vector2> s_Offsets = new Stack<Vector2>();
		static Vector2 s_Offset;
		internal static Vector2? s_Click;

		public static void Label(Rect position, string text) { Draw("Label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, text); }
		public static void Box(Rect position, string text) { Draw("Box", position, text); }

		public static bool Button(Rect position, string text) {
			Rect drawn = Draw("Button", position, text);
			if (s_Click == null || !drawn.Contains(s_Click.Value)) return false;
			s_Click = null;
			return true;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
			BeginGroup(new Rect(position.position - scrollPosition, position.size));
			return scrollPosition;
		}

		public static void EndScrollView() { EndGroup(); }

		public static void BeginGroup(Rect position) {
			s_Offsets.Push(s_Offset);
			s_Offset += position.position;
		}

		public static void EndGroup() { s_Offset = s_Offsets.Pop(); }

		static Rect Draw(string kind, Rect position, string text) {
			Rect drawn = new Rect(position.position + s_Offset, position.size);
			s_Drawn.Add(new GUIControl { Kind = kind, Text = text, Rect = drawn });
			return drawn;
		}

		/// <summary>A new pass (once a frame, after LateUpdate): the controls of the last one are forgotten.</summary>
		internal static void BeginPass() {
			s_Drawn.Clear();
			s_Offsets.Clear();
			s_Offset = Vector2.zero;
		}

		/// <summary>The pass is over: a click no button took is used up too.</summary>
		internal static void EndPass() { s_Click = null; }
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
