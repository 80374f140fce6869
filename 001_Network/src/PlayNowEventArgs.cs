using System;
using System.Xml.Linq;

/// <summary>
/// The server found a table for PLAYNOW (pushed as C N="PLAYNOW"; M/DESK is the table as TableInfo.Parse reads it).
/// </summary>
public class PlayNowEventArgs : EventArgs
{
	public PlayNowEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.TableInfo = TableInfo.Parse(data.SelectSingleElement("DESK"), false);
	}

	public TableInfo TableInfo { get; private set; }

	public void Invoke()
	{
		EventSink.InvokePlayNow(this);
	}
}
