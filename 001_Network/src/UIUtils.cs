using System;
using UnityEngine;

/// <summary>
/// Builders of the common UI parts: dialog frames and close buttons, inner frames, toggles,
/// separators, backgrounds, help lines. The art is blank: frames and backgrounds are nodes with
/// their style names, so they show in the printed tree.
/// </summary>
public static class UIUtils
{
	// -------------------------------------------------------------------------
	#region Types
	// -------------------------------------------------------------------------

	/// <summary>The screen backgrounds.</summary>
	public enum EBackroundType
	{
		Main,
		Lobby
	}

	/// <summary>The size of the dialog close button.</summary>
	public const float CLOSE_BUTTON_SIZE = 50f;

	#endregion
	// -------------------------------------------------------------------------
	#region Dialogs
	// -------------------------------------------------------------------------

	/// <summary>The window frame style, with room for a close button or without.</summary>
	public static UIStyle GetWindowFrameStyle(bool _WithClose)
	{
		return UIRender.GetStyle(_WithClose ? "dialog_frame_close" : "dialog_frame");
	}

	/// <summary>A dialog frame of the default style; returns the frame rect.</summary>
	public static Rect CreateDialogFrame(UINode _Group, string _ID, Rect _Rect)
	{
		return CreateDialogFrame(_Group, _ID, _Rect, GetWindowFrameStyle(false), UIRender.GetStyle("dialog_background"), UIStyle.none, UIStyle.none);
	}

	/// <summary>A dialog frame with its background, rays and tile layers; returns the frame rect.</summary>
	public static Rect CreateDialogFrame(UINode _Group, string _ID, Rect _Rect, UIStyle _Frame, UIStyle _Background = null, UIStyle _Rays = null, UIStyle _Tile = null)
	{
		UINode node = UINode.Create(_Group, _ID, _Rect);
		if (_Background != null && _Background != UIStyle.none) UIFrame.Create(node, "background", node.RectInLCS, _Background);
		if (_Rays != null && _Rays != UIStyle.none) UIFrame.Create(node, "rays", node.RectInLCS, _Rays);
		if (_Tile != null && _Tile != UIStyle.none) UIFrame.Create(node, "tile", node.RectInLCS, _Tile);
		UIFrame.Create(node, "border", node.RectInLCS, _Frame ?? UIStyle.none);
		return _Rect;
	}

	/// <summary>A dialog frame of that style; the flag adds the background layer.</summary>
	public static Rect CreateDialogFrame(UINode _Group, string _ID, Rect _Rect, UIStyle _Frame, bool _WithBackground)
	{
		return CreateDialogFrame(_Group, _ID, _Rect, _Frame, _WithBackground ? UIRender.GetStyle("dialog_background") : null, null, null);
	}

	/// <summary>A whole dialog window (frame and background) filling the rect.</summary>
	public static UINode CreateDialogWindow(UINode _Group, string _ID, Rect _Rect)
	{
		UINode node = UINode.Create(_Group, _ID, _Rect);
		CreateDialogFrame(node, "frame", node.RectInLCS, GetWindowFrameStyle(false), UIRender.GetStyle("dialog_background"), null, null);
		return node;
	}

