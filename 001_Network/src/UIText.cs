using UnityEngine;

/// <summary>
/// A text node: the text drawn in its rect with a style (font size, colour, alignment, padding).
/// Measured plainly (see UIStyle); there is no drawing, the text shows in the printed tree.
/// </summary>
[AddComponentMenu("UI/Text")]
public class UIText : UINode
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	protected string m_Text = string.Empty;
	protected UIStyle m_TextStyle = UIStyle.none;
	protected UIStyleStateType m_State = UIStyleStateType.Normal;
	protected bool m_PixelPerfect = true;
	protected int? m_MaxLines = null;

	#endregion
	// -------------------------------------------------------------------------
	#region Create
	// -------------------------------------------------------------------------

	/// <summary>A text node; the first five parameter names are those its named callers use (UIShootout, UIStoreTierView).</summary>
	public static UIText Create(UINode parent, string id, Rect box, string title, UIStyle style, bool _PixelPerfect = true, int? _MaxLines = null)
	{
		UIText text = UITools.CreateObject<UIText>(parent, id);
		text.Create(box, title, UIStyleStateType.Normal, style, _PixelPerfect, _MaxLines);
		return text;
	}

	/// <summary>A text node without a style yet (UIStyle.none); the caller sets TextStyle afterwards.</summary>
	public static UIText Create(UINode _Group, string _ID, Rect _Rect, string _Text)
	{
		return Create(_Group, _ID, _Rect, _Text, null);
	}

	/// <summary>Sets the rect, the text and the style.</summary>
	public virtual void Create(Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style, bool _PixelPerfect = true, int? _MaxLines = null)
	{
		base.Create(_Rect);
		m_Text = _Text ?? string.Empty;
		m_State = _State;
		m_TextStyle = _Style ?? UIStyle.none;
		m_PixelPerfect = _PixelPerfect;
		m_MaxLines = _MaxLines;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	/// <summary>The text shown.</summary>
	public virtual string Text
	{
		get { return m_Text; }
		set { m_Text = value ?? string.Empty; }
	}

	/// <summary>The style of the text.</summary>
	public UIStyle TextStyle
	{
		get { return m_TextStyle; }
		set { m_TextStyle = value ?? UIStyle.none; }
	}

	/// <summary>The style state the text is drawn in.</summary>
	public UIStyleStateType TextState
	{
		get { return m_State; }
		set { m_State = value; }
	}

	/// <summary>The text as drawn: wrapped to the rect when the style wraps, cut to the line limit.</summary>
	public string RenderedText
	{
		get
		{
			UIStyle style = m_TextStyle ?? UIStyle.none;
			float width = style.WrapStyle == UIStyle.WrapStyles.Wrap ? style.Padding.Remove(RectInLCS).width : 0f;
			string[] lines = style.SplitLines(m_Text, width);
			if (m_MaxLines.HasValue && lines.Length > m_MaxLines.Value && m_MaxLines.Value > 0)
			{
				string[] cut = new string[m_MaxLines.Value];
				System.Array.Copy(lines, cut, cut.Length);
				lines = cut;
			}
			return string.Join("\n", lines);
		}
	}

	/// <summary>The rect the text takes inside RectInLCS (aligned by the style).</summary>
	public Rect Bounding
	{
		get
		{
			UIStyle style = m_TextStyle ?? UIStyle.none;
			Rect inner = style.Padding.Remove(RectInLCS);
			Vector2 size = style.CalcSize(RenderedText);
			size.x = Mathf.Min(size.x, Mathf.Max(inner.width, 0f));
			return new Rect(UITools.GetHorzOffset(inner, size.x, style.Alignment) + style.ContentOffset.x,
				UITools.GetVertOffset(inner, size.y, style.Alignment) + style.ContentOffset.y, size.x, size.y);
		}
	}

	/// <summary>The drawn text colour: the style's times the node's final colour.</summary>
	public Color TextColorFinal { get { return (m_TextStyle ?? UIStyle.none).GetFontColor(m_State) * GetColorFinal(); } }

	/// <summary>The text is not snapped to screen pixels.</summary>
	public void DisablePixelPerfect() { m_PixelPerfect = false; }

	public override string DisplayText { get { return m_Text; } }

	#endregion
}
