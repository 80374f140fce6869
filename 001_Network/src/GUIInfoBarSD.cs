/*
 * Builds and runs the top information bar of a roulette table. Create lays out the bar once: the
 * player avatar, name and balance, the total-bet frame, the signal, store, quest or invite and
 * menu buttons, and the separators between them. DoUpdate then refreshes the balance, the round
 * progress bar and the total-bet labels every update. The win panel is created the first time
 * EnableWinPanel runs. EnablePanel switches the buttons stored in m_TutorialDisableButtonsList on
 * and off. A quest-update event, subscribed in DoAwake and removed in DoDestroy, restarts the
 * blink of the quest icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/InfoBarSD")]
public class GUIInfoBarSD : GUIInfoBar
{
	/// <summary>
	/// Makes the dealer "YouWin" message play only once per win. EnableWinPanel clears the flag and
	/// DisableWinPanel sets it again.
	/// </summary>
	private bool m_YouWinAnonce = true;
	private double m_LastWin;
	/// <summary>
	/// Maps each bar button to whether EnablePanel may enable it. Most buttons are stored with
	/// true. The invite button is stored with the condition it was created with.
	/// </summary>
	private Dictionary<UIButton, bool> m_TutorialDisableButtonsList = new Dictionary<UIButton, bool>();

	/// <summary>
	/// X position of the border separator, set in Create. The win panel width is derived from it so
	/// that the panel ends just before the separator.
	/// </summary>
	private float m_BetsSeparatorX;

	private GUIGameMenu m_GameMenu;

	private UINode m_InfoBar;

	private UINode m_ProgressImageHolder;
	private UINode m_ProgressLabelHolder;

	private UIImage m_ProgressImage;
	private UIText m_TotalBetLabel;
	private UIText m_TotalBetAmountLabel;
	private UIText m_MoneyLabel;
	private UIImage m_DailyQuestIconActive;

	private GUIWinPanel m_WinPanel;

	/// <summary>
	/// Horizontal shift, set in Create, that moves the progress bar, the total-bet labels, the
	/// frame and the right-hand buttons with the camera width.
	/// </summary>
	private float m_XOffset;

	private UIStyle m_MenuPanelStyle;
	/// <summary>
	/// A copy of the shared progress style, so that the padding changes made in DoUpdate apply only
	/// to this bar.
	/// </summary>
	private UIStyle m_ProgressStyle;

	private Coroutine m_BlinkCoroutine;
    /// <summary>
    /// Screen point at 7% of the camera width and 20 units down.
    /// </summary>
    public override Vector2 BalancePointer
    {
        get
        {
            return new Vector2(0.07f * UICamera.width, 20f);
        }
    }

    public override Vector2 TotalBetPointer
    {
        get
        {
            return new Vector2(0.58f * UICamera.width, 20f);
        }
    }

    public override UIEventType SupportEvents
    {
        get
        {
            return base.SupportEvents | UIEventType.Input;
        }
    }

    public static float ViewHeight
    {
        get
        {
            return 62f;
        }
    }

    /// <summary>
    /// Spacing used when placing the game menu to the left of the control panel's padding.
    /// </summary>
    private static float PANEL_PADDING = 2f;
    protected override void DoUpdate()
    {
        base.DoUpdate();

        // Nothing is refreshed until a roulette session exists and Create has built the bar.
        if (m_Roulette==null || m_Roulette.Session==null)
            return;

        if (m_InfoBar==null)
            return;

        if (Player!=null)
        {
            if (m_MoneyLabel!=null)
            {
                m_MoneyLabel.Text = GetMoney().ToString("C", Utility.CurrencyFormatInfo);
            }
        }
        
        // width is the elapsed share of the round timer. With Timeout 15 and Duration 60 the
        // clamped ratio is 0.25, so width is 0.75 and the bar is 0.75 * 206 = 154.5 units wide. A
        // zero Duration skips the block, so the division never happens.
        if (m_ProgressStyle!=null && m_Roulette.Timer.Duration!=0f)
        {
            float width=1-Mathf.Clamp01(m_Roulette.Timer.Timeout/m_Roulette.Timer.Duration);

            // Below 10% fill, the side padding is removed so that the narrow image is not taken up
            // by its padding.
            if (width<0.10f)
            {
                m_ProgressStyle.Padding.left=0;
                m_ProgressStyle.Padding.right=0;
            }

            // Red stays at 1 until width reaches 0.5 and then falls to 0 at width 1. Green rises
            // from 0 to 1 over the first half. At width 0.25 the colour is (1, 0.5, 0). At width
            // 0.75 it is (0.5, 1, 0).
            var progressColor = new Color(
                Mathf.Min(1f, 2f - width/0.5f), 
                Mathf.Max(0f, Mathf.Min(1f, width/0.5f)), 
                0f, 
                1f
            );
            Rect progressRect = new Rect(394f + m_XOffset, 12f, width * 206f, 34f);

            // The image is only created once the fill reaches 5%. Below that, an existing image is
            // removed.
            if (width>=0.05f)
            {
                if (m_ProgressImage==null)
                {
                    m_ProgressImage=UIImage.Create(m_ProgressImageHolder,"progress",progressRect,m_ProgressStyle);
                }
                m_ProgressImage.Color=progressColor;
                m_ProgressImage.Rect=progressRect;
            }
            else if (m_ProgressImage!=null)
            {
                m_ProgressImage.Remove();
            }
        }

        // Players who are not spectating get the total-bet caption and amount, built over
        // successive updates. The first update creates the caption, the next creates the amount
        // label, and every later update refreshes the amount. Spectators get both labels removed.
        if (!m_Roulette.Session.Spectate)
        {
            if (m_TotalBetLabel==null)
            {
                m_TotalBetLabel=UIText.Create(m_ProgressLabelHolder,"total_bet_label",new Rect(403f + m_XOffset, 16f, 90f, 27f),Utility.StringFormat(Language.Get("GAME_TOTAL_BET"),string.Empty),UIRender.GetStyle("game_panel_totalbet_label"));                
            }
            else if (m_TotalBetAmountLabel==null)
            {
                m_TotalBetAmountLabel=UIText.Create(m_ProgressLabelHolder,"game_panel_total_bet_amount_label",new Rect(492f + m_XOffset, 14f, 113f, 27f),GetTotalBet().ToString("C",Utility.CurrencyFormatInfo),UIRender.GetStyle("game_panel_totalbet_amount"));
            }
            else
            {
                m_TotalBetAmountLabel.Text=GetTotalBet().ToString("C",Utility.CurrencyFormatInfo);
            }
        }
        else 
        {
            if (m_TotalBetLabel!=null)
            {
                m_TotalBetLabel.Remove();            
            }
            if (m_TotalBetAmountLabel!=null)
            {
                m_TotalBetAmountLabel.Remove();
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // Subscribes to a static event. The matching removal in DoDestroy stops the manager from
        // calling into a destroyed bar.
        DailyQuestManager.OnUpdateQuest += OnQuestUpdated;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        DailyQuestManager.OnUpdateQuest -= OnQuestUpdated;
    }

    public override void EnableWinPanel(double _Result)
    {
        if (m_WinPanel==null)
        {
            // The panel starts at x 8 and is m_BetsSeparatorX - 9 wide, so its right edge is one
            // unit left of the border separator drawn in Create.
            m_WinPanel=GUIWinPanel.Create(m_InfoBar,"win_result",new Rect(8f, 6f, m_BetsSeparatorX - 9f, 47f));
        }
        m_WinPanel.Enable(_Result);
        if (m_YouWinAnonce)
        {
            m_Roulette.SendDealerMessage("YouWin");
            m_YouWinAnonce=false;
        }
    }

    public override void DisableWinPanel()
    {
        if (m_WinPanel!=null)
        {
            m_WinPanel.Disable();
        }
        m_YouWinAnonce=true;
    }


    public override Vector2 GetProgressPos()
    {
        return new Vector2(0.55f * UICamera.width, 20f);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Escape opens the game menu only while none is open. The event is consumed so that the
        // base class does not also handle it.
        if (m_GameMenu==null &&  _Event.Type==UIEventType.Input && _Event.KeyCode==KeyCode.Escape)
        {
            ToogleMenu();
            UseEvent(_Event);
        }

        base.OnProcessEvent(_Event);
    }

    protected override void Create(Roulette _Roulette)
    {
        base.Create(_Roulette);

        // Lays out every element in the info bar's local coordinates. UIRender.SafeArea shifts the
        // left-side avatar, name and balance and the background fill.
        Rect rect = new Rect(0f+20, 4f, UICamera.width - 0f, ViewHeight);
        m_InfoBar=UINode.Create(this,"info_bar",rect,false);

        List<float> x = new List<float>();
        UIStyle playerNameStyle=UIRender.GetStyle("game_panel_player_name");
        UIStyle playerAmountStyle=UIRender.GetStyle("game_panel_player_amount");
        UIStyle betProgressStyle=UIRender.GetStyle("game_panel_bet_progress_frame");
        UIStyle signalButton=UIRender.GetStyle("game_panel_signals_button");
        m_MenuPanelStyle=UIRender.GetStyle("game_control_panel");
        UIStyle tileStyle=UIRender.GetStyle("game_panel_tile");
        Rect backgroundRect = new Rect(0f, 0f, m_InfoBar.RectInLCS.width, ViewHeight);
            Rect backgroundColorRect = new Rect(8f+UIRender.SafeArea.left, backgroundRect.y+7f, backgroundRect.width-16f-UIRender.SafeArea.right, backgroundRect.height-16f);
            UIImage.Create(m_InfoBar,"menu_panel_bg_fill",backgroundColorRect,tileStyle);
        // Equals UICamera.width - 901.5. With a 1136-wide camera it is 234.5, so the progress bar
        // starts at 394 + 234.5 = 628.5.
        m_XOffset = UICamera.width-550f-396f+44.5f;
        m_ProgressStyle=new UIStyle(UIRender.GetStyle("game_panel_bet_proegess"));

        m_BetsSeparatorX = KRectXSDStandard.xMax-2f+m_XOffset-15;
        float x3 = m_BetsSeparatorX;
            UIImage.Create(m_InfoBar,"game_panel_total_bet_amount_frame",new Rect(KRectXSDStandard.xMax-2 + m_XOffset - 4, KRectXSDStandard.yMax - 40, 212f, 38f),betProgressStyle);
            m_ProgressImageHolder=UINode.Create(m_InfoBar,"progress_holder",m_InfoBar.RectInLCS);
            m_ProgressLabelHolder=UINode.Create(m_InfoBar,"progress_holder",m_InfoBar.RectInLCS);

        // x collects the X positions of the vertical separators between buttons. They are drawn in
        // one pass after all the buttons exist.
        x.Add(KRectXSDStandard.xMax+m_XOffset-20 + 7);
            Rect signalButtonRect = new Rect(KRectXSDStandard.xMax + 4f + m_XOffset - 20 + 5, 7, signalButton.SpriteSize.width + 4, 46f);
			m_TutorialDisableButtonsList.Add(UIButton.Create(m_InfoBar,"game_panel_signals_button",signalButtonRect,string.Empty,signalButton,delegate{MenuSignals.Instantiate(UISignals.PageType.Messages,null,true);},UIButtonHoverModificator.AppearingEffect),true);
			x.Add(signalButtonRect.xMax+UIRender.GetStyle("game_panel_store_button").SpriteSize.width / 2 + 4f);
			UIStyle buttonStoreStyle=UIRender.GetStyle("game_panel_store_button");            
			Rect buttonStoreRect = new Rect(signalButtonRect.xMax + buttonStoreStyle.SpriteSize.width / 2f + 4f, 7,KRectXSDStandard.width-(signalButtonRect.xMax + buttonStoreStyle.SpriteSize.width / 2f) - 4f, 46f);
            UIButton buttonStore=UIButton.Create(m_InfoBar,"panel_button_store",buttonStoreRect,string.Empty,buttonStoreStyle,delegate 
			{ 
				StatisticManager.LogUIButtonClick(@"panel_button_store");
				MenuStore.Instantiate(UIStore.PageType.Chips); 
			},UIButtonHoverModificator.AppearingEffect);

            m_TutorialDisableButtonsList.Add(buttonStore,true);
        // The slot after the store button holds either the quest button or the invite button,
        // depending on DailyQuestManager.QuestsSupported. m_DailyQuestIconActive is only created
        // in the quest branch.
        if (DailyQuestManager.QuestsSupported)
        {
            x.Add(buttonStoreRect.xMax+UIRender.GetStyle("game_panel_store_button").SpriteSize.width + 4f);
            UIStyle buttonQuestStyle=UIRender.GetStyle("game_panel_quest_button");
			Rect buttonQuestRect = new Rect(buttonStoreRect.xMax + buttonQuestStyle.SpriteSize.width/2 + 4f, 7, buttonQuestStyle.SpriteSize.width + 4f, 46f);
                UIButton buttonQuest=UIButton.Create(m_InfoBar,"quests_button",buttonQuestRect,string.Empty,buttonQuestStyle,delegate {UIDialogDailyQuests.Instantiate();},UIButtonHoverModificator.AppearingEffect);
                m_TutorialDisableButtonsList.Add(buttonQuest,true);
                m_DailyQuestIconActive=UIImage.Create(buttonQuest,"icon",buttonQuest.RectInLCS,UIRender.GetStyle("game_panel_quest_active_icon"));
                // The active icon is visible and opaque only while at least one quest is
                // unclaimed.
                m_DailyQuestIconActive.Alpha = DailyQuestManager.GetUnclaimedQuests()>0?1:0;
                m_DailyQuestIconActive.gameObject.SetActive(DailyQuestManager.GetUnclaimedQuests()>0);
        }
        else
        {
            x.Add(buttonStoreRect.xMax+UIRender.GetStyle("game_panel_store_button").SpriteSize.width / 2 + 4f);

            UIStyle buttonInviteStyle=UIRender.GetStyle("game_panel_invite_button");
            Rect buttonInviteRect = new Rect(buttonStoreRect.xMax + buttonInviteStyle.SpriteSize.width / 2 + 4f, 7, buttonInviteStyle.SpriteSize.width + 4f, 46f);
            UIButton buttonInvite=UIButton.Create(m_InfoBar,"invite_button",buttonInviteRect,string.Empty,InviteManager.IsSupport,buttonInviteStyle,delegate {UIDialogFriendsInvite.Instantiate();},UIButtonHoverModificator.AppearingEffect);            
            m_TutorialDisableButtonsList.Add(buttonInvite,buttonInvite.Condition);
        }      
          x.Add( buttonStoreRect.xMax+UIRender.GetStyle("game_panel_quest_button").SpriteSize.width+4-5 );
        UIStyle buttonMenuStyle=UIRender.GetStyle("game_panel_menu_button");
        Rect buttonMenuRect = new Rect(buttonStoreRect.xMax + buttonMenuStyle.SpriteSize.width / 2 + 4f, 7, buttonMenuStyle.SpriteSize.width + 4f, 46f);
		// Whether the menu button may be used is taken from m_GameMenu at creation time.
		m_TutorialDisableButtonsList.Add(UIButton.Create(m_InfoBar,"game_button_menu",buttonMenuRect,Language.Get("GAME_BUTTON_MENU"),m_GameMenu==null,buttonMenuStyle,ToogleMenu,UIButtonHoverModificator.AppearingEffect),true);

        UILabelInCircle.Create(m_InfoBar,"messages_unreads",new Vector2(buttonStoreRect.xMax + 30f + 7+5, 24f),UISignals.GetUnreadCount);
        CreateFaceButton();
        UINode mainProfileAvatar=UINode.Create(m_InfoBar,"main_profile_avatar_node",new Rect(0f,0f,m_InfoBar.RectInLCS.width,m_InfoBar.RectInLCS.height));
        // The avatar node ignores events, so clicks on the avatar area reach the face button that
        // CreateFaceButton placed under it.
        mainProfileAvatar.IgnoreEvents=true;

        UIPlayerAvatar.Create(mainProfileAvatar,"game_panel_player_face",new Rect(15f + 20+UIRender.SafeArea.left, 9f, 41f, 41f),Account.instance.Info);
            UIText.Create(mainProfileAvatar,"game_panel_player_name_label",new Rect(61f + 20f+UIRender.SafeArea.left, 10f, 323f, 20f),GetName(),playerNameStyle);
            m_MoneyLabel=UIText.Create(mainProfileAvatar,"game_panel_player_amount_label",new Rect(61f + 20f+UIRender.SafeArea.left, 30f, 323f, 20f),string.Empty,playerAmountStyle);
        UIUtils.CreateVertBorderSeparator(m_InfoBar,new Rect(x3, 7f, 0f, 45f));

        foreach (float item in x)
        {
            UIUtils.CreateVertButtonSeparator(m_InfoBar,new Rect(item, 7f, 0f, 45f));
        }

        UIFrame.Create(m_InfoBar,"menu_panel_bg",backgroundRect,m_MenuPanelStyle);        
        UILabelInCircle.Create(m_InfoBar,"store_unreads",new Vector2(buttonStoreRect.xMax + buttonStoreStyle.SpriteSize.width - 4f - 10 - 7+5, 24f),UIStore.GetUnreadCount);
    }

    private void CreateFaceButton()
    {
        // The face button spans from x 8 up to just before the progress bar, at 385 + m_XOffset -
        // 4 wide, and opens the player's own profile.
        UIButton.Create(m_InfoBar,"game_panel_face_button",new Rect(8f, 6f, 385f + m_XOffset - 4f, 46f),string.Empty,UIRender.GetStyle("game_panel_face_button"),delegate{UIDialogProfile.Instantiate(m_Roulette,Account.instance.Info);},UIButtonHoverModificator.AppearingEffect);
    }

    private void ToogleMenu()
    {
        // Each call creates a GUIGameMenuSD below the bar, aligned against the control panel's
        // left padding and PANEL_PADDING, when m_GameMenu is null. Otherwise it removes the
        // existing menu.
        if (m_GameMenu==null)
        {
            m_GameMenu=GUIGameMenuSD.Instantiate(new Rect(UICamera.width - 283f - UIRender.GetStyle("game_control_panel").Padding.left - PANEL_PADDING + 9f, 64f, 265f, 318f),m_Roulette);
        }
        else
        {
            m_GameMenu.Remove();
        }
    }

    protected override void EnablePanel(bool _Enable)
    {
        base.EnablePanel(_Enable);

        foreach (KeyValuePair<UIButton, bool> item in m_TutorialDisableButtonsList)
        {
            if (item.Key!=null)
            {
                // A button becomes usable only when the panel is enabled and its stored value is
                // true. Its visual state follows the same condition.
                item.Key.Condition=_Enable && item.Value;
                item.Key.State=(_Enable && item.Value)?UIStyleStateType.Normal:UIStyleStateType.Disabled;
            }
        }
    }

    private void OnQuestUpdated(QuestUpdatedEventArgs _args)
    {
        // Only one blink coroutine runs at a time; the previous one is stopped before a new one
        // starts.
        if (m_BlinkCoroutine != null)
            StopCoroutine(m_BlinkCoroutine);
        // Chooses the blink bounds passed to DailyQuestManager.BlinkButton. A claimed quest gives
        // 0 to 0. A done quest gives a fixed 0.25. If other quests are still unclaimed the bounds
        // are 0 to 3.5, and otherwise 0 to 3.75.
        float lowAlpha = 0f;
        float highAlpha = 3.75f;

        if(_args.Quest.Claimed)
        {                
            highAlpha = 0f;
        }
        else if (_args.Quest.Done)
        {
            lowAlpha = highAlpha = 0.25f;
        }
        else if (DailyQuestManager.GetUnclaimedQuests() > 0) 
        {                
            highAlpha = 3.5f;
        }

        m_BlinkCoroutine = StartCoroutine(DailyQuestManager.BlinkButton(m_DailyQuestIconActive, lowAlpha, highAlpha));
    }
}
