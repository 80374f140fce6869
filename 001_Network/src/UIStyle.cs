using System;
using UnityEngine;

/// <summary>
/// How a node is drawn: the art of each state, padding, border, overflow, and the text settings
/// (font, size, colour, alignment, wrapping). The art is blank: sprite sizes are what the skin
/// sets (zero by default). Text is measured plainly: a character is FontSize * 0.5 wide, a line is
/// FontSize * 1.2 high.
/// </summary>
public class UIStyle
{
	// -------------------------------------------------------------------------
	#region Types
	// -------------------------------------------------------------------------

	/// <summary>How text wraps.</summary>
	public enum WrapStyles
	{
		NoWrap,
		Wrap
	}

	/// <summary>Width of a character as a share of the font size.</summary>
	public const float CHAR_WIDTH = 0.5f;
	/// <summary>Height of a line as a share of the font size.</summary>
	public const float LINE_HEIGHT = 1.2f;

	#endregion
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static UIStyle s_None;

	/// <summary>The style's name (the skin key).</summary>
	public string Name = string.Empty;

	public UIStyleState StateNormal = new UIStyleState();
	public UIStyleState StateHover = new UIStyleState();
	public UIStyleState StateActive = new UIStyleState();
	public UIStyleState StateFocused = new UIStyleState();

	public RectOffset Padding = new RectOffset();
	public RectOffset Border = new RectOffset();
	public RectOffset Overflow = new RectOffset();

	/// <summary>The font name.</summary>
	public string Font = string.Empty;
	public int FontSize = 16;
	public Color FontColor = Color.white;
	public TextAnchor Alignment = TextAnchor.UpperLeft;
	public Vector2 ContentOffset = Vector2.zero;
	/// <summary>Text is shrunk to fit its rect.</summary>
	public bool FitText = false;
	public WrapStyles WrapStyle = WrapStyles.NoWrap;
	public UITextEffect TextEffect = UITextEffect.None;
	public Color ShadowColor = Color.black;
	public Vector2 ShadowOffset = Vector2.zero;
	/// <summary>The art is drawn one sprite pixel per screen pixel.</summary>
	public bool PixelPerfect = false;
	/// <summary>The size of the hover art.</summary>
	public UISize HoverSize = new UISize(0f, 0f);
	/// <summary>The line height in points (0: FontSize * 1.2).</summary>
	public float LineHeightOverride = 0f;

	#endregion
	// -------------------------------------------------------------------------
	#region Construct
	// -------------------------------------------------------------------------

	public UIStyle() { }

	public UIStyle(string _Name) { Name = _Name ?? string.Empty; }

	/// <summary>A copy of the style (its states copied too).</summary>
	public UIStyle(UIStyle _Source)
	{
		if (_Source == null) return;
		Name = _Source.Name;
		StateNormal = new UIStyleState(_Source.StateNormal);
		StateHover = new UIStyleState(_Source.StateHover);
		StateActive = new UIStyleState(_Source.StateActive);
		StateFocused = new UIStyleState(_Source.StateFocused);
		Padding = Copy(_Source.Padding);
		Border = Copy(_Source.Border);
		Overflow = Copy(_Source.Overflow);
		Font = _Source.Font;
		FontSize = _Source.FontSize;
		FontColor = _Source.FontColor;
		Alignment = _Source.Alignment;
		ContentOffset = _Source.ContentOffset;
		FitText = _Source.FitText;
		WrapStyle = _Source.WrapStyle;
		TextEffect = _Source.TextEffect;
		ShadowColor = _Source.ShadowColor;
		ShadowOffset = _Source.ShadowOffset;
		PixelPerfect = _Source.PixelPerfect;
		HoverSize = _Source.HoverSize;
		LineHeightOverride = _Source.LineHeightOverride;
	}

	private static RectOffset Copy(RectOffset _Offset)
	{
		return _Offset == null ? new RectOffset() : new RectOffset(_Offset.left, _Offset.right, _Offset.top, _Offset.bottom);
	}

	/// <summary>The empty style: no art, default text.</summary>
	public static UIStyle none
	{
		get
		{
			if (s_None == null) s_None = new UIStyle("none");
			return s_None;
		}
	}

	#endregion
	// -------------------------------------------------------------------------
	#region States
	// -------------------------------------------------------------------------

	/// <summary>The art of that state.</summary>
	public UIStyleState GetStyleState(UIStyleStateType _State)
	{
		switch (_State)
		{
			case UIStyleStateType.Hover: return StateHover;
			case UIStyleStateType.Active: return StateActive;
			case UIStyleStateType.Focused: return StateFocused;
			default: return StateNormal;
		}
	}

	/// <summary>The sprite size of the normal state.</summary>
	public UISize SpriteSize { get { return StateNormal.SpriteSize; } }

	/// <summary>The sprite size of the normal state.</summary>
	public UISize GetSpriteSize() { return GetSpriteSize(UIStyleStateType.Normal); }

	/// <summary>The sprite size of that state (the normal one when the state has none).</summary>
	public UISize GetSpriteSize(UIStyleStateType _State, UISuffix _Suffix = UISuffix.None)
	{
		UISize size = GetStyleState(_State).SpriteSize;
		if (size.width == 0f && size.height == 0f) size = StateNormal.SpriteSize;
		return size;
	}

	public UIScaleMode GetScaleMode(UIStyleStateType _State) { return GetStyleState(_State).ScaleMode; }

