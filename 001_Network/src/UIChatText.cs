using UnityEngine;

/// <summary>
/// A line of the table chat: "Nick: text" (the table's own lines without a nick), wrapped to the
/// chat's width; its height follows the text. A tap on another player's line starts a reply to him.
/// </summary>
public class UIChatText : UIChatNode
{
	#region Fields

	private Table m_Table;
	private UIText m_Text;
	private float m_Width = -1f;

	#endregion

	#region Static

	public static UIChatText Create(UINode _Group, string _ID, Rect _Rect, Table _Table, ChatEntity _Entity)
	{
		UIChatText node = UITools.CreateObject<UIChatText>(_Group, _ID);
		node.Create(_Rect, _Table, _Entity);
		return node;
	}

	#endregion

	#region Properties

	private ChatText ChatText { get { return Entity as ChatText; } }

	/// <summary>The text shown: the nick before the line, when there is one.</summary>
	public string Line
	{
		get
		{
			ChatText text = ChatText;
			if (text == null)
				return string.Empty;
			return string.IsNullOrEmpty(text.Nick) ? (text.Text ?? string.Empty) : string.Format("{0}: {1}", text.Nick, text.Text);
		}
	}

	/// <summary>The table's own lines have their style; the players' lines theirs.</summary>
	private UIStyle TextStyle
	{
		get
		{
			ChatText text = ChatText;
			return UIRender.GetStyle(text != null && text.PlayerID == 0UL ? "chat_system_text" : "chat_text");
		}
	}

	#endregion

	#region UIChatNode

	/// <summary>Lays the line out for a width: its height follows the wrapped text.</summary>
	public override Rect Rebuild(float _Width, bool _Force = false)
	{
		if (!_Force && Mathf.Approximately(_Width, m_Width))
			return Rect;
		m_Width = _Width;

		UIStyle style = TextStyle;
		string line = Line;
		float height = style.CalcScreenHeight(line, _Width, true);
		Rect = new Rect(Rect.x, Rect.y, _Width, height);
		if (m_Text.IsNotNULL())
			m_Text.Remove();
		m_Text = UIText.Create(this, "text", new Rect(0f, 0f, _Width, height), line, style, false);
		return Rect;
	}

	#endregion

	#region Private

	private void Create(Rect _Rect, Table _Table, ChatEntity _Entity)
	{
		Create(_Rect, _Entity);
		m_Table = _Table;
		Rebuild(_Rect.width, true);

		ChatText text = ChatText;
		if (text != null && text.PlayerID != 0UL && Account.instance != null && text.PlayerID != Account.instance.ID && !string.IsNullOrEmpty(text.Nick))
		{
			// A tap on the line opens the chat addressed to its sender.
			UIButton.Create(this, "reply", new Rect(0f, 0f, Rect.width, Rect.height), string.Empty, UIStyle.none, Reply);
		}
	}

	private void Reply()
	{
		ChatText text = ChatText;
		if (m_Table.IsNotNULL() && text != null)
			m_Table.OpenChat(text.Nick + ", ");
	}

	#endregion
}
