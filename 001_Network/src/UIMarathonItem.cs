/*
 * Overview of one prize card in the marathon dialog, built for the prize at a given index in
 * MarathonInfo.Prizes. The card has a flag with a day label, a check mark, an icon, an amount text
 * and a button. Its state is computed once, before any part is built, by comparing the index with
 * the current level index and prize availability. That state chooses the flag, which one of four
 * overlapping buttons is active, and each part's alpha. Every part is a child of the animator. The
 * available card loops an idle animation until its claim button is pressed, then plays the claim
 * animation with the caller's callback.
 */
using UnityEngine;
using System;

public class UIMarathonItem : UINode
{
	// Layout:
	public const float WIDTH = 207f;
	public const float HEIGHT = 400f;
	private const float FLAG_POS_Y = -7f;
	private const float FLAG_WIDHT = 176f;
	private const float FLAG_HEIGHT = 68f;
	private const float FLAG_TEXT_POS_Y = 15f; 
	private const float FLAG_TEXT_WIDTH = 150f;
	private const float FLAG_TEXT_HEIGHT = 32f;
	private const float CHECK_MARK_POS_Y = 76f;
	private const float CHECK_MARK_WIDTH = 52f;
	private const float CHECK_MARK_HEIGHT = 43f;
	private const float ICON_POS_Y = 115f;
	private const float ICON_WIDTH = 181f;
	private const float ICON_HEIGHT = 113f;
	private const float AMOUNT_TEXT_POS_Y = 250f;
	private const float AMOUNT_TEXT_WIDTH = 160f;
	private const float AMOUNT_TEXT_HEIGHT = 40f;
	private const float BUTTON_POS_Y = 323f;
	private const float BUTTON_WIDTH = 170f;
	private const float BUTTON_HEIGHT = 50f;

	/// <summary>
	/// Handed to the claim animation. UIMarathon supplies its close handler here.
	/// </summary>
	private Action m_OnClaimFinished;

	private MarathonPrize m_Item;
	private State m_State;
	private UIButton m_ClaimButton;
	private UIAnimator m_Animator;
	private SoundStore m_SoundStore;
	/// <summary>
	/// Set on the claim press. It stops the idle loop from restarting.
	/// </summary>
	private bool m_ClaimButtonPressed;

	//-----------------------------------------------------------------------------------------	
	public static UIMarathonItem Create(UINode _Group, string _ID, Rect _Rect, int _PrizeIndex, SoundStore _SoundStore, Action _OnClaimFinished) {
		UIMarathonItem node = UITools.CreateObject<UIMarathonItem>(_Group, _ID);
		node.Create(_Rect, _PrizeIndex, _SoundStore, _OnClaimFinished);
		return node;
	}

	//-----------------------------------------------------------------------------------------	
	private string Amount {
		get {
			// Returns an empty string when no prize is set.
			if (m_Item != null) {
				string caption = m_Item.CaptionBig;
				string text = Language.Get(m_Item.CaptionBig, "DAILY_BONUS", true, caption);
				return text;
			}
			
			return string.Empty;
		}
	}
	//-----------------------------------------------------------------------------------------
	private string FlagText {
		get {
			// Inserts the prize's Level into the localized day template and upper-cases the
			// result.
			return Utility.StringFormat(Language.Get("DAILY_BONUS_MARAPHON_DAY"), (m_Item.Level)).ToUpperInvariant();
		}
	}
	//-----------------------------------------------------------------------------------------
	private string ButtonTakenText {
		get {
			return Language.Get("DAILY_BONUS_MARAPHON_COLLECTED").ToUpperInvariant();
		}
	}
	//-----------------------------------------------------------------------------------------
	private string ButtonTakeText {
		get {
			return Language.Get("DAILY_BONUS_MARAPHON_CLAIM_BONUS").ToUpperInvariant();
		}
	}
	//-----------------------------------------------------------------------------------------
	private string ButtonTomorrowText {
		get {
			return Language.Get("DAILY_BONUS_TOMORROW").ToUpperInvariant();
		}
	}

