using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The spin statistics of a roulette table as it is joined: the last numbers that came out (newest
/// last) and how many spins were black, red, even, odd, low (1-18), high (19-36), 0 and 00. The
/// server sends it in the table's state as
/// <code>&lt;STAT LAST="12,0,5,32" BLACKS="1" REDS="2" EVENS="2" ODDS="1" LOWS="2" HIGHS="1" ZEROS="1" DZEROS="0"/&gt;</code>
/// (in LAST, 37 stands for 00). Counts it leaves out are counted from LAST.
/// </summary>
public class StatInfo
{
	#region Constants

	/// <summary>The red numbers of the wheel.</summary>
	private static readonly HashSet<int> RED_NUMBERS = new HashSet<int> { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

	/// <summary>The number LAST gives for 00.</summary>
	public const int DOUBLE_ZERO = 37;

	#endregion

	#region Fields

	public List<CellType> LastTypes = new List<CellType>();
	public int BlacksQty;
	public int RedsQty;
	public int EvensQty;
	public int OddsQty;
	public int LowQty;
	public int HighQty;
	public int ZerosQty;
	public int DZerosQty;

	#endregion

	#region Constructors

	/// <summary>No spin yet.</summary>
	public StatInfo()
	{
	}

	/// <summary>Reads the STAT node (null gives no spin).</summary>
	public StatInfo(XElement _Node)
	{
		if (_Node == null)
			return;

		string last = _Node.GetStrAttr("LAST", string.Empty);
		foreach (string part in last.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int number;
			if (int.TryParse(part, out number) && number >= 0 && number <= DOUBLE_ZERO)
				LastTypes.Add(ToCellType(number));
		}

		if (_Node.Attribute("BLACKS") == null)
		{
			CountFromLast();
			return;
		}

		BlacksQty = _Node.GetIntAttr("BLACKS", 0);
		RedsQty = _Node.GetIntAttr("REDS", 0);
		EvensQty = _Node.GetIntAttr("EVENS", 0);
		OddsQty = _Node.GetIntAttr("ODDS", 0);
		LowQty = _Node.GetIntAttr("LOWS", 0);
		HighQty = _Node.GetIntAttr("HIGHS", 0);
		ZerosQty = _Node.GetIntAttr("ZEROS", 0);
		DZerosQty = _Node.GetIntAttr("DZEROS", 0);
	}

	#endregion

	#region Methods

	/// <summary>Counts a spin of _Type (a number cell) into the statistics.</summary>
	public void Add(CellType _Type)
	{
		LastTypes.Add(_Type);
		if (_Type == CellType.Number0)
		{
			ZerosQty++;
			return;
		}
		if (_Type == CellType.Number00)
		{
			DZerosQty++;
			return;
		}

		int number = (int)_Type - (int)CellType.Number0;
		if (number < 1 || number > 36)
			return;

		if (RED_NUMBERS.Contains(number)) RedsQty++; else BlacksQty++;
		if (number % 2 == 0) EvensQty++; else OddsQty++;
		if (number <= 18) LowQty++; else HighQty++;
	}

	/// <summary>The number cell of a wheel number (37 is 00).</summary>
	public static CellType ToCellType(int _Number)
	{
		return _Number == DOUBLE_ZERO ? CellType.Number00 : (CellType)((int)CellType.Number0 + _Number);
	}

	private void CountFromLast()
	{
		List<CellType> last = LastTypes;
		LastTypes = new List<CellType>();
		foreach (CellType type in last)
			Add(type);
	}

	#endregion
}
