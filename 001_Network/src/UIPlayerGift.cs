/*
 * Shows a player's current gift icon or, when there is none, a default gift button, and keeps the
 * two in sync every frame. The delegate given at creation is polled in Update, and the gift's
 * TypeID is looked up in the shop. That lookup decides which child is active, whether the icon is
 * mirrored and when the icon must be requested again. m_PrevGiftID remembers the type behind the
 * last icon request so the image is not reloaded each frame. Create builds the children and then
 * calls Update once so visibility is correct from the start.
 */
using UnityEngine;

public class UIPlayerGift : UINode {
	/// <summary>
	/// Polled every frame while gifts are enabled, and during Create; it may return null when there
	/// is no gift.
	/// </summary>
	public delegate Gift PrefetchGift();

	
	private PrefetchGift 	 m_GetProperty;
	private UINode           m_DefGift;
	private UINode           m_CurGift;
	private UIWebImage       m_CurGiftImage;
	/// <summary>
	/// Requests horizontal mirroring; it is applied only when the shop item is flippable.
	/// </summary>
	private bool             m_Flip = false;
	private System.Action    m_OnClick;
	private string 			 m_PrevGiftID;
	
	public UIPlayerGift() {
	}
	
	public static UIPlayerGift Create(UINode _Group, string _ID, Rect _Rect, PrefetchGift _GetPropertyDelegate, System.Action _OnClick, bool _Flip = false, bool _EnableGiftButton = true) {
		var result = UITools.CreateObject<UIPlayerGift>(_Group, _ID);
		result.Create(_Rect, _GetPropertyDelegate, _OnClick, _Flip, _EnableGiftButton);
		return result;
	}

	public static UIStyle GiftStyle {
		get {
			return AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_gift_hd") : UIRender.GetStyle("game_opponent_gift");
		}
	}
	
	public bool Flip {
		get {
			return m_Flip;
		}
		set {
			m_Flip = value;
		}
	}
	
	private void Update() {
		// When gifts are disabled, both flags stay false and both children are hidden.
		bool showCurrent = Account.instance.EnableGifts;
		bool showDefault = Account.instance.EnableGifts;
		
		if (m_GetProperty != null && Account.instance.EnableGifts) {
			Gift gift = m_GetProperty();
			
			ShopItem storeItem = gift != null ? ShopManager.instance.GetItemByTypeID(gift.TypeID) : null;								
			// A missing shop item counts as flippable, but in that case ChangeReflectType is not
			// reached.
			bool 	 applyFlip = storeItem == null || storeItem.Flippable;
			
			if (m_CurGift.IsNotNULL()) {
				// Only a gift that resolves to a shop item is shown; otherwise the default button
				// appears instead.
				showCurrent = storeItem != null;
				if (storeItem != null) {
					ChangeReflectType(applyFlip  && m_Flip ? UIReflectType.Horizontal : UIReflectType.None);
				}
			}
			
			if (m_DefGift.IsNotNULL()) {
				showDefault = storeItem == null;
			}
			
			if (m_CurGiftImage.IsNotNULL()) {
				string giftID = gift != null ? gift.TypeID : string.Empty;
				// The icon is requested again only when the gift type changes. A missing gift maps
				// to an empty ID, so removing a gift also triggers a new request, which returns
				// null.
				if (giftID != m_PrevGiftID) {
					m_PrevGiftID = giftID;
					m_CurGiftImage.ImageRequest = GetImageRequst();
				}
			}	
		}
		
		if (m_CurGift.IsNotNULL()) {
			m_CurGift.gameObject.SetActive(showCurrent);
		}
		
		if (m_DefGift.IsNotNULL()) {
			m_DefGift.gameObject.SetActive(showDefault);
		}
	}
	
	private void ChangeReflectType(UIReflectType _ReflectType) {
		// A new reflect type needs a reloaded image. m_PrevGiftID is updated as well so that
		// Update does not issue the same request again.
		if (m_CurGiftImage.IsNotNULL() && _ReflectType != m_CurGiftImage.ReflectType) {
			m_CurGiftImage.ChangeReflectType(_ReflectType);
			
			Gift gift = m_GetProperty();
			m_PrevGiftID = gift != null ? gift.TypeID : string.Empty; 
			m_CurGiftImage.ImageRequest = GetImageRequst();
		}
	}
	
	/// <summary>
	/// Returns the prefetched atlas style for the shop item's icon, or null when there is no gift
	/// or the shop does not know its type.
	/// </summary>
	private UIStyle GetImageRequst() {
		Gift gift = m_GetProperty();
		if (gift != null) {
			ShopItem storeItem = ShopManager.instance.GetItemByTypeID(gift.TypeID); 
			
			if (storeItem != null) {
				return AtlasManager.instance.PrefetchStoreItemIcon(storeItem.Icon);
			}
			
			return null;
		}
		
		return null;
	}
	
	private void Create(Rect _Rect, PrefetchGift _GetProperty, System.Action _OnClick, bool _Flip, bool _EnableGiftButton) {
		Create(_Rect);
		
		m_GetProperty    = _GetProperty;
		m_OnClick        = _OnClick;
		m_Flip           = _Flip;
		
		if (_EnableGiftButton) {
			// The default button covers the whole node and forwards clicks to m_OnClick, logging
			// an error when no handler was given.
			m_DefGift 			 = UIButton.Create(this, "defgift", RectInLCS, string.Empty, GiftStyle, 
				delegate {
					if (m_OnClick!=null) {
						m_OnClick();
					}else {
						Print.LogError("m_OnClick is null!");
					}
				},
			UIButtonHoverModificator.DarkeningEffect);
			
		}

		m_CurGift 			 = UINode.Create(this, "current_gift_container", RectInLCS, false);		
		// Mirroring starts from m_Flip alone. The flippable check is applied later through Update
		// and ChangeReflectType.
		m_CurGiftImage 		 = UIWebImage.Create(m_CurGift, "curgift", RectInLCS, GetImageRequst(), false, true, UIScaleMode.ScaleToFit, m_Flip ? UIReflectType.Horizontal : UIReflectType.None);
			
		Gift current = m_GetProperty();
		if (current != null && current.IsDailyBonus) {
			const float kBadgeOffset = 4; 
			// The badge rect has zero size and is placed 4 units inside the top-right corner: x =
			// xMax - 4, y = yMin + 4.
			UIImage.Create(m_CurGift, "daily_bonus_badge", new Rect(RectInLCS.xMax - kBadgeOffset, RectInLCS.yMin + kBadgeOffset, 0.0f, 0.0f), UIRender.GetStyle("daily_bonus_gift_badge"), false);	
		}
		
		if (_EnableGiftButton) {
			// An invisible button over the current gift, so clicking the icon also calls
			// m_OnClick; here a missing handler is silently ignored.
			UIButton.Create(m_CurGift, "button_buygift", RectInLCS, string.Empty, UIStyle.none,
				delegate {
					if (m_OnClick!=null) {
						m_OnClick();
					}
				},
			null);
		}
		
		Update();
	}
}
