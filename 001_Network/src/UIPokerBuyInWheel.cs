using System;
using UnityEngine;

/// <summary>
/// The poker lobby's stakes wheel. With the Inserts selection it lists the desk types
/// (Account.PokerDeskTypes) and turns the controller's desk category; with the Difficulty
/// selection it lists the three difficulties and turns the controller's difficulty. The menu
/// moves it back (UpdateDeskCategory, UpdateDifficulty) when the controller changes.
/// </summary>
public class UIPokerBuyInWheel : UIBuyInWheelLobby
{
	#region Fields

	private PokerDeskSelectionType m_SelectionType;
	private UIBuyInWheel m_Wheel;

	#endregion

	#region Properties

	/// <summary>The poker lobby controller the wheel turns.</summary>
	public UILobbyControllerPokerist PokerController
	{
		get { return Controller as UILobbyControllerPokerist; }
	}

	/// <summary>The strip of values.</summary>
	public UIBuyInWheel Wheel { get { return m_Wheel; } }

	#endregion

	#region Create

	public static UIPokerBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, UILobbyControllerPokerist _Controller, PokerDeskSelectionType _SelectionType, bool _IsHD)
	{
		UIPokerBuyInWheel wheel = UITools.CreateObject<UIPokerBuyInWheel>(_Group, _ID);
		wheel.Create(_Rect, _Controller, _SelectionType, _IsHD);
		return wheel;
	}

	private void Create(Rect _Rect, UILobbyControllerPokerist _Controller, PokerDeskSelectionType _SelectionType, bool _IsHD)
	{
		base.Create(_Rect);
		Controller = _Controller;
		IsHD = _IsHD;
		m_SelectionType = _SelectionType;

		string[] values;
		bool[] locked;
		int selected;
		if (m_SelectionType == PokerDeskSelectionType.Difficulty)
		{
			values = new string[]
			{
				Language.Get("LOBBY_POKER_DIFFICULTY_EASY", false, "Easy"),
				Language.Get("LOBBY_POKER_DIFFICULTY_NORMAL", false, "Normal"),
				Language.Get("LOBBY_POKER_DIFFICULTY_HARD", false, "Hard")
			};
			locked = null;
			selected = (int)Account.instance.PokerTableDifficulty;
		}
		else
		{
			DeskType[] desks = Account.instance.PokerDeskTypes ?? new DeskType[0];
			values = new string[desks.Length];
			locked = new bool[desks.Length];
			for (int i = 0; i < desks.Length; i++)
			{
				values[i] = UIPokerBuyinViewInserts.GetText(desks[i]);
				locked[i] = !desks[i].Available;
			}
			selected = Account.instance.GetDeskCategoryID(GameID.POKER);
		}

		m_Wheel = UIBuyInWheel.Create(this, "wheel", new Rect(0f, 0f, _Rect.width, _Rect.height), values, locked, selected, OnWheelChanged, _IsHD);
	}

	#endregion

	#region Public

	/// <summary>Centres the desk type of that index (the Inserts wheel only).</summary>
	public void UpdateDeskCategory(int _Category, bool _Instant)
	{
		if (m_SelectionType == PokerDeskSelectionType.Difficulty || m_Wheel.IsNULL())
			return;
		m_Wheel.Select(_Category, _Instant);
	}

	/// <summary>Centres that difficulty (the Difficulty wheel only).</summary>
	public void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant)
	{
		if (m_SelectionType != PokerDeskSelectionType.Difficulty || m_Wheel.IsNULL())
			return;
		m_Wheel.Select((int)_Difficulty, _Instant);
	}

	#endregion

	#region Private

	/// <summary>The player turned the wheel: the controller takes the new value and refreshes the tables.</summary>
	private void OnWheelChanged(int _Index, bool _Instant)
	{
		UILobbyControllerPokerist controller = PokerController;
		if (controller == null)
			return;

		if (m_SelectionType == PokerDeskSelectionType.Difficulty)
			controller.UpdateDifficulty((PokerTableDifficulty)_Index, true);
		else
			controller.UpdateDeskCategory(_Index, true);
	}

	#endregion
}
