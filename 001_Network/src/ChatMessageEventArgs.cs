using System;
using System.Xml.Linq;

/// <summary>
/// A chat line said at a table, pushed as C N="CHAT" DESK=".." with M WHO (the sender's account
/// ID) NICK TEXT; the table adds it to its chat (Table.AddChatText).
/// </summary>
public class ChatMessageEventArgs : GameEventArgs
{
	public ChatMessageEventArgs(XContainer _Node)
		: base(_Node.SelectSingleElement("/R/P/C").GetULongAttr("DESK", 0UL))
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.PlayerID = data.GetULongAttr("WHO", 0UL);
		this.Nick = data.GetStrAttr("NICK", string.Empty);
		this.Text = data.GetStrAttr("TEXT", string.Empty);
	}

	/// <summary>The sender's account ID.</summary>
	public ulong PlayerID { get; private set; }

	public string Nick { get; private set; }

	public string Text { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeChatMessage(this);
	}
}
