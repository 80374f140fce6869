/*
 * Shows one card value in a collection's top row in one of three states: Collected (a type-styled
 * badge with the value), Active (a highlighted label) or Inactive (a plain label). Create builds
 * all three views once, and SetState switches their visibility and resets their scale and alpha.
 * The active label's style has a VIP variant, which is reapplied when a force-suffix attribute is
 * attached.
 */
using UnityEngine;

public class UICollectionTopCard : UINode {

	public enum TopCardState{
		Collected,
		Active,
		Inactive,
	}

	private UIText m_CollectedText;
	private UIImage m_CollectedImage;
	private UINode m_Collected;
	private UILabel m_Active;
	private UINode m_Inactive;

	private CardValue m_Value;

	public static UICollectionTopCard Create(UINode _Group, string _ID, Rect _Rect, CollectionType _Type, CardValue _Value, TopCardState _State, bool _Next, Vector2 _Target){
		UICollectionTopCard card = UITools.CreateObject<UICollectionTopCard>(_Group, _ID);
		card.Create(_Rect, _Type, _Value, _State, _Next, _Target);
		return card;
	}

	public CardValue Value{
		get{ return m_Value; }
	}

	/// <summary>
	/// Re-read in AttachAttribute, so the VIP choice follows attributes added after creation.
	/// </summary>
	private UIStyle TopCardActiveStyle{
		get{
			return (this.HasVipSuffix())? UIRender.GetStyle("collection_suite_active_vip"): UIRender.GetStyle("collection_suite_active");
		}
	}

	private UIStyle TopCardInactiveStyle{
		get{
			return UIRender.GetStyle("collection_suite_inactive");
		}
	}

	private void Create(Rect _Rect, CollectionType _Type, CardValue _Value, TopCardState _State, bool _Next, Vector2 _Target){
		
		// The node is positioned at the rect's centre, and its local rect is centred on that
		// origin. For example, (10, 20, 40, 60) places it at (30, 50) with local rect (−20, −30,
		// 40, 60).
		base.Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height));
		RectInLCS = new Rect(-_Rect.width / 2, -_Rect.height / 2, _Rect.width, _Rect.height);
		
		m_Value = _Value;
		
		string text = m_Value.GetShortName();
		
		m_Inactive = UILabel.Create(this, "anim_inactive", new Rect(0, 0, RectInLCS.width, RectInLCS.height), text, TopCardInactiveStyle);
		m_Inactive.RectInLCS = this.RectInLCS;
		
		UIMoveAnimationNode node = null;
		// Only a card that is Active at creation gets a move node with the target. Otherwise the
		// active label hangs directly on this node, and a later SetState to Active does not move
		// it.
		if(_State == TopCardState.Active){
			node = UIMoveAnimationNode.Create(this, "anim_active", RectInLCS);
			node.Target = _Target;
		}
		
		m_Active = UILabel.Create(ExtensionUINode.IsNotNULL(node) ? (UINode)node : this, "anim_active", new Rect(0, 0, RectInLCS.width, RectInLCS.height), text, TopCardActiveStyle);
		m_Active.RectInLCS = RectInLCS;

		m_Collected = UINode.Create(this, "anim_collected", new Rect(0, 0, this.RectInLCS.width, this.RectInLCS.height));
		m_Collected.RectInLCS = RectInLCS;
		UIStyle collectedStyle = GetTopCardCollectedStyle(_Type);
		// The collected badge is centred in the card at its sprite size; the text is then laid
		// over the badge's rect in the same style.
		m_CollectedImage = UIImage.Create(m_Collected, "image", new Rect(m_Collected.RectInLCS.x + (m_Collected.RectInLCS.width - collectedStyle.SpriteSize.width) / 2
		                                                                 , m_Collected.RectInLCS.y + (m_Collected.RectInLCS.height - collectedStyle.SpriteSize.height) / 2
		                                                                 , collectedStyle.SpriteSize.width
		                                                                 , collectedStyle.SpriteSize.height), collectedStyle);
		m_CollectedText = UIText.Create(m_Collected, "text", m_CollectedImage.Rect, text, collectedStyle);
		
		m_Collected.gameObject.SetActive(_State == TopCardState.Collected);
		m_Active.gameObject.SetActive(_State == TopCardState.Active);
		// The inactive label is shown for both Collected and Inactive, so it stays visible beside
		// the collected view.
		m_Inactive.gameObject.SetActive(_State != TopCardState.Active);
	}

	/// <summary>
	/// Restyles the badge for _Type and recreates the badge text with the new style instead of
	/// restyling it. Each of the three views is then shown or hidden for _State and reset to scale
	/// one and alpha 1, whether it is visible or not.
	/// </summary>
	public void SetState(CollectionType _Type, TopCardState _State){
		m_CollectedImage.ImageStyle = GetTopCardCollectedStyle(_Type);
		if(ExtensionUINode.IsNotNULL(m_CollectedText)){
			m_CollectedText.Remove(-1);
			m_CollectedText = UIText.Create(m_Collected, "text", m_CollectedImage.Rect, Value.GetShortName(), GetTopCardCollectedStyle(_Type));
		}
		m_Collected.gameObject.SetActive(_State == TopCardState.Collected);
		m_Collected.transform.localScale = Vector3.one;
		m_Collected.Alpha = 1;
		
		m_Active.gameObject.SetActive(_State == TopCardState.Active);
		m_Active.transform.localScale = Vector3.one;
		m_Active.Alpha = 1;
		
		m_Inactive.gameObject.SetActive(_State != TopCardState.Active);
		m_Inactive.transform.localScale = Vector3.one;
		m_Inactive.Alpha = 1;
	}

	private UIStyle GetTopCardCollectedStyle(CollectionType _Type){
		switch(_Type){
		case CollectionType.Bronze:
			return UIRender.GetStyle("collection_suite_bronze");
		case CollectionType.Silver:
			return UIRender.GetStyle("collection_suite_silver");
		case CollectionType.Gold:
			return UIRender.GetStyle("collection_suite_gold");
		}
		return UIStyle.none;
	}

	/// <summary>
	/// After the base attaches the attribute, a UIAttributeForceSuffix reapplies the active label's
	/// style, so the VIP or plain variant matches the new suffix.
	/// </summary>
	public override void AttachAttribute (int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute (_TypeID, _Attribute);
		if(_Attribute is UIAttributeForceSuffix && ExtensionUINode.IsNotNULL(m_Active)){
			m_Active.Style = TopCardActiveStyle;
		}
	}

}
