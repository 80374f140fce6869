using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMarathon : UINode
{
	// Layout:
	private const float TITLE_HEIGHT = 50f;
	private const float TITLE_WIDHT = 620f;
	private const float DESCRIPTION_HEIGHT = 28f;
	private const float DESCRIPTION_WIDTH = 620f;
	private const float STICKER_WIDTH = 170f;
	private const float STICKER_HEIGHT = 170f;
	private const float STICKER_MODIF_POS_Y = 40f;
	private const float STICKER_MODIF_WIDTH = 140f;
	private const float STICKER_MODIF_HEIGHT = 50f;
	private const float STICKER_EXP_POS_Y = 95f;
	private const float STICKER_EXP_WIDTH = 105f;
	private const float STICKER_EXP_HEIGHT = 21f;
	private const float STICKER_EXP1_POS_Y = 90f;
	private const float STICKER_EXP1_WIDTH = 112f;
	private const float STICKER_EXP1_HEIGHT = 21f;
	private const float STICKER_EXP2_POS_Y = 111f;
	private const float STICKER_EXP2_WIDTH = 78f;
	private const float STICKER_EXP2_HEIGHT = 21f;

	private const string STICKER_EXP_TEXT_KEY = "DAILY_BONUS_MARAPHON_BONUS_UNTIL";

	/// <summary>
	/// Set only in OnClaimAnimationFinished. DoDestroy uses it to report Claim rather than Close.
	/// </summary>
	private bool m_ClaimButtonPressed;
	private bool m_IsAutoOpenedDialog;
	/// <summary>
	/// Kept so AttachAttribute can restyle the separators later. The list is only appended to, so
	/// after CreateItems rebuilds the row it can also hold separators from the earlier row. Each
	/// entry is therefore checked with IsNotNULL before use.
	/// </summary>
	private List<UIImage> m_Separators = new List<UIImage>();
	private UINode m_Items;
	private UINode m_Sticker;
	/// <summary>
	/// Passed to every card, so it must exist before CreateItemsAndSticker runs.
	/// </summary>
	private SoundStore m_SoundStore; // sound store, que los sonidos de marathon bonus
	private Action m_CloseDialog;

	//_IsAutoOpenedDialog - защита, т.к UIMarathon может создаваться и в иных случаях - только при автооткрытии нужно обращаться в остальным диалогам,
	//т.к - при открытии любого диалога UIMarathon закрывается, и в момент закрытия создается диалог сессии.
	public static UIMarathon Create(UINode _Group, string _ID, Rect _Rect, bool _IsAutoOpenedDialog, Action _CloseDialog){
		UIMarathon node = UITools.CreateObject<UIMarathon>(_Group, _ID);
		node.Create(_Rect, _IsAutoOpenedDialog, _CloseDialog);
		return node;
	}

	//-----------------------------------------------------------------------------------------	
	private float TitlePosX {
		get {
			// Centers the 620-wide title in the local rect.
			return RectInLCS.center.x - TITLE_WIDHT/2;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float TitlePosY {
		get {
			return 7f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float DescriptionPosX {
		get {
			return RectInLCS.center.x - DESCRIPTION_WIDTH/2;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float DescriptionPosY {
		get {
			return 60f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float StickerPosX {
		get {
			// The right edge of the 170-wide sticker sits 35 units past the dialog's right edge.
			// StickerPosY lifts its top 40 units above the dialog's top.
			return RectInLCS.xMax + 35f - STICKER_WIDTH;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float StickerPosY {
		get {
			return RectInLCS.yMin - STICKER_MODIF_POS_Y;
		}
	}
	//-----------------------------------------------------------------------------------------
	private int PrizesCount {
		get {
			return Account.instance.MarathonInfo.Prizes.Length;
		}
	}
	//-----------------------------------------------------------------------------------------
	private int ItemsCount {
		get {
			// Five cards when the viewport is at least 1130 wide, otherwise four, capped by the
			// number of prizes. For example, 3 prizes on a wide screen gives 3.
			return Mathf.Min(UICamera.viewPort.width >= 1130f ? 5 : 4, PrizesCount);
		}
	}
	//-----------------------------------------------------------------------------------------
	private float ItemsWidth {
		get {
			//По контренту: Gap между элементами 4рх
			return UIMarathonItem.WIDTH * ItemsCount + 4f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float ItemsHeight {
		get {
			return UIMarathonItem.HEIGHT + 4f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float ItemsPosX {
		get {
			return RectInLCS.center.x - ItemsWidth/2;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float ItemsPosY {
		get {
			return 99f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float Width {
		get {
			return ItemsWidth + 27f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private float Height {
		get {
			return ItemsPosY + ItemsHeight + 27f;
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle TitleStyle {
		get {
			return UIRender.GetStyle("daily_bonus_title");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle DescriptionStyle {
		get {
			return UIRender.GetStyle("daily_bonus_description");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle ItemsSeparatorStyle {
		get {
			// Picks the VIP separator art when the node carries the VIP suffix. AttachAttribute
			// re-reads this when the suffix is forced.
			return ExtensionUINode.HasVipSuffix(this) ? UIRender.GetStyle("daily_bonus_items_separator_vip") : UIRender.GetStyle("daily_bonus_items_separator");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle StickerStyle {
		get {
			return UIRender.GetStyle("daily_bonus_sticker");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle StickerModifierStyle {
		get {
			return UIRender.GetStyle("daily_bonus_sticker_modifier");
		}
	}
	//-----------------------------------------------------------------------------------------
	private UIStyle StickerExpirationStyle {
		get {
			return UIRender.GetStyle("daily_bonus_sticker_expiration");
		}
	}
	//-----------------------------------------------------------------------------------------
	private string TitleText {
		get {
			return Language.Get("DAILY_BONUS_MARAPHON_DAILY_BONUS").ToUpperInvariant();
		}
	}
	//-----------------------------------------------------------------------------------------
	private string DescriptionText {
		get {
			return Language.Get("DAILY_BONUS_MARAPHON_DESCRIPTION").ToUpperInvariant();
		}
	}
	//-----------------------------------------------------------------------------------------
	private string StickerModifierText {
		get {
			// A bonus modifier of 2 shows as "x2".
			return string.Format("x{0}", Account.instance.MarathonInfo.BonusModifier);
		}
	}
	//-----------------------------------------------------------------------------------------
	private string StickerExpirationText {
		get
		{
			// Inserts the expiration date, in the culture's short pattern, into the localized
			// template. The template may contain a line break, which CreateSticker splits on.
			string costDateString = Account.instance.MarathonInfo.BonusExpirationTime.ToString(CultureManager.ShortDatePattern);
			string message = Utility.StringFormat(Language.Get(STICKER_EXP_TEXT_KEY).ToUpperInvariant(), costDateString);
			return message;
		}
	}
	//-----------------------------------------------------------------------------------------
	private bool ShowSticker {
		get {
			return Account.instance.MarathonInfo.ShowSticker;
		}
	}

	//-----------------------------------------------------------------------------------------
	private void Create(Rect _Rect, bool _IsAutoOpenedDialog, Action _CloseDialog) {
		m_CloseDialog = _CloseDialog;
		m_IsAutoOpenedDialog = _IsAutoOpenedDialog;
		// The passed rect supplies only the position. Width and height always come from the card
		// count.
		base.Create(new Rect(_Rect.x, _Rect.y, Width, Height));

		m_SoundStore = UITools.InstantiateObject<SoundStore>(this, "sound_store", "DailyBonusSoundStore");
		m_SoundStore.Initialize();

		// title text
		UIText.Create(this, "text", new Rect(TitlePosX, TitlePosY, TITLE_WIDHT, TITLE_HEIGHT), TitleText, TitleStyle, false);

		// description text
		UIText.Create(this, "description", new Rect(DescriptionPosX, DescriptionPosY, DESCRIPTION_WIDTH, DESCRIPTION_HEIGHT), DescriptionText, DescriptionStyle, false);

		// LogDailyBonus3Show reads MarathonInfo before ClaimBonus sends its request. A response
		// later replaces MarathonInfo.
		CreateItemsAndSticker();

		LogDailyBonus3Show();
		ClaimBonus();
		// Static flag raised while the dialog exists and cleared in DoDestroy.
		MarathonInfo.IsShown = true;
	}

	protected override void DoDestroy()
	{
		StatisticManager.LogDailyBonus3Hide(m_ClaimButtonPressed ? CloseType.Claim : CloseType.Close);
		MarathonInfo.IsShown = false;

		// Only auto-opened dialogs chain onward. Push notifications take priority over the social
		// login reward, and at most one of the two is opened.
		if (Account.instance != null && m_IsAutoOpenedDialog)
		{
			if (Account.instance.EnableNotificaitonInfo.CanShowAfterDailyBonus)
			{
				UIDialogEnablePushNotifications.Instantiate();
			}
			else if (Account.instance.SocialLoginRewardInfo.CanShow)
			{
				UIDialogSocialLoginReward.Instantiate();
			}
		}

		base.DoDestroy();
	}

	#region UI Items
	//--------------------------------------------------------------------------------------
	private void CreateItemsAndSticker()
	{
		CreateItems();
		CreateSticker();
	}
	//-----------------------------------------------------------------------------------------
	private void CreateSticker()
	{
		// Drops any earlier sticker so a rebuild from CheckAvailabilityRoutine does not stack a
		// second one.
		if (ExtensionUINode.IsNotNULL(m_Sticker))
		{
			m_Sticker.Remove();
		}
		if (!ShowSticker)
		{
			return;
		}
		m_Sticker = UIImage.Create(this, "sticker", new Rect(StickerPosX, StickerPosY, STICKER_WIDTH, STICKER_HEIGHT), StickerStyle, false);
		UIText.Create(m_Sticker, "modifier", new Rect(m_Sticker.RectInLCS.center.x -  STICKER_MODIF_WIDTH/2, STICKER_MODIF_POS_Y, STICKER_MODIF_WIDTH, STICKER_MODIF_HEIGHT), StickerModifierText, StickerModifierStyle, false);

		// One line gives a single centered label. Two lines each get their own box and the smaller
		// of the two fitted font sizes. Any other count logs a warning and shows no expiration
		// text.
		string[] parts = StickerExpirationText.Split(new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
		UIStyle expirationStyle = StickerExpirationStyle;
		if (parts.Length == 1)
		{
			UIText.Create(m_Sticker, "expiration_line", new Rect(m_Sticker.RectInLCS.center.x - STICKER_EXP_WIDTH/2, STICKER_EXP_POS_Y, STICKER_EXP_WIDTH, STICKER_EXP_HEIGHT), parts[0], expirationStyle, false);
		}
		else if (parts.Length == 2)
		{
			UIStyle style = expirationStyle.GetFitStyle(parts[0], STICKER_EXP1_WIDTH, STICKER_EXP1_HEIGHT);
			style.Alignment = TextAnchor.LowerCenter;
			UIStyle style2 = expirationStyle.GetFitStyle(parts[1], STICKER_EXP2_WIDTH, STICKER_EXP2_HEIGHT);
			style2.Alignment = TextAnchor.UpperCenter;
			style.FontSize = style2.FontSize = Mathf.Min(style.FontSize, style2.FontSize);
			
			UIText.Create(m_Sticker, "expiration_line1", new Rect(m_Sticker.RectInLCS.center.x - STICKER_EXP1_WIDTH/2, STICKER_EXP1_POS_Y, STICKER_EXP1_WIDTH, STICKER_EXP1_HEIGHT), parts[0], style, false);
			UIText.Create(m_Sticker, "expiration_line2", new Rect(m_Sticker.RectInLCS.center.x - STICKER_EXP2_WIDTH/2, STICKER_EXP2_POS_Y, STICKER_EXP2_WIDTH, STICKER_EXP2_HEIGHT), parts[1], style2, false);
		}
		else
		{
			Print.LogWarning("Incorrect text by key: " + STICKER_EXP_TEXT_KEY);
		}
	}
	//-----------------------------------------------------------------------------------------
	private void CreateItems()
	{
		// Removes the earlier row so a rebuild replaces the cards instead of adding to them.
		if (ExtensionUINode.IsNotNULL(m_Items))
		{
			m_Items.Remove();
		}
		m_Items = UINode.Create(this, "items", new Rect(ItemsPosX, ItemsPosY, ItemsWidth, ItemsHeight));
		// CreateItemsInner is handed over as the builder for the rect that CreateInnerFrame
		// provides.
		UIUtils.CreateInnerFrame(m_Items, m_Items.RectInLCS, CreateItemsInner);
	}
	//-----------------------------------------------------------------------------------------
	private void CreateItemsInner(Rect _Rect)
	{
		UINode items = UINode.Create(m_Items, "content", _Rect);
		items.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		float itemPosX = 0;
		// Cards are placed 207 apart from x 0. Each card after the first gets a 4-wide separator
		// centered on the seam, so n cards get n - 1 separators. For example, card 1 starts at x
		// 207 and its separator spans x 205 to 209.
		for (int i = 0; i < ItemsCount; i++)
		{
			// Index i is the prize index, so card i shows MarathonInfo.Prizes[i]. Every card
			// reports back through OnClaimAnimationFinished.
			UIMarathonItem.Create(items, string.Format("item_{0}", i), new Rect(itemPosX, 0, UIMarathonItem.WIDTH, UIMarathonItem.HEIGHT), i, m_SoundStore, OnClaimAnimationFinished);

			if (i > 0)
			{
				m_Separators.Add(UIImage.Create(items, string.Format("separator_{0}", i), new Rect(itemPosX - 2, -2, 4, UIMarathonItem.HEIGHT), ItemsSeparatorStyle, false));
			}

			itemPosX += UIMarathonItem.WIDTH;
		}
	}
	//--------------------------------------------------------------------------------------
	private void OnClaimAnimationFinished()
	{
		// Runs when a card's claim animation ends. It records the claim for the hide statistics
		// and closes the dialog if a close action was given.
		m_ClaimButtonPressed = true;
		if (m_CloseDialog != null)
		{
			m_CloseDialog();
		}
	}
	#endregion
	#region Logic

	//-----------------------------------------------------------------------------------------
	private void ClaimBonus() {
		// Both the success and the error callback go through this. Any non-null MarathonInfo in
		// the response, even one that comes with an error, replaces the account's copy.
		Action<MarathonInfo> claimed = (_Info) => {
			if(_Info != null) {
				Account.instance.MarathonInfo = _Info;
			}
		};

		if(Account.instance.MarathonInfo.IsPrizeAvailable) {
			GameClient.instance.Send(new Network.Packets.ClaimDailyBonus(false, (MarathonInfo _Info) => {
				Print.Log("Daily bonus claimed successed");
				claimed(_Info);
			}, (MarathonInfo _Info, string _Error) => {
				Print.LogError("Couldn't claim daily bonus: " + _Error);
				claimed(_Info);
			}));
		} else {
			// No prize yet, so wait for it instead of sending a request.
			StartCoroutine(CheckAvailabilityRoutine());
		}
	}

	//-----------------------------------------------------------------------------------------
	private IEnumerator CheckAvailabilityRoutine() {
		float seconds = (float)Account.instance.MarathonInfo.TimeBeforeAvailable.TotalSeconds;

		// A zero or negative wait ends the routine without claiming or rebuilding.
		if(seconds <= 0) { yield break; }

		yield return new WaitForSeconds(seconds);

		// After the timer, polls once per frame until MarathonInfo reports the prize available.
		while(!Account.instance.MarathonInfo.IsPrizeAvailable) { yield return null; }

		LogDailyBonus3Show();

		// Claims, then rebuilds the cards and sticker right away from the current MarathonInfo.
		// The claim response arrives asynchronously.
		ClaimBonus();
		// update items on client first to show that you now can claim
		CreateItemsAndSticker();
	}
	//-----------------------------------------------------------------------------------------	
	private void LogDailyBonus3Show()
	{
		MarathonInfo info = Account.instance.MarathonInfo;
		// Copies the first ItemsCount prizes, i.e. the ones shown. When a prize is available,
		// CurrentLevelPrizeIndex indexes this shorter array, so it must be below ItemsCount.
		MarathonPrize[] prizes = new MarathonPrize[ItemsCount];
		for (int i = 0; i < ItemsCount; ++i)
		{
			prizes[i] = info.Prizes[i];
		}
		// When a prize is available, the time reported is a fixed 23 hours. Otherwise it is the
		// remaining wait.
		StatisticManager.LogDailyBonus3Show(m_IsAutoOpenedDialog, prizes, info.IsPrizeAvailable ? prizes[info.CurrentLevelPrizeIndex] : null, info.IsPrizeAvailable ? TimeSpan.FromHours(23) : info.TimeBeforeAvailable);
	}

	#endregion
	#region Attributes

	//-----------------------------------------------------------------------------------------
	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);
		// A forced suffix can change the VIP state, so every separator that still exists gets
		// ItemsSeparatorStyle again.
		if (_Attribute is UIAttributeForceSuffix)
		{
			foreach (UIImage separator in m_Separators)
			{
				if (ExtensionUINode.IsNotNULL(separator))
				{
					separator.ImageStyle = ItemsSeparatorStyle;
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Passed to StatisticManager.LogDailyBonus3Hide from DoDestroy.
	/// </summary>
	public enum CloseType
	{
		Close = 1,
		Claim = 2,
	}
}
