using System;
using System.Xml.Linq;

/// <summary>
/// One rank of a weekly tournament: a range of places and what they win. Sent as RANKS/RANK in the
/// login WEEKLY_TNS/WEEKLY_TN and in the reply of SEEWEEKLYTN (/R/P/WEEKLY_TN/RANKS/RANK):
/// <code>
/// &lt;RANK NUMBER="1" FIRST_PLACE="1" LAST_PLACE="3" CHIPS="100000" GOLD="50" CUP="1" PROPERTY=""
///       ICON="1"/&gt;
/// </code>
/// NUMBER is the rank shown in Roman numerals, CHIPS and GOLD the amounts won, CUP a login CUPS id
/// (0: none), PROPERTY a shop item TYPEID (empty: none), ICON the reward picture id.
/// The class is also stored with WeeklyTournamentFinishedEventArgs by XmlSerializer, so it keeps
/// public fields and a parameterless constructor.
/// </summary>
public class WeeklyTournamentRank
{
	public enum RewardType
	{
		None,
		Chips,
		Gold,
		Property,
		Cup
	}

	public int Number;
	public int FirstPlace;
	public int LastPlace;
	public double RewardChips;
	public double RewardGold;
	public int RewardCupId;
	public string RewardProperty = string.Empty;
	public int IconID;

	public WeeklyTournamentRank()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws. A missing LAST_PLACE is FIRST_PLACE.
	/// </summary>
	public WeeklyTournamentRank(XElement _Rank)
	{
		if (_Rank == null)
		{
			throw new Exception("Error in XML-response format: Node RANK not found");
		}
		Number = _Rank.GetIntAttr("NUMBER", 0);
		FirstPlace = _Rank.GetIntAttr("FIRST_PLACE", 0);
		LastPlace = _Rank.GetIntAttr("LAST_PLACE", FirstPlace);
		RewardChips = _Rank.GetDoubleAttr("CHIPS", 0);
		RewardGold = _Rank.GetDoubleAttr("GOLD", 0);
		RewardCupId = _Rank.GetIntAttr("CUP", 0);
		RewardProperty = _Rank.GetStrAttr("PROPERTY", string.Empty);
		IconID = _Rank.GetIntAttr("ICON", Number);
	}

	/// <summary>
	/// The reward the rank is shown by, in the order cup, property, gold, chips.
	/// </summary>
	public RewardType MainReward
	{
		get
		{
			if (RewardCupId != 0)
				return RewardType.Cup;
			if (!string.IsNullOrEmpty(RewardProperty))
				return RewardType.Property;
			if (RewardGold > 0)
				return RewardType.Gold;
			if (RewardChips > 0)
				return RewardType.Chips;
			return RewardType.None;
		}
	}

	public bool Contains(int _Place)
	{
		return _Place >= FirstPlace && _Place <= LastPlace;
	}

	/// <summary>
	/// The picture of the rank's reward (the web image of IconID).
	/// </summary>
	public UIStyle GetIcon()
	{
		return AtlasManager.instance.PrefetchWeeklyTnRewardIcon(IconID);
	}
}
