using System;
using System.Xml.Linq;

/// <summary>
/// A player reached a new level (pushed as C N="LEVEL"; M@ID is the player, M@LEVEL the level).
/// </summary>
public class LevelEarnedEventArgs : EventArgs
{
	public LevelEarnedEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.ID = data.GetULongAttr("ID", 0UL);
		this.Level = data.GetIntAttr("LEVEL", 0);
	}

	public ulong ID { get; private set; }

	public int Level { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeLevelEarned(this);
	}
}
