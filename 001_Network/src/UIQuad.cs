using UnityEngine;

/// <summary>
/// One quad of rendered UI: a glyph of a text or a sprite, with its rect in the node's local
/// coordinates (points), its rect in the texture (0..1), its colour and the character it shows
/// ('\0' for a sprite).
/// </summary>
public class UIQuad
{
	#region Public

	public UIQuad(Rect _Rect, Rect _UV, Color _Color, char _Character)
	{
		Rect = _Rect;
		UV = _UV;
		Color = _Color;
		Character = _Character;
	}

	public UIQuad(Rect _Rect, Rect _UV, Color _Color) : this(_Rect, _UV, _Color, '\0') { }

	/// <summary>The rect in local coordinates.</summary>
	public Rect Rect { get; set; }

	/// <summary>The rect in the texture (0..1).</summary>
	public Rect UV { get; set; }

	/// <summary>The colour.</summary>
	public Color Color { get; set; }

	/// <summary>The character shown ('\0' for a sprite).</summary>
	public char Character { get; set; }

	/// <summary>The quad shows a character.</summary>
	public bool IsGlyph { get { return Character != '\0'; } }

	public override string ToString()
	{
		return IsGlyph ? string.Format("'{0}' {1}", Character, Rect) : string.Format("sprite {0}", Rect);
	}

	#endregion
}
