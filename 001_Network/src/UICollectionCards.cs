using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cards of the player's current collection in the collection dialog (UIPlayerCollections):
/// one card a suite group of the collection's type (Bronze: one for all suites, Silver: red and
/// black, Gold: one a suite), each showing the collection's current value. The dialog's card
/// animator moves them; the dialog builds a new one when the collection changes.
/// </summary>
public class UICollectionCards : UINode
{
	#region Constants

	/// <summary>The size of one card at scale 1.</summary>
	private static readonly Vector2 CARD_SIZE = new Vector2(120f, 160f);
	private const float SPACING = 24f;

	#endregion

	#region Fields

	private Collection m_Collection;
	private CollectionInfo m_Info;
	private readonly List<UICollectionTableCard> m_Cards = new List<UICollectionTableCard>();

	#endregion

	#region Properties

	/// <summary>The collection shown.</summary>
	public Collection Collection { get { return m_Collection; } }

	/// <summary>The cards, one a suite group.</summary>
	public List<UICollectionTableCard> Cards { get { return m_Cards; } }

	#endregion

	#region Create

	public static UICollectionCards Create(UINode _Group, string _ID, Rect _Rect, Collection _Collection)
	{
		UICollectionCards cards = UITools.CreateObject<UICollectionCards>(_Group, _ID);
		cards.Create(_Rect, _Collection);
		return cards;
	}

	private void Create(Rect _Rect, Collection _Collection)
	{
		base.Create(_Rect);
		m_Collection = _Collection;
		m_Info = _Collection != null && CollectionManager.instance != null ? CollectionManager.instance.GetCollectionInfo(_Collection.TypeID) : null;
		if (m_Info == null)
			return;

		CardSuiteGroupType[] groups = CollectionManager.instance.GetSuiteGroupsByType(m_Info.Type);
		if (groups.Length == 0)
			return;

		// The cards shrink to fit the rect's height and width.
		float scale = Mathf.Min(1f, _Rect.height / CARD_SIZE.y, _Rect.width / (groups.Length * (CARD_SIZE.x + SPACING)));
		float width = CARD_SIZE.x * scale;
		float height = CARD_SIZE.y * scale;
		float spacing = SPACING * scale;
		float total = groups.Length * width + (groups.Length - 1) * spacing;
		float x = (_Rect.width - total) * 0.5f;
		float y = (_Rect.height - height) * 0.5f;

		for (int i = 0; i < groups.Length; i++)
		{
			CardSuite[] suites = CollectionManager.instance.GetSuitesByGroup(groups[i]);
			CardSuite suite = suites.Length > 0 ? suites[0] : CardSuite.Spades;

			// A table card draws itself centred on its node's position.
			UICollectionTableCard card = UICollectionTableCard.Create(this, "card_" + i, new Rect(x + width * 0.5f, y + height * 0.5f, width, height));
			card.SetCard(new CardInfo(suite, m_Info.Value));
			// A card still being collected is dimmed until the collection is complete.
			if (m_Collection.State == CollectionState.Collecting)
				card.Alpha = 0.6f;
			m_Cards.Add(card);
			x += width + spacing;
		}
	}

	#endregion
}
