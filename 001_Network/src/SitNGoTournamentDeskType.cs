/*
 * Reads a sit-and-go desk type from XML: buy-in, fee, three place award rates and three weekly
 * tournament point awards.
 */
using System.Xml.Linq;

public class SitNGoTournamentDeskType : DeskType
{
	public long TournamentBuyIn;
	public long TournamentFee;
	public float[] PlaceAwardRate;

	public long[] WeeklyTnPointsAward;

	public SitNGoTournamentDeskType(XElement _DeskType)
		:base(_DeskType)
	{
		TournamentBuyIn = _DeskType.GetLongAttr("TN_BUYIN");
		TournamentFee = _DeskType.GetLongAttr("TN_FEE");
		PlaceAwardRate = new float[3] {
			_DeskType.GetFloatAttr("TN_FIRST"),
			_DeskType.GetFloatAttr("TN_SECOND"),
			_DeskType.GetFloatAttr("TN_THIRD") };

		WeeklyTnPointsAward = new long[3];
		WeeklyTnPointsAward[0] = _DeskType.GetLongAttr("WEEKLY_TN_FIRST");
		WeeklyTnPointsAward[1] = _DeskType.GetLongAttr("WEEKLY_TN_SECOND");
		WeeklyTnPointsAward[2] = _DeskType.GetLongAttr("WEEKLY_TN_THIRD");
	}

	public float PlaceAward(int _Place)
	{
		if (_Place < 0 || _Place >= PlaceAwardRate.Length)
			return 0f;
		// The award is buy-in × table places × rate. For example, a buy-in of 100 with 6 places
		// and a rate of 0.5 gives 300. An out-of-range place gives 0.
		return TournamentBuyIn * Places * PlaceAwardRate[_Place];
	}
}
