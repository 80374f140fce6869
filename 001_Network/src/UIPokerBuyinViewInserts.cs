using UnityEngine;

/// <summary>
/// A stakes-wheel label of one poker desk type ("inserts"): the blinds on top, the buy-in below.
/// A desk type the player cannot afford yet is locked.
/// </summary>
public class UIPokerBuyinViewInserts : UIBuyinView
{
	#region Fields

	private DeskType m_DeskType;

	#endregion

	#region Properties

	/// <summary>The desk type the label stands for.</summary>
	public DeskType DeskType { get { return m_DeskType; } }

	#endregion

	#region Create

	public static UIPokerBuyinViewInserts Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, DeskType _DeskType, int _Index, bool _IsHD)
	{
		UIPokerBuyinViewInserts view = UITools.CreateObject<UIPokerBuyinViewInserts>(_Group, _ID);
		view.Create(_Rect, _Wheel, _DeskType, _Index, _IsHD);
		return view;
	}

	public void Create(Rect _Rect, UIBuyInWheel _Wheel, DeskType _DeskType, int _Index, bool _IsHD)
	{
		m_DeskType = _DeskType;
		base.Create(_Rect, _Wheel, GetText(_DeskType), _Index, _DeskType != null && !_DeskType.Available, _IsHD);
	}

	#endregion

	#region Private

	/// <summary>"SB/BB" and the minimal buy-in on the next line.</summary>
	public static string GetText(DeskType _DeskType)
	{
		if (_DeskType == null)
			return string.Empty;
		string blinds = _DeskType.BlindsToString();
		if (_DeskType.Buyin == null)
			return blinds;
		return blinds + "\n" + Utility.CashToCompactString(_DeskType.Buyin.MinBuyin);
	}

	#endregion
}
