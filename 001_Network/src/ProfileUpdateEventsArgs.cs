using System;
using System.Xml.Linq;

/// <summary>
/// A player's profile changed (pushed as C N="PROFILE"; M/PLAYER is the player in the format PlayerInfo reads).
/// </summary>
public class ProfileUpdateEventsArgs : EventArgs
{
	public ProfileUpdateEventsArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.Profile = new PlayerInfo(data.SelectSingleElement("PLAYER"));
	}

	public PlayerInfo Profile { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeProfileUpdate(this);
	}
}
