/*
 * Builds a dialog that shows the current account beside another account and lets the user keep the
 * current one or switch to the other. Create lays out a caption, two profile columns through
 * CreateProfile, a description, a background strip and the button row from CreateButtons. A
 * vertical offset is passed from the profile columns down to the text placed below them. Both
 * buttons log a statistic and call the stored callbacks: keep calls only the return callback,
 * while switch calls the switch action first and then the return callback.
 */
using UnityEngine;

public class UILoginRewardSwitchAccount : UINode
{
	PlayerInfo m_SwitchAccount;

	private System.Action m_Return;
	private System.Action m_OnSwitchAction;

	public UILoginRewardSwitchAccount() {}

	public static UILoginRewardSwitchAccount Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _SwitchAccount, System.Action _Return, System.Action _OnSwitchAction)
	{
		UILoginRewardSwitchAccount dialog = UITools.CreateObject<UILoginRewardSwitchAccount>(_Group, _ID);
		dialog.Create(_Rect, _SwitchAccount, _Return, _OnSwitchAction);
		return dialog;
	}

	private void Create(Rect _Rect, PlayerInfo _SwitchAccount, System.Action _Return, System.Action _OnSwitchAction)
	{
		base.Create(_Rect);

		m_SwitchAccount = _SwitchAccount;

		m_Return = _Return;
		m_OnSwitchAction = _OnSwitchAction;

		float width = 300f;

		// Centers two 300-wide columns: for a dialog 800 wide, (800 - 600) * 0.5 = 100, so the
		// columns start at x 100 and x 400.
		float ptHorizontalCenterOffset = (Rect.width - width*2) * 0.5f;
		float ptVerticalCenterOffset = 0f;

		Rect caption = new Rect(0, 10f, Rect.width, 60f);

		 GameInfo gameInfo = Account.instance.GetInfoByGameID(AppConfig.APP_ID);
		// The caption appears only when account info for this app's ID is found; the layout below
		// does not depend on it.
		if (gameInfo != null)
		{
			UIText.Create(this, "switch_text",caption, Utility.StringFormat(Language.Get("ACCOUNT_ALREADY_BIND"), m_SwitchAccount.Nick, gameInfo.Name), UIRender.GetStyle("switch_account_header"));

		}

		Rect playerFrameRect = new Rect(ptHorizontalCenterOffset, caption.y + caption.height, width, 100f);


		// Both CreateProfile calls write the same offset, so the value used below is the bottom of
		// the right column's ID text.
		CreateProfile(playerFrameRect, Account.instance.Info, ref ptVerticalCenterOffset, false);

		Rect fbFrameRect = new Rect(playerFrameRect.x + playerFrameRect.width, playerFrameRect.y, width, 100f);

		CreateProfile(fbFrameRect, m_SwitchAccount, ref ptVerticalCenterOffset, true);

		
		// The description starts 35 below the lower edge of the profiles.
		Rect desciptionText = new Rect(0, ptVerticalCenterOffset+ 15f+10f+10f, Rect.width, 50f);
		UIText.Create(this, "name", desciptionText, Language.Get("WANT_TO_BIND"), UIRender.GetStyle("avatar_name_text"));

	    const float startRewardBorderOffset = -75f;
		// The background strip starts 75 above the description and is 220 tall, so it extends
		// behind the description and the buttons.
		UIImage.Create(this, "bottom_bg", new Rect(0f, desciptionText.y + startRewardBorderOffset, Rect.width, 220f), UIRender.GetStyle("dialog_enable_notifications_bg"));

		CreateButtons(new Rect(0f,desciptionText.y + desciptionText.height,Rect.width, 100f));


	}

	private void CreateButtons(Rect _Rect)
	{
		float buttonWidth = 250;
		float buttonHeight = 64;

		// Centers two 250-wide buttons with a 20 gap using this dialog's width, not _Rect's. For
		// width 800, (800 - 520) * 0.5 = 140, which puts keep at x 140 and switch at x 410.
		float horizontalCenterOffset = (Rect.width - buttonWidth*2 - 20) * 0.5f;

		Rect keepButtonRect = new Rect(_Rect.x + horizontalCenterOffset, _Rect.y, buttonWidth, buttonHeight);
		UIButton.Create(this, "button", keepButtonRect, true, true, true, Language.Get("KEEP_ACCOUNT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral), OnKeepClicked);

		Rect switchButtonRect = new Rect(keepButtonRect.x + keepButtonRect.width + 20, keepButtonRect.y, buttonWidth, buttonHeight);
		UIButton.Create(this, "button", switchButtonRect, true, true, true, Language.Get("SWITCH_ACCOUNT"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive), OnSwitchClicked); 

	}



	/// <summary>
	/// Stacks the name, avatar, balance and ID vertically with 5-unit gaps. Each text's height
	/// comes from the style for text wrapped to the column width, and the bottom of the ID text is
	/// returned through _Offset.
	/// </summary>
	private void CreateProfile(Rect _Rect, PlayerInfo _Info, ref float _Offset, bool _Fb)
	{
		UIStyle nameStyle = UIRender.GetStyle("avatar_name_text");
		Rect nameRect = new Rect(_Rect.x, _Rect.y, _Rect.width, nameStyle.CalcScreenHeight(_Info.Nick, _Rect.width, true));
		UIText.Create(this, "name", nameRect, _Info.Nick, nameStyle);

		float avatarSize = 100f;

        ///////////////////  AVATAR ///////////////////////
        
        // position
	    Rect avatarRect = new Rect(_Rect.x + (_Rect.width - avatarSize) / 2f, nameRect.y + nameRect.height + 5f, avatarSize, avatarSize);

		UINode renderAvatarParent = UIPlayerAvatar.Create(this, "avatar", avatarRect, _Info);
		UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");

		// The frame takes the avatar's own local position and size; the resizable node then pads
		// it by the style's normal-state padding.
		Rect frameRect = new Rect(renderAvatarParent.RectInLCS.x, renderAvatarParent.RectInLCS.y, avatarSize, avatarSize);

		UIResizableNode.Create(renderAvatarParent, "ResizableNode", frameRect, (UINode _Node) =>
		{
			UIFrame.Create(_Node, "avatar_frame", frameStyle.AddPaddingToRect(frameRect, UIStyleStateType.Normal), frameStyle);
		});

		string balanceStr = Language.Format("GAME_BALANCE", Utility.ToDisplayCurrencyString(_Info.Amount, true, false, false, true));
		Rect balanceRect = new Rect(_Rect.x, avatarRect.y + avatarRect.height + 5f, _Rect.width, nameStyle.CalcScreenHeight(balanceStr, _Rect.width, true));
		UIText.Create(this, "balance", balanceRect, balanceStr, nameStyle);

		string idStr = Language.Format("PLAYER_ID", Utility.GetConvertedUserID(_Info.ID.ToString()));
		Rect idRect = new Rect(_Rect.x, balanceRect.y + balanceRect.height + 5f, _Rect.width, nameStyle.CalcScreenHeight(idStr, _Rect.width, true));
		UIText.Create(this, "id", idRect, idStr, nameStyle);

		/// fb

		if (_Fb)
		{
			float fbSize = 52f;
			
		    // The icon is centered on the avatar's right edge, level with the avatar's top.
		    UIImage.Create(this, "fb", new Rect(avatarRect.xMax - fbSize/2f, avatarRect.y, fbSize, fbSize), UIRender.GetStyle("fb_icon"));
		}

		_Offset = idRect.y + idRect.height;
	}

	private void OnSwitchClicked()
	{
		Print.Log("switch account clicked");



		StatisticManager.LogSocialLoginRewardDialogExistsSwitchClicked();

		// Both callbacks are optional, and the switch action runs before the return callback.
		if (m_OnSwitchAction != null)
		{
			m_OnSwitchAction();
		}

		if (m_Return != null)
		{
			m_Return();
		}
	}

	private void OnKeepClicked()
	{
		Print.Log("keep account clicked");
		StatisticManager.LogSocialLoginRewardDialogExistsKeepClicked();


		if (m_Return != null)
		{
			m_Return();
		}
	}
}
