using System;

/// <summary>
/// A line of a table's chat: who said it (PlayerID 0 and no nick for the dealer's and the
/// table's own lines), the text and when.
/// </summary>
public class ChatText : ChatEntity
{
	/// <summary>The account ID of the sender, 0 for the table's own lines.</summary>
	public ulong PlayerID;

	/// <summary>The sender's nick (empty for the table's own lines).</summary>
	public string Nick;

	/// <summary>What was said.</summary>
	public string Text;

	/// <summary>When it was said.</summary>
	public DateTime Date = DateTime.Now;

	public override string ToString()
	{
		return string.IsNullOrEmpty(Nick) ? Text : Nick + ": " + Text;
	}
}
