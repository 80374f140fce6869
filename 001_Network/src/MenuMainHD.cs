/*
 * Lays out the HD lobby on fixed column sizes derived from the camera size: profile and friends on
 * the left, a central table grid, and a table list strip above them. A lobby controller component
 * is created for the current game and shared by the table loader, table list and grid; when the
 * game changes while enabled, those views and the controller are torn down and rebuilt. It also
 * decides which layer each ad banner goes into and dismisses the sign-in tooltip when a banner
 * reaches it.
 */
using System;
using UnityEngine;

public abstract class MenuMainHD : MenuMain
{
	private UITooltip m_Tooltip;

	protected UIOnlineCounter m_OnlineCounter;

	private UINode m_CenterNode;

	protected UITableList m_TableList;

	private UILobbyController m_LobbyController;

	private UITablesLoader m_TableLoader;

	private UINode m_TableLoaderPlaceholder;

	private UINode m_TableListPlaceholder;

	private PlayerInfo m_LastSelected;

	/// <summary>
	/// Creates the controller on first access for the current game; can still return null for a
	/// game with no controller type.
	/// </summary>
	public UILobbyController LobbyController
	{
		get
		{
			if (m_LobbyController == null)
			{
				CreateLobbyController();
			}
			return m_LobbyController;
		}
	}

	protected float ColumnMargin
	{
		get
		{
			return 25f;
		}
	}

	/// <summary>
	/// Example: with a camera height of 768 the dock starts at y=342.
	/// </summary>
	protected float MenuOffset
	{
		get
		{
			return UICamera.height - 426f;
		}
	}

	/// <summary>
	/// 3 × 74 = 222 with the HD friend size.
	/// </summary>
	protected float LeftColumnWidth
	{
		get
		{
			return this.FriendSize * 3f;
		}
	}

	protected float RightColumnWidth
	{
		get
		{
			return 245f;
		}
	}

	protected float PlayNowButtonHeight
	{
		get
		{
			return 125f;
		}
	}

	protected int MiniButtonsMargin
	{
		get
		{
			return 10;
		}
	}

	protected float MiniButtonsOffset
	{
		get
		{
			return this.MiniButtonsMargin * 2;
		}
	}

	protected float MaxTableWidth
	{
		get
		{
			return 500f;
		}
	}

	/// <summary>
	/// Always 426 - 25 = 401, whatever the camera height.
	/// </summary>
	private float DockHeight
	{
		get
		{
			return UICamera.height - this.MenuOffset - this.ColumnMargin;
		}
	}

	protected override float FriendSize
	{
		get
		{
			return 74f;
		}
	}

	protected override Rect ProfileRect
	{
		get
		{
			return new Rect(this.ColumnMargin, this.MenuOffset, this.LeftColumnWidth, this.FriendSize);
		}
	}

	protected override Vector2 FriendsOffset
	{
		get
		{
			return new Vector2(this.ColumnMargin, this.MenuOffset + this.FriendSize + 5f);
		}
	}

	/// <summary>
	/// Example at 1366×768: xMin = 50 + 222 = 272, yMin = 342, xMax = 1366 - (50 + 245) = 1071,
	/// yMax = 768 - 25 = 743.
	/// </summary>
	private Rect CentralDockRect
	{
		get
		{
			return Rect.MinMaxRect(this.ColumnMargin * 2f + this.LeftColumnWidth, this.MenuOffset, UICamera.width - (this.ColumnMargin * 2f + this.RightColumnWidth), UICamera.height - this.ColumnMargin);
		}
	}

	/// <summary>
	/// Point at the mini buttons' x, with y a quarter of their height above their position minus
	/// their margin; used both to place the tooltip and to test banner overlap.
	/// </summary>
	private Vector2 TooltipPointer
	{
		get
		{
			return new Vector2(this.m_MiniButtonsContainer.transform.localPosition.x, this.m_MiniButtonsContainer.transform.localPosition.y + this.m_MiniButtonsContainer.RectInLCS.height * 0.25f - this.m_MiniButtonsContainer.Margin);
		}
	}

	protected override Rect? LobbyCenterRect
	{
		get
		{
			return (!ExtensionUINode.IsNotNULL(this.m_CenterNode)) ? null : new Rect?(this.m_CenterNode.RectInWCS);
		}
	}

	protected override Rect? LobbyButtonRect
	{
		get
		{
			return null;
		}
	}

	protected abstract void CreateRightColumnButtons();

	protected abstract void ChangeCategoryType(bool _IsProCategory);

	/// <summary>
	/// Requires CreateLobbyNodes to have run; removes the old views before building a new
	/// controller and nodes for the current game.
	/// </summary>
	public void UpdateLobbyController()
	{
		this.m_TableLoader.Remove();
		this.m_TableList.Remove();
		this.m_CenterNode.Remove();
		this.CreateLobbyController();
		this.CreateLobbyNodes();
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// Subscribed only while enabled, so game changes rebuild the lobby only for an enabled
		// menu.
		Account.instance.CurrentGameChanged += this.OnCurrentGameChanged;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		// Disabling also fades the ads out.
		base.HideAds(null);
		Account.instance.CurrentGameChanged -= this.OnCurrentGameChanged;
	}