	#region Styles
	//-----------------------------------------------------------------------------------------
	private UIStyle FlagStyle {
		get {
			return UIRender.GetStyle("daily_bonus_flag");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle FlagTakenStyle {
		get {
			return UIRender.GetStyle("daily_bonus_flag_off");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle FlatTextStyle {
		get {
			return UIRender.GetStyle("daily_bonus_flag_text");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle CheckMarkStyle {
		get {
			return UIRender.GetStyle("daily_bonus_check_mark");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle AmountStyle {
		get {
			return UIRender.GetStyle("daily_bonus_amount");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle AmountGlowStyle {
		get {
			return UIRender.GetStyle("daily_bonus_amount_glow");
		}
	}
	
	#endregion
	//-----------------------------------------------------------------------------------------	
	private void Create(Rect _Rect, int _PrizeIndex, SoundStore _SoundStore, Action _OnClaimFinished) {
		// The index must be within Prizes. UIMarathon only passes indices below ItemsCount, which
		// is capped by the prize count.
		m_Item = Account.instance.MarathonInfo.Prizes[_PrizeIndex];
		m_SoundStore = _SoundStore;
		m_OnClaimFinished = _OnClaimFinished;

		// Computed before any part is built because every Create* method reads m_State.
		m_State = GetState(_PrizeIndex);

		base.Create(_Rect);
		// The animator comes first because every visual part is created under it.
		CreateAnimator();
		CreateFlag();
		CreateCheckMark();
		CreateIcon();
		CreateAmountText();
		CreateButton();

		StartAnimationIdle();
	}
	//-----------------------------------------------------------------------------------------	
	private void CreateAnimator() {
		m_Animator = UIAnimator.Create(this, "animator", RectInLCS);
	}
	//-----------------------------------------------------------------------------------------	
	private State GetState(int _PrizeIndex) {
		MarathonInfo marathonInfo = Account.instance.MarathonInfo;

		if (_PrizeIndex < marathonInfo.CurrentLevelPrizeIndex) {
			return State.Taken;
		}
		if (marathonInfo.IsPrizeAvailable) {
			if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex) {
				return State.Available;
			}
			if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex + 1) {
				return State.AvailableTomorrow;
			}
		} else {		
			if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex) {
				return State.AvailableTomorrow;
			}
			if (_PrizeIndex == marathonInfo.CurrentLevelPrizeIndex + 1) {
				return State.NotAvailabe;
			}
		}

		return State.NotAvailabe;
	}
	//-----------------------------------------------------------------------------------------
	private void CreateFlag() {
		UINode flag = UINode.Create(m_Animator, "flags", new Rect(RectInLCS.center.x - FLAG_WIDHT/2, FLAG_POS_Y, FLAG_WIDHT, FLAG_HEIGHT));

		// Flag
		UIImage flagTaken = UIImage.Create(flag, "flag_taken", flag.RectInLCS, FlagTakenStyle, false);
		// Both flags are created in the same rect, and exactly one is active depending on whether
		// the prize is Taken.
		flagTaken.gameObject.SetActive(m_State == State.Taken);

		UIImage flagImage = UIImage.Create(flag, "flag", flag.RectInLCS, FlagStyle, false);
		flagImage.gameObject.SetActive(m_State != State.Taken);
		
		// Flag Text
		UIText flagText = UIText.Create(flag, "text", new Rect(flag.RectInLCS.center.x - FLAG_TEXT_WIDTH/2, FLAG_TEXT_POS_Y, FLAG_TEXT_WIDTH, FLAG_TEXT_HEIGHT), FlagText, FlatTextStyle, false);
		flagText.Alpha = (m_State == State.Taken) ? 0.5f : 1f;
	}
	//-----------------------------------------------------------------------------------------
	private void CreateCheckMark() {
		// Shifted 6 units right for the art. The next two lines move its origin to the center: a
		// 52x43 mark gets a local rect from (-26, -21.5).
		UIImage checkmark = UIImage.Create(m_Animator, "checkMark", new Rect(RectInLCS.center.x - CHECK_MARK_WIDTH/2 + 6f/*asset offset*/, CHECK_MARK_POS_Y, CHECK_MARK_WIDTH, CHECK_MARK_HEIGHT), CheckMarkStyle, false);
		checkmark.Offset += checkmark.Rect.size/2;
		checkmark.RectInLCS = new Rect(-checkmark.Rect.size/2, checkmark.Rect.size);
		// Half visible on taken cards and invisible for every other state.
		checkmark.Alpha = (m_State == State.Taken) ? 0.5f : 0f;
	}
	//-----------------------------------------------------------------------------------------
	private void CreateIcon() {
		UIStyle iconStyle = null;
		UIStyle iconStyleWhite = null;
		int iconSize = 0; 

		// Gift and property prizes take their icon from the shop item, use it as the white variant
		// too, and are 100 units in size. A missing shop item logs an error and falls back to a
		// blank image. Other prizes load an icon and its "_white" variant and are 130 units.
		if (m_Item.IsGift || m_Item.IsProperty) {
			ShopItem shopItem = ShopManager.instance.GetItemByTypeID(m_Item.Id);
			if (shopItem == null) {
				Print.LogError("Couldn't get shopItem for gift: " + m_Item.Id);
				iconStyle = UIRender.GetStyle("blank_image");
			} else {
				iconStyle = AtlasManager.instance.PrefetchStoreItemIcon(shopItem.Icon);
			}

			iconStyleWhite = iconStyle;
			iconSize = 100;
		} else {
			iconStyle = AtlasManager.instance.PrefetchDailyBonusIcon(m_Item.Id);
			iconStyleWhite = AtlasManager.instance.PrefetchDailyBonusIcon(m_Item.Id + "_white");
			iconSize = 130;
		}
		
		// Centered on the card and raised 17 units. On a 207x400 card a 130 icon gives (38.5, 118,
		// 130, 130).
		Rect iconRect = new Rect(RectInLCS.center.x - iconSize/2f, RectInLCS.center.y - iconSize/2f - 17f, iconSize, iconSize);
		UINode icons = UINode.Create(m_Animator, "icons", iconRect);
		// Re-anchors the node at the icon's bottom center with its local rect above the origin.
		// The example above becomes Rect x 103.5, y 248 and local (-65, -130, 130, 130).
		icons.Rect = new Rect(icons.Rect.center.x, icons.Rect.yMax, iconRect.width, iconRect.height);
		icons.RectInLCS = new Rect(-iconRect.width/2, -iconRect.height, iconRect.width, iconRect.height);
		
		UINode icon = UIWebImage.Create(icons, "icon", icons.RectInLCS, iconStyle, false, true, UIScaleMode.ScaleToFit, UIReflectType.None);
		icon.Alpha = (m_State == State.Taken) ? 0.5f : 1f;

		UINode iconWhite = UIWebImage.Create(icons, "icon_white", icons.RectInLCS, iconStyleWhite, false, true, UIScaleMode.ScaleToFit, UIReflectType.None);
		// The white copy starts invisible over the normal icon.
		iconWhite.Alpha = 0f;
		
		// Only the claimable card gets claim particles. They are placed at the icon's position and
		// moved to its layer so they render with it.
		if (m_State == State.Available) {
			Transform iconParticle = UITools.InstantiateObject<Transform>(m_Animator, "Particles", "DailyBonusClaimParticle");
			
			iconParticle.position = icons.transform.position;
			iconParticle.gameObject.layer = icons.gameObject.layer;
		}
	}
	//-----------------------------------------------------------------------------------------
	private void CreateAmountText() {
		UINode amount = UINode.Create(m_Animator, "amount", new Rect(RectInLCS.center.x - AMOUNT_TEXT_WIDTH/2, AMOUNT_TEXT_POS_Y, AMOUNT_TEXT_WIDTH, AMOUNT_TEXT_HEIGHT), true);
		UINode amountGlow = UIImage.Create(amount, "glow", amount.RectInLCS, AmountGlowStyle, false);
		UIText amountText = UIText.Create(amount, "text", amount.RectInLCS, Amount, AmountStyle, false);
		amountText.Alpha = (m_State == State.Taken) ? 0.5f : 1f;
		
		// The glow is sized to 1.2 times the rendered text, centered on the amount box, then
		// deactivated.
		Vector2 glowSize = AmountStyle.CalcSize(amountText.RenderedText)*1.2f;
		amountGlow.Rect = new Rect(amount.RectInLCS.center.x - glowSize.x/2, amount.RectInLCS.center.y - glowSize.y/2, glowSize.x, glowSize.y);
		amountGlow.gameObject.SetActive(false);
	}
	//-----------------------------------------------------------------------------------------
	private void CreateButton() {
		UINode buttons = UINode.Create(m_Animator, "buttons", new Rect(RectInLCS.center.x - BUTTON_WIDTH/2, BUTTON_POS_Y, BUTTON_WIDTH, BUTTON_HEIGHT));
		// Four buttons share one rect. Taken, Available, AvailableTomorrow and NotAvailabe each
		// activate exactly one of them. Only the claim button has a handler; the others ignore
		// events.
		UIButton takenButton = UIButton.Create(buttons, "button_taken", buttons.RectInLCS, true, false, true, ButtonTakenText, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial));
		takenButton.IgnoreEvents = true;
		if(m_State == State.Taken) {
			takenButton.Alpha = 0.5f;
		} else {
			takenButton.gameObject.SetActive(false);
		}

		m_ClaimButton = UIButton.Create(buttons, "button_take", buttons.RectInLCS, true, false, true, ButtonTakeText, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.PositiveRadial), OnButtonClaimPressed, UIButtonHoverModificator.AppearingEffect);
		m_ClaimButton.gameObject.SetActive(m_State == State.Available);

		UINode tomorrowButton = UIButton.Create(buttons, "button_tomorrow", buttons.RectInLCS, true, false, true, ButtonTomorrowText, ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial));
		tomorrowButton.IgnoreEvents = true;
		tomorrowButton.gameObject.SetActive(m_State == State.AvailableTomorrow);

		UIStyle availabelButtonStyle = new UIStyle(ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial));
		// A copy of the neutral radial style with white text at alpha 0x80, so the shared style is
		// left unchanged.
		availabelButtonStyle.FontColor = new Color32(0xFF, 0xFF, 0xFF, 0x80);
		UINode takeButton = UIButton.Create(buttons, "button_not_available", buttons.RectInLCS, true, false, true, ButtonTakeText, /*this dialog has its own button look*/availabelButtonStyle);
		takeButton.IgnoreEvents = true;
		takeButton.gameObject.SetActive(m_State == State.NotAvailabe);
	}
	//-----------------------------------------------------------------------------------------	
	private void StartAnimationIdle() {
		// Guards against the card or animator being gone when the loop re-enters.
		if (ExtensionUINode.IsNULL(this) || ExtensionUINode.IsNULL(m_Animator)) {
			return;
		}
		
		// This method is passed as the animation's second callback, so each time it is invoked it
		// replays the idle animation while the card is still Available and unclaimed.
		if (m_State == State.Available && !m_ClaimButtonPressed) {
			m_Animator.Play(UIRender.GetAnimation("DailyBonusItemIdle"), delegate
			{
				m_SoundStore.PlaySfx2D("idle", -1f, true);
			},
			delegate
			{
				StartAnimationIdle();
			});
		}
	}
	//-----------------------------------------------------------------------------------------	
	private void StartAnimationClaim() {
		// m_OnClaimFinished is passed as the final callback, which is how UIMarathon learns the
		// claim finished.
		m_Animator.Play(UIRender.GetAnimation("DailyBonusItemClaim"), delegate {
			m_SoundStore.PlaySfx2D("claim", -1f, true);
		}, m_OnClaimFinished);
	}
	//-----------------------------------------------------------------------------------------
	private void OnButtonClaimPressed() {
		// Blocks repeat presses so the claim animation starts once. The flag also ends the idle
		// loop.
		m_ClaimButton.IgnoreEvents = true;
		m_ClaimButtonPressed = true;
		StartAnimationClaim();
	}


	private enum State {
		Taken,
		Available,
		AvailableTomorrow,
		NotAvailabe
	}
}
