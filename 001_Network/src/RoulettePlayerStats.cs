/*
 * Roulette player statistics, filled from an XML element by the base parser or left empty.
 */
using System.Xml.Linq;

public class RoulettePlayerStats : PlayerStats
{
	public RoulettePlayerStats(XElement _PlayerStats) 
		: base(_PlayerStats)
	{
	}
	
	public RoulettePlayerStats()
	{ 
	}
}
