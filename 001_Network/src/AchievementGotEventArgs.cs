using System;
using System.Xml.Linq;

/// <summary>
/// An achievement of the account changed (pushed as C N="ACHIEVEMENT"; M/ACHIEVEMENT is the achievement in the format Achievement reads: ID, LEVEL, ACHIEVED, CLAIMED).
/// </summary>
public class AchievementGotEventArgs : EventArgs
{
	public AchievementGotEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.Achievement = new Achievement(data.SelectSingleElement("ACHIEVEMENT"));
	}

	public Achievement Achievement { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeAchievementGot(this);
	}
}
