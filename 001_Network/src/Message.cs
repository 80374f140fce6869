using System;
using System.Xml.Linq;

/// <summary>
/// One private message of an inbox thread, as the server sends it in a MSGTHREAD or with the
/// MESSAGE user event:
/// <code>&lt;MSG ID="17" PLAYER_ID="42" DATE="unix seconds" TEXT="escaped text" DELETED="0" LINK="0" RATE="0"/&gt;</code>
/// PLAYER_ID is the author (1 and 2 are the game's own senders, whose text may be an internal
/// link "link URL text" when LINK is 1). A removed message stays with DELETED="1".
/// </summary>
public class Message
{
	#region Events

	/// <summary>Raised when the message changed (deleted, text or rating updated).</summary>
	public event Action Updated;

	#endregion

	#region Properties

	public ulong ID { get; private set; }

	/// <summary>The author.</summary>
	public ulong PlayerID { get; private set; }

	public DateTime Date { get; private set; }

	public string Text { get; private set; }

	public bool Deleted { get; private set; }

	/// <summary>The text is "link URL text": the view opens URL on a tap.</summary>
	public bool IsInternalLink { get; private set; }

	/// <summary>Rating that the reader gave (0: none).</summary>
	public int Rate { get; private set; }

	#endregion

	#region Constructors

	public Message(ulong _ID, ulong _PlayerID, string _Text, DateTime _Date)
	{
		ID = _ID;
		PlayerID = _PlayerID;
		Text = _Text ?? string.Empty;
		Date = _Date;
	}

	/// <summary>Reads a MSG node; TEXT may be URL-escaped or the node's own text.</summary>
	public Message(XElement _Node)
	{
		ID = _Node.GetULongAttr("ID", 0UL);
		PlayerID = _Node.GetULongAttr("PLAYER_ID", _Node.GetULongAttr("FROM", 0UL));
		Date = FromUnix(_Node.GetLongAttr("DATE", 0L));
		string text = _Node.GetStrAttr("TEXT", null);
		if (text == null)
			text = _Node.Value ?? string.Empty;
		Text = Unescape(text);
		Deleted = _Node.GetBoolAttr("DELETED", false);
		IsInternalLink = _Node.GetBoolAttr("LINK", false);
		Rate = _Node.GetIntAttr("RATE", 0);
	}

	#endregion

	#region Methods

	/// <summary>Marks the message removed (REMOVEMESSAGE was sent or the server said so).</summary>
	public void MarkDeleted()
	{
		if (Deleted)
			return;
		Deleted = true;
		RaiseUpdated();
	}

	/// <summary>Takes the newer state of the same message.</summary>
	public void Update(Message _Newer)
	{
		if (_Newer == null || _Newer.ID != ID)
			return;
		Text = _Newer.Text;
		Deleted = _Newer.Deleted;
		IsInternalLink = _Newer.IsInternalLink;
		Rate = _Newer.Rate;
		RaiseUpdated();
	}

	public void SetRate(int _Rate)
	{
		Rate = _Rate;
		RaiseUpdated();
	}

	private void RaiseUpdated()
	{
		if (Updated != null)
			Updated();
	}

	private static DateTime FromUnix(long _Seconds)
	{
		if (_Seconds <= 0)
			return DateTime.UtcNow;
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(_Seconds);
	}

	private static string Unescape(string _Text)
	{
		try
		{
			return Uri.UnescapeDataString(_Text.Replace('+', ' '));
		}
		catch (Exception)
		{
			return _Text;
		}
	}

	#endregion

	public override string ToString()
	{
		return string.Format("#{0} from {1}: {2}", ID, PlayerID, Text);
	}
}
