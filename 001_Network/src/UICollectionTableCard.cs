/*
 * Draws one card on the table as a centred hierarchy: move root → root → shadow, card image,
 * particle effect and a hidden glow frame. SetCard picks the card sprite, Target drives the move
 * animation, and Reset/ResetMoveRoot put the transforms back so the card can be reused.
 */
using UnityEngine;

public class UICollectionTableCard : UINode {

	private UIMoveAnimationNode m_MoveRoot;
	private UINode m_Root;
	private UIImage m_Card;
	private UIImage m_Shadow;
	private UIImage m_GlowFrame;
	private UIParticleAnimator m_Particles;
	private CardInfo m_CardInfo;

	public static UICollectionTableCard Create(UINode _Group, string _ID, Rect _Rect){
		UICollectionTableCard card = UITools.CreateObject<UICollectionTableCard>(_Group, _ID);
		card.Create(_Rect);
		return card;
	}

	public CardInfo Card{
		get{
			return m_CardInfo;
		}
	}

	public Vector2 Target{
		get{ return m_MoveRoot.Target; }
		set{ m_MoveRoot.Target = value; }
	}

	public override void Create(Rect _Rect){
		base.Create(_Rect);
		
		float width = _Rect.width;
		float height = _Rect.height;
		
		// Centred on this node's origin at (−w/2, −h/2), so movement and scaling act around the
		// card's centre.
		m_MoveRoot = UIMoveAnimationNode.Create(this, "anim_move_root", new Rect(-width / 2, -height / 2, width, height));
		m_Root = UINode.Create(m_MoveRoot, "anim_root", m_MoveRoot.RectInLCS);
		m_Root.EnableAttribute(UIAttributeMoving.ID, true);

		m_Shadow = UIImage.Create(m_Root, "anim_shadow", RectInLCS, UIRender.GetStyle("collection_card_shadow"));
		m_Shadow.RectInLCS = new Rect(-width / 2, -height / 2, width, height);

		// Starts without a style; SetCard assigns the sprite.
		m_Card = UIImage.Create(m_Root, "anim_card", this.RectInLCS, UIStyle.none);
		m_Card.RectInLCS = new Rect(-width / 2, -height / 2, width, height);

		m_Particles = UIParticleAnimator.Create(m_Root, "particles", RectInLCS, "card_col_fx");

		m_GlowFrame = UIImage.Create(m_Root, "anim_glow_frame", RectInLCS, UIRender.GetStyle("collection_table_card_frame"));
		m_GlowFrame.RectInLCS = new Rect(-width / 2, -height / 2, width, height);
		// The frame is excluded from input and starts hidden; nothing in this class shows it.
		m_GlowFrame.IgnoreEvents = true;
		m_GlowFrame.gameObject.SetActive(false);
	}

	public void ResetMoveRoot(){
		m_MoveRoot.Progress = 0;
		m_MoveRoot.From = new Vector2(0, 0);
	}

	/// <summary>
	/// Rewinds the move animation, then restores alpha, scale and x/y position on the root and the
	/// shadow while keeping their z.
	/// </summary>
	public void Reset(){
		ResetMoveRoot();
		if(ExtensionUINode.IsNotNULL(m_Root)){
			m_Root.Alpha = 1;
			m_Root.transform.localScale = Vector3.one;
			m_Root.transform.localPosition = new Vector3(0, 0, m_Root.transform.localPosition.z);
		}
		if(ExtensionUINode.IsNotNULL(m_Shadow)){
			m_Shadow.transform.localScale = Vector3.one;
			m_Shadow.transform.localPosition = new Vector3(0, 0, m_Root.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// A null card hides the image. Otherwise the style is looked up by the name
	/// CardInfo.ToString() returns. The particle size follows this node's world x scale, so the
	/// effect matches a scaled card.
	/// </summary>
	public void SetCard(CardInfo _CardInfo){
		m_CardInfo = _CardInfo;
		if(m_CardInfo == null){
			m_Card.gameObject.SetActive(false);
		} else {
			m_Card.ImageStyle = UIRender.GetStyle(Card.ToString());
			m_Card.gameObject.SetActive(true);
		}
		if(ExtensionUINode.IsNotNULL(m_Particles)){
			m_Particles.StartSizeScale = transform.lossyScale.x;
		}
	}

}
