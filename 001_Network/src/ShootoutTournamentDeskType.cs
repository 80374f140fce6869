/*
 * Reads a shootout tournament desk type from XML: round, desk type, buy-in, gold buy-in and five
 * place awards indexed 0 to 4.
 */
using System.Xml.Linq;

public class ShootoutTournamentDeskType
{
	public long TournamentRound;
	public long TournamentDeskType;
	public float TournamentBuyIn;
	public float[] PlaceAward;
	public float GoldByuin;

	public ShootoutTournamentDeskType(XElement _DeskType)
	{
		TournamentRound = _DeskType.GetLongAttr("TN_LEVEL");
		TournamentDeskType = _DeskType.GetLongAttr("TN_TYPE");
		TournamentBuyIn = _DeskType.GetFloatAttr("TN_BUYIN");
		PlaceAward = new float[5] {
			_DeskType.GetFloatAttr("TN_FIRST"),
			_DeskType.GetFloatAttr("TN_SECOND"),
			_DeskType.GetFloatAttr("TN_THIRD"),
			_DeskType.GetFloatAttr("TN_FOURTH"),
			_DeskType.GetFloatAttr("TN_FIFTH") };
		GoldByuin = _DeskType.GetFloatAttr("TN_GOLD_BUYIN");
	}

	public string PlaceAwardText(int _Place)
	{
		// An index outside 0 to 4, or an award of zero or less, yields an empty string instead of
		// a formatted amount.
		if (_Place < 0 || _Place >= PlaceAward.Length)
			return string.Empty;
		if (PlaceAward[_Place] <= 0)
			return string.Empty;
		return Utility.ToDisplayCurrencyString(PlaceAward[_Place], false, false, true, true);
	}

}