	/// <summary>The close button at the top right of a dialog frame.</summary>
	public static UIButton CreateDialogFrameButtonClose(UINode _Group, Rect _Rect, UIStyle _Frame, Action _Close, bool _Append = true)
	{
		Rect r = new Rect(_Rect.xMax - CLOSE_BUTTON_SIZE, _Rect.y, CLOSE_BUTTON_SIZE, CLOSE_BUTTON_SIZE);
		if (_Append) r = new Rect(_Rect.xMax - CLOSE_BUTTON_SIZE * 0.5f, _Rect.y - CLOSE_BUTTON_SIZE * 0.5f, CLOSE_BUTTON_SIZE, CLOSE_BUTTON_SIZE);
		UIButton button = UIButton.Create(_Group, "button_close", r, string.Empty, UIRender.GetStyle("dialog_button_close"), _Close);
		button.HotKey = KeyCode.Escape;
		return button;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Frames and parts
	// -------------------------------------------------------------------------

	/// <summary>An inner frame filling the rect; the callback makes the content in the rect inside the frame.</summary>
	public static UINode CreateInnerFrame(UINode _Group, Rect _Rect, Action<Rect> _CreateInner = null, bool _WithBackground = true)
	{
		UIStyle style = UIRender.GetStyle("menu_inner_frame");
		UINode node = UINode.Create(_Group, "inner_frame", _Rect);
		if (_WithBackground) UIFrame.Create(node, "background", node.RectInLCS, UIRender.GetStyle("menu_inner_frame_background"));
		if (_CreateInner != null) _CreateInner(style.Padding.Remove(_Rect));
		UIFrame.Create(node, "frame", node.RectInLCS, style);
		return node;
	}

	/// <summary>A button frame filling the rect.</summary>
	public static UIFrame CreateButtonFrame(UINode _Group, string _ID, Rect _Rect)
	{
		return UIFrame.Create(_Group, _ID, _Rect, UIRender.GetStyle("button_frame"));
	}

	/// <summary>An on/off switch in the rect; the callback gets the new value and answers whether to keep it.</summary>
	public static UIToggle CreateToggle(UINode _Group, Rect _Rect, bool _Value, Func<bool, bool> _OnChanged)
	{
		UIToggle toggle = null;
		toggle = UIToggle.Create(_Group, "toggle", _Rect, _Value, string.Empty, UIRender.GetStyle("settings_toggle"), delegate(bool _New)
		{
			if (_OnChanged != null && !_OnChanged(_New) && toggle.IsNotNULL()) toggle.Toggled = !_New;
		});
		return toggle;
	}

	/// <summary>
	/// The same switch; _TurnOnButton gets the button that turns it on (the switch itself), for
	/// the callers that point at it later (the multiview guide).
	/// </summary>
	public static UIToggle CreateToggle(UINode _Group, Rect _Rect, bool _Value, Func<bool, bool> _OnChanged, out UIButton _TurnOnButton)
	{
		UIToggle toggle = CreateToggle(_Group, _Rect, _Value, _OnChanged);
		_TurnOnButton = toggle;
		return toggle;
	}

	/// <summary>A vertical separator line in the rect.</summary>
	public static UINode CreateVertBorderSeparator(UINode _Group, Rect _Rect)
	{
		return UIFrame.Create(_Group, "separator", _Rect, UIRender.GetStyle("separator_vert_border"));
	}

	/// <summary>A vertical separator between buttons.</summary>
	public static UINode CreateVertButtonSeparator(UINode _Group, Rect _Rect)
	{
		return UIFrame.Create(_Group, "separator", _Rect, UIRender.GetStyle("separator_vert_button"));
	}

	/// <summary>The screen background of that kind filling the node.</summary>
	public static UINode CreateBackground(UINode _Group, EBackroundType _Type)
	{
		UINode node = UIFrame.Create(_Group, "background", _Group != null ? _Group.RectInLCS : UICamera.viewPort, UIRender.GetStyle(_Type == EBackroundType.Main ? "background_main" : "background_lobby"));
		node.IgnoreEvents = true;
		return node;
	}

	/// <summary>A help line (text) in the rect.</summary>
	public static UIText CreateHelp(UINode _Group, Rect _Rect, string _Text)
	{
		return UIText.Create(_Group, "help", _Rect, _Text, UIRender.GetStyle("dialog_help"));
	}

	/// <summary>Shows a node in its active colour (enabled) or dimmed.</summary>
	public static void SetActiveColor(UINode _Node, bool _Active)
	{
		if (_Node.IsNULL()) return;
		_Node.Color = _Active ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Helpers
	// -------------------------------------------------------------------------

	/// <summary>A point in the transform's local coordinates, in its parent's coordinates.</summary>
	public static Vector2 LCStoPCS(Transform _Transform, Vector2 _Point)
	{
		if (_Transform == null) return _Point;
		Vector3 p = _Transform.localPosition;
		Vector3 s = _Transform.localScale;
		return new Vector2(p.x + _Point.x * s.x, p.y + _Point.y * s.y);
	}

	/// <summary>A blurred copy of the texture (the art is blank: the texture itself).</summary>
	public static Texture2D BlurTexture(Texture2D _Texture)
	{
		return _Texture;
	}

	/// <summary>The strings joined with the separator, empty ones left out.</summary>
	public static string ConcatenateStrings(string[] _Strings, string _Separator = ", ")
	{
		System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
		if (_Strings != null) foreach (string s in _Strings) if (!string.IsNullOrEmpty(s)) parts.Add(s);
		return string.Join(_Separator ?? string.Empty, parts.ToArray());
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Chips
	// -------------------------------------------------------------------------

	/// <summary>The poker chip values, largest first; each has its style "poker_chip_" + value.</summary>
	private static readonly long[] POKER_CHIP_VALUES = { 1000000000L, 100000000L, 10000000L, 1000000L, 100000L, 25000L, 5000L, 1000L, 500L, 100L, 25L, 5L, 1L };

	/// <summary>
	/// The style of a roulette chip of that colour, as on the control bar's chips
	/// ("game_control_chip_red" ...), with the "_hd" suffix for the HD skin. Unknown gives UIStyle.none.
	/// </summary>
	public static UIStyle GetChipStyle(ChipType _Type, bool _HD)
	{
		if (_Type == ChipType.Unknown)
			return UIStyle.none;
		return UIRender.GetStyle("game_control_chip_" + _Type.ToString().ToLowerInvariant() + (_HD ? "_hd" : string.Empty));
	}

	/// <summary>
	/// The poker chips that make up _Value, one style name a chip, largest first (the bottom of a
	/// pile): 1130 gives poker_chip_1000, poker_chip_100, poker_chip_25, poker_chip_5. Zero or less gives none.
	/// </summary>
	public static System.Collections.Generic.List<string> GetChipStyleFromValue(this long _Value)
	{
		System.Collections.Generic.List<string> styles = new System.Collections.Generic.List<string>();
		long rest = _Value;
		foreach (long chip in POKER_CHIP_VALUES)
		{
			while (rest >= chip)
			{
				styles.Add("poker_chip_" + chip);
				rest -= chip;
			}
		}
		return styles;
	}

	#endregion
}
