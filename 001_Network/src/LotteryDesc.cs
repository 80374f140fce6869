using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A lottery ticket as SEELOTTERYTICKET sends it (/R/P/LOTTERY, read by NetUtils.ParseLottery):
/// <code>&lt;LOTTERY SEED="1234567890"&gt;
///   &lt;MULTIPLIERS&gt;&lt;M VALUE="2" HAPPENED="0"/&gt;...&lt;/MULTIPLIERS&gt;
///   &lt;COEFFICIENTS&gt;&lt;C VALUE="1.5" HAPPENED="1"/&gt;...&lt;/COEFFICIENTS&gt;
/// &lt;/LOTTERY&gt;</code>
/// The ticket wins the multiplier that HAPPENED (if any), scaled by the happened coefficient;
/// the other values fill the scratch blocks. SEED makes the shuffle of the blocks repeatable.
/// </summary>
public class LotteryDesc
{
	#region Nested types

	/// <summary>A multiplier or coefficient of the ticket and whether it was drawn.</summary>
	public class Element
	{
		public double Value { get; private set; }

		public bool Happened { get; private set; }

		public Element(double _Value, bool _Happened)
		{
			Value = _Value;
			Happened = _Happened;
		}

		public Element(XElement _Node)
		{
			Value = _Node.GetDoubleAttr("VALUE", 0.0);
			Happened = _Node.GetBoolAttr("HAPPENED", false);
		}

		public override string ToString()
		{
			return string.Format("{0}{1}", Value, Happened ? "*" : string.Empty);
		}
	}

	#endregion

	#region Properties

	public List<Element> Multipliers { get; private set; }

	public List<Element> Coefficients { get; private set; }

	public string Seed { get; private set; }

	#endregion

	#region Constructors

	public LotteryDesc(IEnumerable<Element> _Multipliers, IEnumerable<Element> _Coefficients, string _Seed)
	{
		Multipliers = new List<Element>(_Multipliers ?? new Element[0]);
		Coefficients = new List<Element>(_Coefficients ?? new Element[0]);
		Seed = _Seed ?? string.Empty;
	}

	public LotteryDesc(XElement _Node)
	{
		Multipliers = new List<Element>();
		Coefficients = new List<Element>();
		Seed = _Node.GetStrAttr("SEED", string.Empty);

		XElement multipliers = _Node.Element("MULTIPLIERS");
		if (multipliers != null)
		{
			foreach (XElement node in multipliers.Elements())
				Multipliers.Add(new Element(node));
		}

		XElement coefficients = _Node.Element("COEFFICIENTS");
		if (coefficients != null)
		{
			foreach (XElement node in coefficients.Elements())
				Coefficients.Add(new Element(node));
		}
	}

	#endregion

	/// <summary>The won multiplier times the coefficient (0 when the ticket lost).</summary>
	public double Win
	{
		get
		{
			Element win = Multipliers.FindLast(_E => _E.Happened && _E.Value > 0.0);
			if (win == null)
				return 0.0;
			Element coefficient = Coefficients.Find(_E => _E.Happened);
			return coefficient != null ? win.Value * coefficient.Value : 0.0;
		}
	}

	public override string ToString()
	{
		return string.Format("lottery seed {0}: x[{1}] c[{2}]", Seed, string.Join(",", Multipliers.ConvertAll(_E => _E.ToString()).ToArray()), string.Join(",", Coefficients.ConvertAll(_E => _E.ToString()).ToArray()));
	}
}
