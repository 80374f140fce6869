using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The roulette lobby's stakes wheel: the roulette categories (Account.RouletteCategories in
/// Category.Sort order) with their bets; turning it sets the controller's category, and the menu
/// moves it back (UpdateCategory) when the controller changes category.
/// </summary>
public class UIRouletteBuyInWheel : UIBuyInWheelLobby
{
	#region Fields

	private List<Category> m_Categories = new List<Category>();
	private UIBuyInWheel m_Wheel;

	#endregion

	#region Properties

	/// <summary>The roulette lobby controller the wheel turns.</summary>
	public UILobbyControllerRoulettist RouletteController
	{
		get { return Controller as UILobbyControllerRoulettist; }
	}

	/// <summary>The strip of values.</summary>
	public UIBuyInWheel Wheel { get { return m_Wheel; } }

	#endregion

	#region Create

	public static UIRouletteBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, UILobbyControllerRoulettist _Controller, bool _IsHD)
	{
		UIRouletteBuyInWheel wheel = UITools.CreateObject<UIRouletteBuyInWheel>(_Group, _ID);
		wheel.Create(_Rect, _Controller, _IsHD);
		return wheel;
	}

	private void Create(Rect _Rect, UILobbyControllerRoulettist _Controller, bool _IsHD)
	{
		base.Create(_Rect);
		Controller = _Controller;
		IsHD = _IsHD;

		m_Categories.Clear();
		if (Account.instance.RouletteCategories != null)
			m_Categories.AddRange(Category.Sort(Account.instance.RouletteCategories));

		string[] values = new string[m_Categories.Count];
		bool[] locked = new bool[m_Categories.Count];
		for (int i = 0; i < m_Categories.Count; i++)
		{
			Category category = m_Categories[i];
			values[i] = category.Buyin != null ? category.BetsString() + "\n" + Utility.CashToCompactString(category.Buyin.MinBuyin) : category.BetsString();
			locked[i] = !category.Available;
		}

		int selected = _Controller != null ? IndexOfCategory(_Controller.CurrentCategoryID) : -1;
		m_Wheel = UIBuyInWheel.Create(this, "wheel", new Rect(0f, 0f, _Rect.width, _Rect.height), values, locked, selected < 0 ? 0 : selected, OnWheelChanged, _IsHD);
	}

	#endregion

	#region Public

	/// <summary>Centres the category with that ID (an unknown ID leaves the wheel as it is).</summary>
	public void UpdateCategory(int _CategoryID, bool _Instant)
	{
		int index = IndexOfCategory(_CategoryID);
		if (index < 0 || m_Wheel.IsNULL())
			return;
		m_Wheel.Select(index, _Instant);
	}

	#endregion

	#region Private

	private int IndexOfCategory(int _CategoryID)
	{
		for (int i = 0; i < m_Categories.Count; i++)
		{
			if (m_Categories[i].ID == _CategoryID)
				return i;
		}
		return -1;
	}

	/// <summary>The player turned the wheel: the controller takes the category and refreshes the tables.</summary>
	private void OnWheelChanged(int _Index, bool _Instant)
	{
		UILobbyControllerRoulettist controller = RouletteController;
		if (controller == null || _Index < 0 || _Index >= m_Categories.Count)
			return;
		controller.UpdateCategory(m_Categories[_Index].ID, true);
	}

	#endregion
}
