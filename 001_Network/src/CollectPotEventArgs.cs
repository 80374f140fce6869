using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The stakes are moved into the pot at the end of a betting round (pushed as C N="COLLECTPOT";
/// one M/STAKE per seat, with PLACE and VALUE, each read by the model's Stake(XElement)).
/// </summary>
public class CollectPotEventArgs : PokerEventArgs
{
	public CollectPotEventArgs(XContainer _Node) : base(_Node)
	{
		this.Stakes = Data(_Node).SelectElements("STAKE").Select(_Stake => new Stake(_Stake)).ToArray();
	}

	public CollectPotEventArgs(CollectPotEventArgs _Original) : base(_Original)
	{
		this.Stakes = (Stake[])_Original.Stakes.Clone();
	}

	public Stake[] Stakes { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CollectPotEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCollectPot(this);
	}
}
