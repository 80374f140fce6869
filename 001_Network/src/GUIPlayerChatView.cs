using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat bubble over a seated player: when the table hands it a chat line of that player it
/// shows the text next to the player's view, aligned as the table says (left, centre or right of
/// the seat, arrow on top or at the bottom), then fades.
/// </summary>
public class GUIPlayerChatView : GUIChatView
{
	#region Nested types

	/// <summary>Where the bubble stands against the player's view.</summary>
	public enum BaloonAlign { LEFT, CENTER, RIGHT }

	/// <summary>Where the bubble's arrow points.</summary>
	public enum PlayerChatViewOrientation { ArrowOnTop, ArrowOnBottom }

	/// <summary>The alignment of a seat's bubble.</summary>
	public class BaloonStyle
	{
		public BaloonAlign Align { get; private set; }
		public PlayerChatViewOrientation Orientation { get; private set; }

		public BaloonStyle(BaloonAlign _Align, PlayerChatViewOrientation _Orientation)
		{
			Align = _Align;
			Orientation = _Orientation;
		}
	}

	#endregion

	#region Constants

	private const float MAX_BALOON_WIDTH = 260f;
	private const float BALOON_GAP = 4f;

	#endregion

	#region Fields

	private PlayerBase m_Player;

	#endregion

	#region Properties

	/// <summary>The player whose lines this bubble shows.</summary>
	public PlayerBase Player { get { return m_Player; } }

	protected override UIStyle LeftStyle
	{
		get { return UIRender.GetStyle(CurrentStyle.Orientation == PlayerChatViewOrientation.ArrowOnTop ? "chat_baloon_top_left" : "chat_baloon_bottom_left"); }
	}

	protected override UIStyle RightStyle
	{
		get { return UIRender.GetStyle(CurrentStyle.Orientation == PlayerChatViewOrientation.ArrowOnTop ? "chat_baloon_top_right" : "chat_baloon_bottom_right"); }
	}

	private BaloonStyle CurrentStyle
	{
		get
		{
			BaloonStyle style = ExtensionUINode.IsNotNULL(m_Table) && m_Player != null ? m_Table.GetBaloonStyle(m_Player) : null;
			return style ?? new BaloonStyle(BaloonAlign.CENTER, PlayerChatViewOrientation.ArrowOnTop);
		}
	}

	#endregion

	#region Creation

	/// <summary>Makes the bubble of that seat under the root.</summary>
	public static GUIPlayerChatView Instantiate(UINode _Root, Table _Table, PlayerBase _Player)
	{
		GUIPlayerChatView view = UITools.CreateObject<GUIPlayerChatView>(_Root, "PlayerChatView");
		view.m_Player = _Player;
		view.Create(_Table);
		return view;
	}

	#endregion

	#region Methods

	protected override UIStyle GetTextStyle(string _Text)
	{
		return UIRender.GetStyle("chat_baloon_text");
	}

	protected override void BuildMessage()
	{
		m_Message = m_ChatText != null ? (m_ChatText.Text ?? string.Empty) : string.Empty;

		Vector2 size = CalcBaloonSize(m_Message, MAX_BALOON_WIDTH);
		BaloonStyle style = CurrentStyle;

		Rect playerRect = new Rect();
		bool hasRect = ExtensionUINode.IsNotNULL(m_Table) && m_Table.GetRectForPlayer(m_Player, ref playerRect);

		float x = 0f;
		float y = 0f;
		if (hasRect)
		{
			switch (style.Align)
			{
				case BaloonAlign.LEFT:
					x = playerRect.xMin - size.x - BALOON_GAP;
					break;
				case BaloonAlign.RIGHT:
					x = playerRect.xMax + BALOON_GAP;
					break;
				default:
					x = playerRect.center.x - size.x / 2f;
					break;
			}
			y = style.Orientation == PlayerChatViewOrientation.ArrowOnTop ? playerRect.yMax + BALOON_GAP : playerRect.yMin - size.y - BALOON_GAP;
		}

		// The player's rect is in world coordinates; the bubble is placed under its parent.
		if (hasRect && Parent.IsNotNULL())
		{
			x -= Parent.RectInWCS.x;
			y -= Parent.RectInWCS.y;
		}
		Rect = new Rect(x, y, size.x, size.y);
		WindowRect = new Rect(0f, 0f, size.x, size.y);
		ArrowOffset = style.Align == BaloonAlign.LEFT ? size.x - 20f : (style.Align == BaloonAlign.RIGHT ? 20f : size.x / 2f);

		base.BuildMessage();
	}

	#endregion
}
