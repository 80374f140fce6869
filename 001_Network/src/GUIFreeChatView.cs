using System;
using UnityEngine;

/// <summary>
/// The chat bubble of a poker table for lines from people with no seat (spectators): it shows
/// "nick: text" over the chat button of the table.
/// </summary>
public class GUIFreeChatView : GUIChatView
{
	#region Constants

	private const float MAX_BALOON_WIDTH = 300f;

	#endregion

	#region Properties

	protected override UIStyle LeftStyle { get { return UIRender.GetStyle("chat_baloon_bottom_left"); } }
	protected override UIStyle RightStyle { get { return UIRender.GetStyle("chat_baloon_bottom_right"); } }

	#endregion

	#region Creation

	/// <summary>Makes the table's bubble for free chat under its message root.</summary>
	public static GUIFreeChatView Instantiate(Table _Table)
	{
		UINode root = ExtensionUINode.IsNotNULL(_Table.UIRootForMessage) ? _Table.UIRootForMessage : (UINode)_Table;
		GUIFreeChatView view = UITools.CreateObject<GUIFreeChatView>(root, "FreeChatView");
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
		m_Message = m_ChatText != null ? m_ChatText.ToString() : string.Empty;

		Vector2 size = CalcBaloonSize(m_Message, MAX_BALOON_WIDTH);
		Rect button = ExtensionUINode.IsNotNULL(m_Table) ? m_Table.ChatButtonRect : new Rect();

		Rect = new Rect(button.x, button.yMin - size.y, size.x, size.y);
		WindowRect = new Rect(0f, 0f, size.x, size.y);
		ArrowOffset = Mathf.Min(button.width / 2f, size.x - 20f);

		base.BuildMessage();
	}

	#endregion
}
