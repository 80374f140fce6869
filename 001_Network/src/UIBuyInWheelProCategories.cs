/*
 * Builds a scrolling buy-in wheel with one label per entry in the account's PokerProDeskTypes,
 * each label a fixed width apart. Create stores the category callback, builds the base wheel and
 * centres it on the default category. After each move, OnMoveUpdate finds the label nearest the
 * centre and passes its position among the children to the callback.
 */
using System;
using UnityEngine;

public class UIBuyInWheelProCategories : UIBuyInWheel
{
	private Action<int> m_UpdateCategory;

	public static UIBuyInWheelProCategories Create(UINode _Group, string _ID, Rect _Rect, Action<int> _UpdateCategory, bool _IsHD)
	{
		var buyInWheelProCategories = UITools.CreateObject<UIBuyInWheelProCategories>(_Group, _ID);
		buyInWheelProCategories.Create(_Rect, _UpdateCategory, _IsHD);
		return buyInWheelProCategories;
	}


	public void Create(Rect _Rect, Action<int> _UpdateCategory, bool _IsHD)
	{
		m_UpdateCategory = _UpdateCategory;
		Create(_Rect, _IsHD);

		var labels = Draggable.Movable.GetChilds();
		// Clamps the default category to the last label. If there are no labels, the index becomes
		// -1 and no label is centred.
		var initialPosition = DeskType.FindDefaultCategory(Account.instance.PokerProDeskTypes);

		if (initialPosition >= labels.Count)
		{
			initialPosition = labels.Count - 1;
		}

		if (labels.Count > 0)
		{
			Draggable.Recenter(labels[initialPosition], true);
		}

	}

	protected override void CreateLabels()
	{
		// With no desk types, no labels exist, and Create then skips centring.
		if (Account.instance.PokerProDeskTypes == null)
		{
			return;
		}

		for (var i = 0; i < Account.instance.PokerProDeskTypes.Length; i++)
		{
			var category = Account.instance.PokerProDeskTypes[i];
			// Label i is placed at i * UIBuyinView.Width; for example, index 2 sits two widths to
			// the right, matching the desk-type index OnMoveUpdate reports.
			var label = UIPokerBuyinViewInserts.Create(Draggable.Movable, "value." + category.Buyin, new Rect(UIBuyinView.Width * i, 0, UIBuyinView.Width, Draggable.RectInLCS.height), this, category, i, m_IsHD);
		}
	}

	protected override void OnMoveUpdate(bool _Instant)
	{
		base.OnMoveUpdate(_Instant);

		if (m_UpdateCategory != null)
		{

			// Searches the children for the closest one; if none matches, the callback is not
			// called for this move.
			var nearestLabel = Draggable.GetClosestChild();
			var labels = Draggable.Movable.GetChilds();

			for (var i = 0; i < labels.Count; i++)
			{
				if(nearestLabel.IsEqual(labels[i])) 
				{
					m_UpdateCategory(i);
					break;
				}
			}
		}
	}
}
