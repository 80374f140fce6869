// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): 3D text holds its text and draws nothing.
namespace UnityEngine {
	public enum TextAnchor {
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}

	public enum TextAlignment {
		Left = 0,
		Center = 1,
		Right = 2,
	}

	public class TextMesh : Component {
		string m_Text = string.Empty;

		/// <summary>Never null: null is stored as empty, as in Unity.</summary>
		public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public float characterSize { get; set; } = 1f;
	}
}
