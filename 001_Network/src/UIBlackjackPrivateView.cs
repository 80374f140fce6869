using UnityEngine;

/// <summary>
/// The blackjack lobby's "create a private table" card: one button that runs the controller's
/// CreatePrivateTable.
/// </summary>
public class UIBlackjackPrivateView : UIBasePrivateView
{
	public static UIBlackjackPrivateView Create(UINode _List, string _ID, System.Action _Action)
	{
		UIBlackjackPrivateView view = UITools.CreateObject<UIBlackjackPrivateView>(_List, _ID);
		view.Create("lobby_table_new_blackjack", _Action);
		return view;
	}
}
