/*
 * Builds the same kind of buy-in wheel as the pro categories wheel, but with labels taken from the
 * tournament manager's sit-and-go desk types. Create stores the callback, builds the wheel and
 * centres it on the default category, clamped to the last label. Each move reports the nearest
 * label's index through the callback.
 */
using System;
using UnityEngine;

public class UIBuyInWheelTournaments : UIBuyInWheel
{
	private Action<int> m_UpdateCategory;

	public static UIBuyInWheelTournaments Create(UINode _Group, Rect _Rect, Action<int> _UpdateCategory, bool _IsHD)
	{
		var proWheel = UITools.CreateObject<UIBuyInWheelTournaments>(_Group, "tournament_wheel");
		proWheel.Create(_Rect, _UpdateCategory, _IsHD);
		return proWheel;
	}

	public void Create(Rect _Rect, Action<int> _UpdateCategory, bool _IsHD)
	{
		m_UpdateCategory = _UpdateCategory;
		Create(_Rect, _IsHD);

		var labels = Draggable.Movable.GetChilds();
		// An index past the last label is clamped to the last one before centring.
		var initialPosition = DeskType.FindDefaultCategory(TournamentManager.instance.SitNGoTournamentDeskTypes);

		if (initialPosition >= labels.Count)
		{
			initialPosition = labels.Count - 1;
		}

		Draggable.Recenter(labels[initialPosition], true);

	}

	protected override void CreateLabels()
	{
		for (var i = 0; i < TournamentManager.instance.SitNGoTournamentDeskTypes.Length; i++)
		{
			var category = TournamentManager.instance.SitNGoTournamentDeskTypes[i];
			// Labels are laid out one UIBuyinView.Width apart, so each label's child index equals
			// its desk-type index.
			var label = UIPokerBuyinViewInserts.Create(Draggable.Movable, "value." + category.TournamentBuyIn, new Rect(UIBuyinView.Width * i, 0, UIBuyinView.Width, Draggable.RectInLCS.height), this, category, i, m_IsHD);
		}
	}

	protected override void OnMoveUpdate(bool _Instant)
	{
		base.OnMoveUpdate(_Instant);

		if (m_UpdateCategory != null)
		{

			// Maps the closest label back to its index by linear search and stops at the first
			// match.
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
