/*
 * Builds a vertical player-profile panel made of a description row (status, avatar, gift, nick,
 * details, statistics and best hand), an optional actions row, top icons, an optional moderator
 * row and four expandable detail sections. The static Create makes the object and calls the
 * instance Create, which stores the settings and then appends the rows in a fixed order, each
 * preceded by a spacer node. Top-icon clicks either forward to the caller's callbacks or open the
 * matching section built further down. Editing controls for picture, nick and status appear only
 * when there is no table and the layout is wide.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerProfile : UILinkedList 
{
	/// <summary>
	/// Hide skips the actions row entirely; ShowWithText makes that row taller and tells the
	/// actions block to show its text.
	/// </summary>
	public enum ActionBlock
	{
		Hide,
		Show,
		ShowWithText,
	}

	private PlayerInfo m_Player;
	private Table m_Table;

	private ActionBlock m_ShowActions;
	private bool m_ShowDetails;
	private System.Action m_Action;

	private bool m_IsNarrow;
	private bool m_CanEdit;

	/// <summary>
	/// Assigned only when m_ShowDetails is true and otherwise left null; the top-icon handlers and
	/// the actions callback check for null before using them.
	/// </summary>
	private UIPlayerAchievementSection m_AchievementNode;
	private UIPlayerPropertySection m_PropertyNode;
	private UIPlayerCollectionSection m_CollectionNode;
	private UIPlayerCupsSection m_CupsNode;
	private System.Action m_OnTopAchievementClick;
	private System.Action m_OnTopPropertyClick;
	private System.Action m_OnTopCollectionClick;
	private System.Action m_OnTopCupClick;
	private System.Action m_Close;
	/// <summary>
	/// Factory: creates the component under _Group with UITools, then runs the instance Create with
	/// the same arguments; _OnTopTournamentClick ends up in m_OnTopCupClick.
	/// </summary>
	public static UIPlayerProfile Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Profile, System.Action _Action, ActionBlock _ShowActions = ActionBlock.Show, bool _ShowDetails = true, bool _IsNarrow = true, Table _Table = null, 
	                                     System.Action _OnTopAchievementClick = null, System.Action _OnTopPropertyClick = null, System.Action _OnTopCollectionClick = null, System.Action _OnTopTournamentClick = null, System.Action _Close = null)
	{ 
		UIPlayerProfile component = UITools.CreateObject<UIPlayerProfile>(_Group, _ID);
		component.Create(_Rect, _Profile, _Action, _ShowActions, _ShowDetails, _IsNarrow, _Table, _OnTopAchievementClick, _OnTopPropertyClick, _OnTopCollectionClick, _OnTopTournamentClick, _Close);
		return component;
	}
	
	public PlayerInfo Player { get { return m_Player; } }
	/// <summary>
	/// Below 610 units of local width, the top icons, actions row and spacers switch to their
	/// compact sizes.
	/// </summary>
	private bool IsSmallSize { get { return RectInLCS.width < 610f; } }

	/// <summary>
	/// Horizontal inset for the section rows; each row is the panel width minus twice this value,
	/// e.g. 10 on a wide layout gives width minus 20.
	/// </summary>
	private float DetailsOffset
	{
		get { return m_IsNarrow ? 8f : 10f ; }
	}

	public void Create(Rect _Rect, PlayerInfo _Player, System.Action _Action, ActionBlock _ShowActions,bool _ShowDetails, bool _IsNarrow, Table _Table,
	                   System.Action _OnTopAchievementClick, System.Action _OnTopPropertyClick, System.Action _OnTopCollectionClick, System.Action _OnTopTournamentClick, System.Action _Close)
	{
		// The list is set up before any child is added; each Create* call below appends its nodes
		// to it in call order.
		base.Create(_Rect, UILinkedList.Direction.Vertical);
		
		m_Player       = _Player;
		m_Action       = _Action;
		m_ShowActions  = _ShowActions;
		m_ShowDetails  = _ShowDetails;
		m_IsNarrow     = _IsNarrow;
		m_Table 	   = _Table;
		// A null table together with a wide layout is the only case that allows editing.
		m_CanEdit      = m_Table.IsNULL () && ! m_IsNarrow;
		m_Close 	   = _Close;

		m_OnTopAchievementClick = _OnTopAchievementClick;
		m_OnTopPropertyClick    = _OnTopPropertyClick;
		m_OnTopCollectionClick  = _OnTopCollectionClick;
		m_OnTopCupClick    = _OnTopTournamentClick;
		// CreateDescrNode runs before CreatePropertyNode, but its reload lambda reads
		// m_PropertyNode only when invoked, so it sees the section assigned later.
		CreateDescrNode ();
		CreateTopIconsNode ();
		// The moderator row appears only when a moderator views a player other than their own
		// account.
		if (Account.instance.Info.IsModerator && _Player.ID != Account.instance.ID)
			CreateModeratorNode ();

		CreateAchievementsNode();
		CreatePropertyNode();
		CreateCollectionNode ();
		CreateCupsNode ();
	}

	/// <summary>
	/// Lifts the status line and statistics block by 2; the avatar's y subtracts it again so the
	/// avatar does not move up with them.
	/// </summary>
	private float UPPER_ELEMENTS_OFFSET = -2f;

	//-----------------------------------------------------------------
	void CreateDescrNode()
	{
		float topGap = (AppConfig.IS_HD && ! m_IsNarrow) ? 20f : 12f;
		CreateEmptyNode(topGap);
		
		float height = m_IsNarrow ? 155 : 190;
		float horsideGap = 15f;
		float width = this.RectInLCS.width - 2f * horsideGap;
		float contentWidth = 0;

		UINode descrGroup = UINode.Create(this, "info", new Rect(horsideGap, 0f, width, height));
		
		float levelWidth = m_IsNarrow ? 130f : 180f;
		float infoWidth = m_IsNarrow ? 270f : 360f;
		float statisticsWidth = m_IsNarrow ? 240f : m_Player.IsAccount ? 360f : 305f;
		// The hand block takes the space left after info and statistics but never less than
		// levelWidth; e.g. wide account layout with an 800-wide group: 800-360-360=80, so
		// handWidth is 180 and handHorOffset 0.
		float handWidth = Mathf.Max(descrGroup.Rect.width - infoWidth- statisticsWidth, levelWidth);
		float handHorOffset = (handWidth - levelWidth) * 0.5f;

		//Create info block(avatar, details, status, nick).
		CreateInfoBlock(descrGroup, new Rect(0f, 0f, infoWidth + handHorOffset, height));


		//Create statistics block
		float elemensHorOffset = 5f;
		float hanHorOffset = 5f;

		UIPlayerProfileStatistics.Create(descrGroup, "statistics", 
		                                 new Rect(infoWidth + hanHorOffset + handWidth + elemensHorOffset, 7f, statisticsWidth, height),
		                                 m_Player,
		                                 m_Table, 
		                                 ! m_IsNarrow, 
		                                 m_IsNarrow ? 52f: 62f, 
		                                 m_IsNarrow ? 160f : 190f, 
		                                 m_IsNarrow ? 22f : 30f, 
		                                 m_IsNarrow ? 3f : 2f, 
		                                 UPPER_ELEMENTS_OFFSET
		                                 );

		//Create best hand
		CreateBestHand(descrGroup, new Rect(infoWidth + hanHorOffset, 0f, handWidth, height));

		//Scale block
		contentWidth = infoWidth + hanHorOffset + statisticsWidth + handWidth + elemensHorOffset;
		// With the numbers above, contentWidth is 360+5+360+180+5=910, so scale is 800/910≈0.88
		// and the whole group shrinks uniformly; wider panels clamp to 1 and stay unscaled.
		float scale = Mathf.Clamp01(width / contentWidth);
		if (scale < 1f)
		{
			descrGroup.transform.localScale = new Vector3(scale, scale, 1f);
		}
		
		//Create "Buy" and "Send message elements".
		if (m_ShowActions != ActionBlock.Hide)
		{
			// The gap above the actions row shrinks by the height lost to scaling: with scale 0.88
			// and height 190 about 23 is lost, so 20-23 is negative and the next line clamps it to
			// 0.
			topGap = (IsSmallSize ? 16f : 20f)  - (1f - scale) * descrGroup.Rect.height;
			topGap =  Mathf.Max(topGap, 0f);
			CreateEmptyNode(topGap);


			float height1 = IsSmallSize ? 51f : 64f;
			if(m_ShowActions == ActionBlock.ShowWithText)
				 height1 += IsSmallSize ? 25f : 38f; //38 - so the elements don't stick to each other
			float btnHeight =  IsSmallSize ? 51f : 64f;
			float btnHorOffsetFix = IsSmallSize ? 20f : 25f;
			// The offset never drops below 13; e.g. small size with text gives 51+25-20-51=5,
			// which is raised to 13.
			float btnHorOffset =  Mathf.Max(height1 - btnHorOffsetFix- btnHeight, 13f);
			UIPlayerProfileActions.Create(this, "actions", new Rect(horsideGap, 0f, this.RectInLCS.width - 2f * horsideGap, height1),
			                              m_Player, m_Table, m_Action, m_ShowActions == ActionBlock.ShowWithText, btnHeight, btnHorOffsetFix,btnHorOffset,
			                              () =>
				{
					// Runs after an action in the actions block; the property section exists only
					// when details are shown.
					if(m_PropertyNode.IsNotNULL())
						m_PropertyNode.Reload();
				}
			);
		}
	}

	private void CreateBestHand(UINode _Group, Rect _Rect)
	{
		float badgeOffset = m_IsNarrow ? 22f : 30f;
		Vector2 cardSize = m_IsNarrow ? new Vector2(55, 75) : new Vector2(70f, 95f);
		float starSize = 	m_IsNarrow ? 80f : 120f;
		// More than one configured game id selects the chips variant, otherwise the poker variant
		// with cards and star.
		if (AppConfig.GAMES_ID.Count > 1)
			UIPlayerProfileChipsBestHand.Create(_Group,"best_hand", _Rect, m_Player, badgeOffset);
		else
			UIPlayerProfilePokerBestHand.Create(_Group, "best_hand", _Rect, m_Player, badgeOffset, cardSize, starSize);
	}

	private void CreateInfoBlock(UINode _Group, Rect _Rect)
	{
		UINode infoGroup = UINode.Create(_Group, "info", _Rect);

		//Create a status.
		UINode statusNode =  UIPlayerStatus.Create(infoGroup, "status", new Rect(0f, UPPER_ELEMENTS_OFFSET, _Rect.width, 42f), m_Player, 15f, m_CanEdit);
		
		//Create an avatar, an avatar frame, "Send gift" button.
		float avatarSize = m_IsNarrow ? 100f : 128f;
		// The avatar sits 10 below the status line: status yMax is -2+42=40, so y becomes
		// 40+10+2=52.
		UINode avatarGroup = UINode.Create(infoGroup, "avatar_node", new Rect( 2f, statusNode.Rect.yMax + 10f - UPPER_ELEMENTS_OFFSET, avatarSize, avatarSize));
		UIPlayerAvatar.Create(avatarGroup, "avatar", avatarGroup.RectInLCS, m_Player, false);
		UIResizableNode.Create(avatarGroup, "ResizableNode", avatarGroup.RectInLCS, (_Node) =>
		{
			UIStyle style = UIRender.GetStyle("avatar_white_frame");
			UIFrame.Create(_Node, "avatar_frame", style.AddPaddingToRect(avatarGroup.RectInLCS), style);
		});

		// The change-picture overlay is added only on the viewer's own, editable profile.
		if (m_Player.IsAccount && m_CanEdit)
		{
		UIButton.Create(avatarGroup, "change_picture", avatarGroup.RectInLCS, (_Parent) =>
		{
			Rect backRect = new Rect(avatarGroup.RectInLCS.xMin, avatarGroup.RectInLCS.yMax - 30f, avatarGroup.RectInLCS.width, 30f); 
			UIImage.Create(_Parent, "background", backRect, UIRender.GetStyle("blank_image")).Alpha = 0.5f;
			UIImage.Create(_Parent, "icon", new RectOffset (2, -2, -4, -4).Add(backRect), UIRender.GetStyle("profile_icon_photo"), false);
		}
		, string.Empty, null, m_Player.IsAccount, UIRender.GetStyle("profile_avatar_hover_button"), () =>
		{
			StatisticManager.LogUIButtonClick("edit_avatar");
			GameManager.instance.CreateAvatarPhoto();
		}, UIButtonHoverModificator.DarkeningEffectForHoverImage);

		}


		// The gift control is shown on the viewer's own profile or whenever the profile is opened
		// at a table.
		bool createGift = m_Player.IsAccount || m_Table.IsNotNULL();
		if(createGift){
			// An 80x80 gift button straddling the avatar's right edge (x = xMax - 36) and centred
			// vertically on the avatar.
			UIPlayerGift.Create(infoGroup, "gift", new Rect(avatarGroup.Rect.xMax - 40f + 4f, avatarGroup.Rect.center.y - 40f, 80f, 80f), () =>
			                    {
				return m_Player.Gift;
			}, () =>
			                    {
				// At a table as a seated player, the gift shop gets this player first plus every
				// other present player who has not left; a spectator gets an explanatory dialog
				// and a logged error instead; with no table only the own account can gift itself.
				if(m_Table.IsNotNULL() && !m_Table.Session.Spectate){
					List<PlayerInfo> players = new List<PlayerInfo>();
					players.Add(m_Player);
					foreach (PlayerBase i in m_Table.Players) {
						if(i != null && ! i.Leave && m_Player != i.Info){
							players.Add(i.Info);
						}
					}
					UIDialogGiftsShop.Instantiate(m_Table, players.ToArray());
				}else if(m_Table.IsNotNULL()){
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_TITLE"),Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE"),true, UIDialog.BehaviourType.HideIfHidden);
					StatisticManager.LogErrorMessage("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE");
				}else if(m_Player.IsAccount){
					UIDialogGiftsShop.Instantiate(m_Table, new PlayerInfo[]{m_Player});
				}
			}, false, true);
		}

		//Create nick.
		float nickHorOffset = createGift ? 35f : 10f;
		// The nick and details start right of the avatar, further right when the gift button
		// occupies that edge; e.g. wide with gift: 128+4+35=167.
		float nickX = avatarSize + 4f + nickHorOffset;

		// Other players' nicks are raised by 5; own editable nick uses the account style and is
		// editable.
		UIPlayerNick.Create(infoGroup, "nick", new Rect(nickX, avatarGroup.Rect.yMin - (m_Player.IsAccount ? 0f : 5f),_Rect.width - nickX, m_IsNarrow ? 30f : 40f), m_Player, m_Player.IsAccount && m_CanEdit ? UIRender.GetStyle("profile_account_name") : UIRender.GetStyle("menu_friend_profile_name"), m_Player.IsAccount && m_CanEdit);

		//Create player details.
		float detailsHeight = m_IsNarrow ? 22f : 30f;
		float detailsVerOffset = m_IsNarrow ? 3f : 2f;
		// Three detail lines plus two gaps: wide 30*3+2*2=94, narrow 22*3+3*2=72; the block is
		// anchored to the bottom of the info rect.
		float height = detailsHeight * 3f + detailsVerOffset * 2f;
		UIPlayerProfileInfo.Create(infoGroup, "details", new Rect(nickX, _Rect.height - height, _Rect.width - nickX, height), m_Player, ! m_IsNarrow, m_IsNarrow ? 20f : 28f, detailsHeight, detailsVerOffset);
	}
	
	//-----------------------------------------------------------------
	void CreateAchievementsNode()
	{
		// The spacer is added even when details are hidden, so the vertical rhythm stays the same.
		CreateEmptyNode(12f);
		if(m_ShowDetails) m_AchievementNode = UIPlayerAchievementSection.Create(this, "achievemets", new Rect(DetailsOffset, 0f, this.RectInLCS.width - 2f * DetailsOffset, 30f), m_Player, m_Table, 100f);
	}
	
	//-----------------------------------------------------------------
	void CreatePropertyNode()
	{
		CreateEmptyNode(12f);
		if(m_ShowDetails) m_PropertyNode = UIPlayerPropertySection.Create(this, "property", new Rect(DetailsOffset, 0f, this.RectInLCS.width - 2f * DetailsOffset, 30f), m_Player, m_Table,m_Close);
	}

	//-----------------------------------------------------------------
	void CreateCollectionNode()
	{
		CreateEmptyNode(12f);
		if (m_ShowDetails) m_CollectionNode = UIPlayerCollectionSection.Create (this, "collection", new Rect (DetailsOffset, 0f, this.RectInLCS.width - 2f * DetailsOffset, 30f), m_Player, m_Table);
	}

	void CreateCupsNode()
	{
		CreateEmptyNode(12f);
		if (m_ShowDetails) m_CupsNode = UIPlayerCupsSection.Create (this, "cups", new Rect (DetailsOffset, 0f, this.RectInLCS.width - 2f * DetailsOffset, 30f), m_Player, m_Table);
	}

	//-----------------------------------------------------------------
	void CreateTopIconsNode()
	{
		// Spacer height: HD gives 30 when small, else 20 with details or 40 without; non-HD gives
		// 16 when small, else 20 with details or 10 without.
		CreateEmptyNode(AppConfig.IS_HD ? IsSmallSize ? 30 :  m_ShowDetails ? 20 : 40 : IsSmallSize ? 16 : m_ShowDetails ? 20 : 10);
		int offset = IsSmallSize ? 0 : 6;
		UIPlayerProfileTopIcons.Create(this, "profile_icons", new Rect(offset, 0f, RectInLCS.width - offset * 2, IsSmallSize ? 160 : AppConfig.IS_HD && !m_ShowDetails ? 220 : 180), m_Player, m_Table, OnTopAchievementClick, OnTopPropertyClick, OnTopCollectionClick, OnTopCupClick, IsSmallSize ? 70 : 90, IsSmallSize ? 60 : 75, IsSmallSize ? 22 : 25, IsSmallSize ? 12 : 10);
	}
	
	/// <summary>
	/// A caller callback takes priority and is logged with the in-place flag false; otherwise the
	/// section on this panel is enabled and opened, logged with true; if neither exists the click
	/// does nothing.
	/// </summary>
	void OnTopAchievementClick()
	{
		if(m_OnTopAchievementClick != null)
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "achievements", false, true);
			m_OnTopAchievementClick();
		}
		else if(m_AchievementNode.IsNotNULL())
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "achievements", true, true);
			m_AchievementNode.EnableSection = true;
			m_AchievementNode.OpenSection();
		}
	}
	
	/// <summary>
	/// Same priority as the achievements handler: caller callback first, else the local property
	/// section.
	/// </summary>
	void OnTopPropertyClick()
	{
		if(m_OnTopPropertyClick != null)
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "property", false, true);
			m_OnTopPropertyClick();
		}
		else if(m_PropertyNode.IsNotNULL())
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "property", true, true);
			m_PropertyNode.EnableSection = true;
			m_PropertyNode.OpenSection();
		}
	}
	
	/// <summary>
	/// Same pattern for the collection section.
	/// </summary>
	void OnTopCollectionClick()
	{
		if(m_OnTopCollectionClick != null)
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "collection", false, true);
			m_OnTopCollectionClick();
		}
		else if(m_CollectionNode.IsNotNULL())
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "collection", true, true);
			m_CollectionNode.EnableSection = true;
			m_CollectionNode.OpenSection();
		}
	}

	/// <summary>
	/// Same pattern for the cups section, whose callback came in as the tournament click.
	/// </summary>
	void OnTopCupClick()
	{
		if(m_OnTopCupClick != null)
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "cups", false, true);
			m_OnTopCupClick();
		}
		else if(m_CupsNode.IsNotNULL())
		{
			StatisticManager.LogUIProfilePageOpen(m_Player, m_Table, "cups", true, true);
			m_CupsNode.EnableSection = true;
			m_CupsNode.OpenSection();
		}
	}

	//-----------------------------------------------------------------
	void CreateModeratorNode()
	{
		CreateEmptyNode(12f);
		// Like the detail sections, the spacer is always added but the moderator row only when
		// details are shown.
		if (m_ShowDetails) UIPlayerModerator.Create(this, "moderator", new Rect(DetailsOffset, 0f, this.RectInLCS.width - 2f * DetailsOffset, 30f), m_Player);
	}

	//-----------------------------------------------------------------
	void CreateEmptyNode(float _Height)
	{
		// A zero-width node whose height alone adds vertical space between rows in the list.
		UINode.Create(this, "null", new Rect(0f, 0f, 0f, _Height));
		return;
	}
}
