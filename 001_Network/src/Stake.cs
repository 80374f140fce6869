using System;
using System.Xml.Linq;

/// <summary>
/// The chips one seat put in during a betting round, gathered into the pot at its end
/// (COLLECTPOT). <code>&lt;STAKE PLACE="3" VALUE="40"/&gt;</code>
/// </summary>
public class Stake
{
	/// <summary>The seat's place.</summary>
	public int Place;

	/// <summary>The chips it put in.</summary>
	public double Value;

	public Stake()
	{
	}

	public Stake(int _Place, double _Value)
	{
		Place = _Place;
		Value = _Value;
	}

	public Stake(XElement _Stake)
	{
		Place = _Stake.GetIntAttr("PLACE", 0);
		Value = _Stake.GetDoubleAttr("VALUE", 0.0);
	}

	public override string ToString()
	{
		return string.Format("Stake(place {0}: {1})", Place, Value);
	}
}
