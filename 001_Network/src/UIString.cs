using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text as laid out by a style in a width: its lines (wrapped as the style wraps them), its size,
/// and the quads of its glyphs, placed by the style's alignment (character width and line height
/// come from the style's plain text measure).
/// </summary>
public class UIString
{
	#region Fields

	private string m_Text;
	private UIStyle m_Style;
	private float m_Width;
	private string[] m_Lines;
	private Vector2 m_Size;

	#endregion

	#region Construction

	/// <summary>Lays _Text out with _Style in _Width points (0: no wrapping).</summary>
	public UIString(string _Text, UIStyle _Style, float _Width)
	{
		m_Text = _Text ?? string.Empty;
		m_Style = _Style ?? UIStyle.none;
		m_Width = _Width;
		m_Lines = m_Style.SplitLines(m_Text, m_Width);
		m_Size = m_Style.CalcSize(m_Text, m_Width);
	}

	/// <summary>The text on one line per hard line break, with the default style.</summary>
	public UIString(string _Text) : this(_Text, UIStyle.none, 0f) { }

	public static implicit operator string(UIString _String)
	{
		return _String == null ? null : _String.Text;
	}

	#endregion

	#region Properties

	/// <summary>The text.</summary>
	public string Text { get { return m_Text; } }

	/// <summary>The style it is laid out with.</summary>
	public UIStyle Style { get { return m_Style; } }

	/// <summary>The width it is wrapped in (0: not wrapped).</summary>
	public float Width { get { return m_Width; } }

	/// <summary>The lines.</summary>
	public string[] Lines { get { return m_Lines; } }

	/// <summary>The size of the laid out text.</summary>
	public Vector2 Size { get { return m_Size; } }

	/// <summary>No visible text.</summary>
	public bool IsEmpty { get { return m_Text.Length == 0; } }

	#endregion

	#region Layout

	/// <summary>
	/// The glyph quads of the text in _Rect, aligned as the style says (spaces take room but get no
	/// quad); UVs are empty, since no font texture is drawn.
	/// </summary>
	public List<UIQuad> GetQuads(Rect _Rect, Color _Color)
	{
		List<UIQuad> quads = new List<UIQuad>();
		float charWidth = m_Style.CharWidth;
		float lineHeight = m_Style.LineHeight;
		float top = _Rect.y;
		float freeY = _Rect.height - m_Lines.Length * lineHeight;
		switch (m_Style.Alignment)
		{
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				top += freeY * 0.5f;
				break;
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				top += freeY;
				break;
		}
		for (int line = 0; line < m_Lines.Length; line++)
		{
			string text = m_Lines[line];
			float freeX = _Rect.width - text.Length * charWidth;
			float left = _Rect.x;
			switch (m_Style.Alignment)
			{
				case TextAnchor.UpperCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.LowerCenter:
					left += freeX * 0.5f;
					break;
				case TextAnchor.UpperRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerRight:
					left += freeX;
					break;
			}
			for (int i = 0; i < text.Length; i++)
			{
				if (char.IsWhiteSpace(text[i]))
					continue;
				quads.Add(new UIQuad(new Rect(left + i * charWidth, top + line * lineHeight, charWidth, lineHeight), new Rect(0f, 0f, 0f, 0f), _Color, text[i]));
			}
		}
		return quads;
	}

	public override string ToString()
	{
		return m_Text;
	}

	#endregion
}
