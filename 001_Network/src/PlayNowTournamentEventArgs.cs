using System;
using System.Xml.Linq;

/// <summary>
/// The server found a tournament table for a tournament PLAYNOW (pushed as C N="PLAYNOW_TOURNAMENT"; M/DESK is the table as TableInfo.Parse reads it).
/// </summary>
public class PlayNowTournamentEventArgs : EventArgs
{
	public PlayNowTournamentEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.TableInfo = TableInfo.Parse(data.SelectSingleElement("DESK"), false);
	}

	public TableInfo TableInfo { get; private set; }

	public void Invoke()
	{
		EventSink.InvokePlayNowTournament(this);
	}
}