	public UIReflectType GetReflectType(UIStyleStateType _State) { return GetStyleState(_State).ReflectType; }

	public Color GetColorMask(UIStyleStateType _State) { return GetStyleState(_State).ColorMask; }

	/// <summary>The text colour in that state.</summary>
	public Color GetFontColor(UIStyleStateType _State)
	{
		Color? c = GetStyleState(_State).TextColor;
		return c.HasValue ? c.Value : FontColor;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Rects
	// -------------------------------------------------------------------------

	/// <summary>The rect grown by the padding.</summary>
	public Rect AddPaddingToRect(Rect _Rect, UIStyleStateType _State = UIStyleStateType.Normal)
	{
		return Padding.Add(_Rect);
	}

	/// <summary>The rect shrunk by the padding.</summary>
	public Rect RemovePaddingFromRect(Rect _Rect, UIStyleStateType _State = UIStyleStateType.Normal)
	{
		return Padding.Remove(_Rect);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Text measure
	// -------------------------------------------------------------------------

	/// <summary>The height of one line of text.</summary>
	public float LineHeight { get { return LineHeightOverride > 0f ? LineHeightOverride : FontSize * LINE_HEIGHT; } }

	/// <summary>The height of one line of text.</summary>
	public float CalcLineHeight() { return LineHeight; }

	/// <summary>The width of one character.</summary>
	public float CharWidth { get { return FontSize * CHAR_WIDTH; } }

	/// <summary>The lines the text takes at that width (0: no wrapping).</summary>
	public string[] SplitLines(string _Text, float _Width)
	{
		if (string.IsNullOrEmpty(_Text)) return new string[0];
		string[] hard = _Text.Replace("\r\n", "\n").Split('\n');
		if (_Width <= 0f || CharWidth <= 0f) return hard;
		int perLine = Math.Max(1, (int)Math.Floor(_Width / CharWidth + 0.001f));
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
		foreach (string line in hard)
		{
			string rest = line;
			while (rest.Length > perLine)
			{
				int cut = rest.LastIndexOf(' ', perLine);
				if (cut <= 0) cut = perLine;
				lines.Add(rest.Substring(0, cut));
				rest = rest.Substring(cut).TrimStart(' ');
			}
			lines.Add(rest);
		}
		return lines.ToArray();
	}

	/// <summary>The size of the text on one line per hard line break.</summary>
	public Vector2 CalcSize(string _Text) { return CalcSize(_Text, 0f, false); }

	/// <summary>The size of the text wrapped at that width (0: no wrapping); with padding when asked.</summary>
	public Vector2 CalcSize(string _Text, float _Width, bool _WithPadding = false)
	{
		float inner = _Width > 0f && _WithPadding ? _Width - Padding.horizontal : _Width;
		string[] lines = SplitLines(_Text, inner);
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		Vector2 size = new Vector2(longest * CharWidth, lines.Length * LineHeight);
		if (_WithPadding) size += new Vector2(Padding.horizontal, Padding.vertical);
		return size;
	}

	/// <summary>The width of the text on one line.</summary>
	public float CalcWidth(string _Text, bool _WithPadding = false) { return CalcSize(_Text, 0f, _WithPadding).x; }

	/// <summary>The height of the text wrapped at that width.</summary>
	public float CalcHeight(string _Text, float _Width, bool _WithPadding = false) { return CalcSize(_Text, _Width, _WithPadding).y; }

	/// <summary>A size in points rounded up to whole screen pixels.</summary>
	public Vector2 CalcScreenSize(Vector2 _Size)
	{
		float px = UICamera.pixelSize <= 0f ? 1f : UICamera.pixelSize;
		return new Vector2(Mathf.Ceil(_Size.x * px) / px, Mathf.Ceil(_Size.y * px) / px);
	}

	/// <summary>The text size rounded up to whole screen pixels.</summary>
	public Vector2 CalcScreenSize(string _Text) { return CalcScreenSize(CalcSize(_Text)); }

	/// <summary>The text size wrapped at that width, rounded up to whole screen pixels.</summary>
	public Vector2 CalcScreenSize(string _Text, float _Width, bool _WithPadding = false) { return CalcScreenSize(CalcSize(_Text, _Width, _WithPadding)); }

	/// <summary>The text width rounded up to whole screen pixels.</summary>
	public float CalcScreenWidth(string _Text, bool _WithPadding = false) { return CalcScreenSize(CalcSize(_Text, 0f, _WithPadding)).x; }

	/// <summary>The text height wrapped at that width, rounded up to whole screen pixels.</summary>
	public float CalcScreenHeight(string _Text, float _Width, bool _WithPadding = false) { return CalcScreenSize(CalcSize(_Text, _Width, _WithPadding)).y; }

	/// <summary>A copy of the style whose font size makes the text fit the width and height.</summary>
	public UIStyle GetFitStyle(string _Text, float _Width, float _Height)
	{
		UIStyle fit = new UIStyle(this);
		while (fit.FontSize > 1)
		{
			Vector2 size = fit.CalcSize(_Text, WrapStyle == WrapStyles.Wrap ? _Width : 0f);
			if (size.x <= _Width && size.y <= _Height) break;
			fit.FontSize--;
		}
		return fit;
	}

	#endregion

	public override string ToString() { return "UIStyle(" + Name + ")"; }
}
