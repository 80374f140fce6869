using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// Pocket cards are dealt (pushed as C N="CARDS"; M@PLACES lists the places dealt to, separated
/// by commas, e.g. "0,2,5").
/// </summary>
public class CardsReadyEventArgs : PokerEventArgs
{
	public CardsReadyEventArgs(XContainer _Node) : base(_Node)
	{
		this.Places = ParsePlaces(Data(_Node).GetStrAttr("PLACES", string.Empty));
	}

	public CardsReadyEventArgs(CardsReadyEventArgs _Original) : base(_Original)
	{
		this.Places = (int[])_Original.Places.Clone();
	}

	public int[] Places { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardsReadyEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardsReady(this);
	}

	/// <summary>
	/// Items that are not numbers are skipped.
	/// </summary>
	private static int[] ParsePlaces(string _Value)
	{
		List<int> places = new List<int>();
		foreach (string item in _Value.Split(new char[] { ',', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			int place;
			if (int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out place))
			{
				places.Add(place);
			}
		}
		return places.ToArray();
	}
}
