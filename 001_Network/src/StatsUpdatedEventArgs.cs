using System;
using System.Xml.Linq;
using System.Collections.Generic;

/// <summary>
/// The account's game statistics changed (pushed as C N="STATS"; M/GAMESTATS holds one STAT per game, as PlayerStats.TryParseAll reads it).
/// </summary>
public class StatsUpdatedEventArgs : EventArgs
{
	public StatsUpdatedEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.Stats = PlayerStats.TryParseAll(data.SelectSingleElement("GAMESTATS")) ?? new Dictionary<GameID, PlayerStats>();
	}

	public Dictionary<GameID, PlayerStats> Stats { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeStatsUpdated(this);
	}
}
