using UnityEngine;

/// <summary>
/// One tier's deck in the completed view of the collections page: the collection's card of that
/// kind (bronze, silver, gold) showing the value, and over it the wreath once the tier is completed.
/// The node names ("anim_...") are the ones the page's animation clips address.
/// </summary>
public class UICollectionDeck : UINode
{
	#region Create
	/// <summary>
	/// _Completed marks a tier already completed before the current one (the wreath is shown).
	/// </summary>
	public static UICollectionDeck Create(UINode _Group, string _ID, Rect _Rect, CollectionType _Type, CardValue _Value, bool _Completed)
	{
		UICollectionDeck deck = UITools.CreateObject<UICollectionDeck>(_Group, _ID);
		deck.Create(_Rect, _Type, _Value, _Completed);
		return deck;
	}

	private void Create(Rect _Rect, CollectionType _Type, CardValue _Value, bool _Completed)
	{
		base.Create(_Rect);

		Rect local = new Rect(0f, 0f, _Rect.width, _Rect.height);
		UILabel.Create(this, "anim_card", local, _Value.GetShortName(), _Type.GetCardStyle());
		UIImage wreath = UIImage.Create(this, "anim_wreath", local, _Type.GetWreathStyle());
		wreath.gameObject.SetActive(_Completed);
	}
	#endregion
}