	private void OnCurrentGameChanged(GameID _GameID)
	{
		this.UpdateLobbyController();
	}

	/// <summary>
	/// Destroys the previous component first so only one controller stays attached to the game
	/// object.
	/// </summary>
	private void CreateLobbyController()
	{
		if (this.m_LobbyController != null)
		{
			UnityEngine.Object.Destroy(this.m_LobbyController);
		}
		switch (Account.instance.CurrentGame)
		{
		case GameID.POKER:
			this.m_LobbyController = base.gameObject.AddComponent<UILobbyControllerPokerist>();
			break;
		case GameID.BLACKJACK:
			this.m_LobbyController = base.gameObject.AddComponent<UILobbyControllerBlackjack>();
			break;
		case GameID.ROULETTE:
			this.m_LobbyController = base.gameObject.AddComponent<UILobbyControllerRoulettist>();
			break;
		default:
			this.m_LobbyController = null;
			break;
		}
	}

	/// <summary>
	/// Remembers the player so a later rebuild from UpdateLobbyController initializes with the same
	/// selection.
	/// </summary>
	protected override void Select(PlayerInfo _Selected)
	{
		this.m_LastSelected = _Selected;
		base.Select(_Selected);
		this.LobbyController.Init(_Selected, delegate
		{
			MenuMain.Instantiate();
		});
		this.LobbyController.PushValues();
	}

	protected override void OnCreateMenu(PlayerInfo _Selected)
	{
		this.m_LastSelected = _Selected;
		base.OnCreateMenu(_Selected);
		this.CreateLobbyNodes();
		this.CreateRightColumnButtons();
	}

	/// <summary>
	/// The table list strip runs from the bottom of the menu bar down to MenuOffset across the
	/// whole width. Example at width 1366: 1366 - 222 - 245 - 100 = 799, capped to 500 by
	/// MaxTableWidth. The loader placeholder covers the whole menu.
	/// </summary>
	protected virtual void CreateLobbyNodes()
	{
		float tableListHeight = this.MenuOffset - UIMenuBarHD.ViewHeight;
		float availableTableWidth = UICamera.width - this.LeftColumnWidth - this.RightColumnWidth - 4f * this.ColumnMargin;
		this.m_TableListPlaceholder = UINode.Create(this.m_UnderAdNode, "table_list", new Rect(0f, UIMenuBarHD.ViewHeight, UICamera.width, tableListHeight), false);
		this.m_TableLoaderPlaceholder = UINode.Create(this, "loader_placeholder", base.RectInLCS, false);
		this.m_TableLoader = UITablesLoader.Create(this.m_TableLoaderPlaceholder, "loader", this.m_TableLoaderPlaceholder.RectInLCS, this.m_TableListPlaceholder, this.LobbyController, new Action<bool>(this.ChangeCategoryType));
		this.m_TableLoader.Initialize();
		this.m_TableList = UITableList.Create(this.m_TableListPlaceholder, "table_list", this.m_TableListPlaceholder.RectInLCS, this.LobbyController, Mathf.Min(availableTableWidth, this.MaxTableWidth), tableListHeight, 30f);
		this.m_CenterNode = UITableGridTabs.Create(this.m_UnderAdNode, "table_grid", this.CentralDockRect, this.LobbyController);
		this.LobbyController.Init(this.m_LastSelected, delegate
		{
			MenuMain.Instantiate();
		});
		this.LobbyController.PushValues();
	}

	protected override void CreateSignInTooltip(string _TooltipMessageID)
	{
		this.m_Tooltip = UITooltip.Create(this.m_TooltipNode, "tooltip", this.TooltipPointer, Language.Get("MAIN_SIGN_IN_TOOLTIP_TITLE", false, null), UITooltip.TooltipType.RIGHT, UITooltip.Text(Language.Get(_TooltipMessageID, false, null)));
	}

	/// <summary>
	/// Makes the ad layer visible again; returns early when the menu object is already gone.
	/// </summary>
	protected override void SwitchToAdView()
	{
		if (ExtensionUINode.IsNULL(this))
		{
			return;
		}
		base.UnhideAds(null);
	}

	protected override void SwitchToDefaultView()
	{
	}

	/// <summary>
	/// Banners whose right edge passes the tooltip pointer go into the over-tooltip layer and make
	/// an existing sign-in tooltip disappear; all others go into the fading ad root.
	/// </summary>
	protected override UINode GetGroupForAd(Rect _BannerRect, string _PlaceID)
	{
		if (ExtensionUINode.IsNotNULL(this.m_Tooltip) && _BannerRect.xMax > this.TooltipPointer.x)
		{
			this.m_Tooltip.Disappear();
		}
		if (_BannerRect.xMax > this.TooltipPointer.x)
		{
			return this.m_OverTooltipNode;
		}
		return (this.m_AdAreaWithFade != null) ? this.m_AdAreaWithFade.Root : null;
	}
}
