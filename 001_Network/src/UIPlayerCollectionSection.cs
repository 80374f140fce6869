/*
 * Profile section that, when expanded, shows three collection decks (Bronze, Silver, Gold) for the
 * player's top collection. It sizes itself to them, with 10 units of padding above and below.
 * CreateView lays the decks out at a 720-wide design size and scales the row down to fit narrower
 * sections.
 */
using UnityEngine;


public class UIPlayerCollectionSection : UIPlayerSection
{
    private Table m_Table;

    protected override string SectionName
    {
        get
        {
            return Language.Get("COLLECTION");
        }
    }

    public static UIPlayerCollectionSection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table)
    {
        UIPlayerCollectionSection instance = UITools.CreateObject<UIPlayerCollectionSection>(_Group, _ID);
        instance.Create(_Rect, _Player, _Table);

        return instance;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Table _Table)
    {
        base.Create(_Rect, _Player);
        m_Table = _Table;
    }

    protected override void UpdateSection(bool _Instant, bool _SendPackage = true)
    {
        if (IsNULL(Group))
            return;

        Group.RemoveAllNodes();

        float yOffset = 0.0f;

        if (Toggle.Toggled)
        {
			yOffset += 10.0f;
            yOffset += CreateView();
            yOffset += 10.0f;
        }

        // The group sits 55 below the section's top and is as tall as the content, 0 when
        // collapsed.
        Group.Rect = new Rect(0.0f, 55.0f, RectInLCS.width, yOffset);
        ApplyBoundChildRectToSelf();
        MoveParentIterator(_Instant);
    }
	
	protected override void LogProfileEvent()
	{
		StatisticManager.LogUIProfilePageOpen(Player, m_Table, "collection");
	}
	
	private float CreateView()
	{	
		float width = 720.0f;	
		float containerWidth = RectInLCS.width;
		// A width of 540 gives ratio 0.75, so the container is built 720 wide and then scaled to
		// 540. Widths of 720 or more keep ratio 1.
		float ratio = Mathf.Clamp01(containerWidth / width);
		
		UINode container = UINode.Create(Group, "root", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width / ratio, 240.0f));
		CollectionInfo collection = CollectionManager.instance.GetCollectionInfo(Player.TopCollectionTypeID);
        
        UISize cardSize = new UISize(240.0f, 240.0f);
	    // Three 240-wide cards share the width with four equal gaps: 0 at 720, and 60 at a
	    // 960-wide container.
	    float padHor = (container.RectInLCS.width - cardSize.width * 3.0f) / 4.0f;
	    Rect cardRect = new Rect(container.RectInLCS.x + padHor, container.RectInLCS.y + (container.RectInLCS.height - cardSize.height) / 2.0f,
	                             cardSize.width, cardSize.height);

		CollectionType[] cardTypes = {
			CollectionType.Bronze, CollectionType.Silver,CollectionType.Gold
		};

		for (int i = 0; i < cardTypes.Length; i++)
		{
			// A deck shows the player's card value only on its own tier, otherwise Ace. The flag
			// is true wherever the player's type compares greater than or equal to the deck's
			// type.
			UICollectionDeck.Create(container, "collection", cardRect, cardTypes[i],
			                        collection != null && collection.Type == cardTypes[i] ? collection.Value : CardValue.Ace,
			                        collection != null && collection.Type >= cardTypes[i]);
			cardRect.x += cardSize.width + padHor;
		}
		
		container.transform.localScale = new Vector3(ratio, ratio, 1.0f);
		
		// Reports the scaled height, for example 240 * 0.75 = 180, which makes UpdateSection's
		// total 200.
		return container.RectInLCS.height * ratio;
	}
}
