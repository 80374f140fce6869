/*
 * Builds a roulette table category either empty or from a login-response XML element, and stores
 * bet limits keyed by the NUMBERS attribute of each BET. BetsString reads only the entry for key 1
 * to produce a "$min/max" label.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class RouletteCategory : Category
{
	public Dictionary<int, BetMinMax> Bets;


	public RouletteCategory(int _CategoryID, int _Index)
		: base (_CategoryID, _Index)
	{
		Bets = new Dictionary<int,BetMinMax>();
	}
	
	public RouletteCategory(XElement _Category, int _Index)
		: base(_Category, _Index)
	{
		// Total is read from the TOTAL attribute of the single BETS element.
		Total = _Category.SelectSingleElement("BETS").GetDoubleAttr("TOTAL");
		Bets = ParseBetsByCells(_Category.SelectElements("BETS/BET"));
	}
	
	public override string BetsString()
	{
		// If key 1 is absent, minBet stays double.MaxValue and maxBet stays 0, and both are
		// formatted unchanged.
		double minBet = double.MaxValue;
		double maxBet = 0;
		BetMinMax value;
		if (Bets.TryGetValue(1, out value))
		{
			minBet = ((value.MinBet < minBet) ? value.MinBet : minBet);
			maxBet = ((value.MaxBet > maxBet) ? value.MaxBet : maxBet);
		}
		string minText = Utility.CashToCompactString(minBet);
		string maxText = Utility.CashToCompactString(maxBet);
		return string.Format("${0}/{1}", minText, maxText);
	}
	
	private static Dictionary<int, BetMinMax> ParseBetsByCells(IEnumerable<XElement> _Types)
	{
		if (_Types == null)
			throw new Exception("Error in LOGIN response format: Node BETS not found");
		
		Dictionary<int, BetMinMax> res = new Dictionary<int, BetMinMax>();
		foreach (var type in _Types)
		{
			var cell = type.GetIntAttr("NUMBERS");
			// When several BET elements share a NUMBERS value, the first one's limits are kept and
			// later ones are skipped.
			if (res.ContainsKey(cell))
				continue;
			
			BetMinMax minmax = new BetMinMax()
			{
				MinBet = type.GetDoubleAttr("MIN_AMOUNT"),
				MaxBet = type.GetDoubleAttr("MAX_AMOUNT"),
			};
			
			res.Add(cell, minmax);
		}
		return res;
	}
}
