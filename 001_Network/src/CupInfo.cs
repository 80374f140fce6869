/*
 * Builds cup records from XML elements, reading ID, picture, pedestal and title attributes with
 * zero or empty defaults, and gathers a sequence of elements into a dictionary keyed by cup ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class CupInfo
{
	public int ID;
	public int Icon; 
	public int PedestalID; 
	public string Title;

	public CupInfo()
	{
		
	}
	
	public CupInfo(XElement _CupInfo)
	{
		// A missing element is treated as a malformed response and stops parsing.
		if (_CupInfo == null)
		{
			throw new System.Exception("Error in XML-response format: CupInfo not found");
		}
		
		ID = _CupInfo.GetIntAttr("ID", 0);
		Icon = _CupInfo.GetIntAttr("PIC_ID", 0);
		PedestalID = _CupInfo.GetIntAttr("PEDESTAL", 0);
		Title = _CupInfo.GetStrAttr("TITLE", string.Empty);
	}
	
	//- STATIC
	public static Dictionary<int, CupInfo> ParseAll(IEnumerable<XElement> _Cups)
	{
		Dictionary<int, CupInfo> cups = new Dictionary<int, CupInfo>();
		if (_Cups != null)
		{
			foreach (XElement cup in _Cups)
			{
				CupInfo newCup = new CupInfo(cup);
				// When IDs repeat, the first cup is kept and later ones are dropped.
				if (!cups.ContainsKey(newCup.ID))
					cups.Add(newCup.ID, newCup);
			}
		}
		return cups;
	}
}
