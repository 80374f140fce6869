using UnityEngine;

/// <summary>
/// The roulette lobby's "create a private table" card: one button that runs the controller's
/// CreatePrivateTable.
/// </summary>
public class UIRoulettePrivateView : UIBasePrivateView
{
	public static UIRoulettePrivateView Create(UINode _List, string _ID, System.Action _Action)
	{
		UIRoulettePrivateView view = UITools.CreateObject<UIRoulettePrivateView>(_List, _ID);
		view.Create("lobby_table_new_roulette", _Action);
		return view;
	}
}
