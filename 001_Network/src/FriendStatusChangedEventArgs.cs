using System;
using System.Xml.Linq;

/// <summary>
/// A friend came online, went offline or changed game (pushed as C N="FRIEND_STATUS"; M@ID is the friend, M@ONLINE 0|1, M@GID the game the friend plays).
/// </summary>
public class FriendStatusChangedEventArgs : EventArgs
{
	public FriendStatusChangedEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.ID = data.GetULongAttr("ID", 0UL);
		this.Online = data.GetBoolAttr("ONLINE", false);
		// A missing GID reads as uint.MaxValue, which is GameID.INVALID.
		this.GameID = (GameID)((uint)data.GetULongAttr("GID", uint.MaxValue));
	}

	public ulong ID { get; private set; }

	public bool Online { get; private set; }

	public GameID GameID { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeFriendStatusChanged(this);
	}
}
