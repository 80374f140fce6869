using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The SD lobby page of one game (MenuLobbyPoker, MenuLobbyRoulette): the filter panel on top
/// (m_Buttons, built by the subclasses), the strip of table cards (UITableList) in the middle and
/// the stakes wheel (BetsWheel) at the bottom. Its lobby controller (a component the subclass
/// adds in Initialize) fetches the tables; the page is one of the controller's table displays and
/// friend filters. Instantiate opens the page of a game in a multiview slot, for a friend's tables
/// when a friend is given.
/// </summary>
public abstract class MenuLobby : MenuBase, IUIFriendsFilter, IUITableDisplay
{
	#region Constants

	protected const float PANEL_HEIGHT = 82f;
	protected const float WHEEL_HEIGHT = 150f;
	protected const float TABLE_SPACING = 30f;

	#endregion

	#region Fields

	private static MenuLobby m_Instance;

	/// <summary>The filter buttons by their key (GameMode, RouletteType, FilterButtonType ...).</summary>
	protected Dictionary<Enum, UIButton> m_Buttons = new Dictionary<Enum, UIButton>();

	protected UIMultiviewButton m_MultiviewButton;

	protected UITableList m_TableList;

	protected UINode m_WheelGroup;

	private UIText m_FriendsLabel;

	private GameID m_GameID;

	#endregion

	#region Properties

	public abstract UILobbyController Controller { get; }

	protected abstract UIBuyInWheelLobby BetsWheel { get; }

	public GameID GameID { get { return m_GameID; } }

	public override string Title { get { return Language.Get("LOBBY_TITLE", false, "Lobby"); } }

	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Main; } }

	/// <summary>The open lobby page (null when none).</summary>
	public static MenuLobby Current { get { return m_Instance.IsNotNULL() ? m_Instance : null; } }

	#endregion

	#region Static

	public static void Instantiate(GameID _GameID)
	{
		Instantiate(null, _GameID);
	}

	/// <summary>
	/// Opens the lobby page of the game in the slot (a new page replaces the open one); with a
	/// friend the page shows his tables.
	/// </summary>
	public static void Instantiate(PlayerInfo _SelectedFriend = null, GameID gameId = GameID.POKER, bool addToBackStack = true, MultiviewSlot slot = MultiviewSlot.TopLeft)
	{
		if (m_Instance.IsNotNULL())
		{
			m_Instance.Remove(-1f);
		}
		m_Instance = null;

		MenuLobby lobby;
		switch (gameId)
		{
			case GameID.ROULETTE:
				lobby = MenuUtils.CreateAndAttachView<MenuLobbyRoulette>(slot, true);
				break;
			case GameID.POKER:
				lobby = MenuUtils.CreateAndAttachView<MenuLobbyPoker>(slot, true);
				break;
			default:
				// No SD lobby page for this game: the main lobby shows its tables.
				MenuMain.Instantiate(_SelectedFriend, true);
				return;
		}

		m_Instance = lobby;
		lobby.Create(_SelectedFriend, gameId);
	}

	#endregion

	#region Create

	private void Create(PlayerInfo _SelectedFriend, GameID _GameID)
	{
		m_GameID = _GameID;
		OnCreateMenu();
		Initialize(_SelectedFriend, _GameID);
		CreateMenu();
		UpdateValuesToDefault();
	}

	/// <summary>
	/// Joins the page to the controller (the subclass adds the controller first and pushes its
	/// values after).
	/// </summary>
	protected virtual void Initialize(PlayerInfo _SelectedFriend, GameID _GameID)
	{
		UILobbyController controller = Controller;
		if (controller == null)
			return;

		controller.GameID = _GameID;
		controller.Init(_SelectedFriend, delegate
		{
			MenuLobby.Instantiate(null, _GameID, false, Slot);
		});
		controller.TableFilters.Add(this);
		controller.TableDisplays.Add(this);
	}

	/// <summary>The table strip and the wheel; the subclasses add the filter panel on top.</summary>
	protected virtual void CreateMenu()
	{
		float width = RectInLCS.width;
		float height = RectInLCS.height;
		float top = PANEL_HEIGHT + UIMenuBarSD.ViewHeight;
		float listHeight = Mathf.Max(0f, height - top - WHEEL_HEIGHT);

		m_WheelGroup = UINode.Create(m_BeforeAdNode, "wheel_group", new Rect(0f, height - WHEEL_HEIGHT, width, WHEEL_HEIGHT));
		CreateWheel(m_WheelGroup);

		if (Controller != null)
		{
			m_TableList = UITableList.Create(m_BeforeAdNode, "table_list", new Rect(0f, top, width, listHeight), Controller, Mathf.Min(width * 0.6f, 500f), listHeight, TABLE_SPACING);
		}

		m_FriendsLabel = UIText.Create(m_BeforeAdNode, "friends_label", new Rect(0f, top, width, 30f), string.Empty, UIRender.GetStyle("lobby_friends_label"));
		m_FriendsLabel.gameObject.SetActive(false);
	}

	/// <summary>The stakes wheel of the game under _ParentNode.</summary>
	protected abstract void CreateWheel(UINode _ParentNode);

	/// <summary>Puts the filters back to the account's saved values.</summary>
	protected virtual void UpdateValuesToDefault()
	{
	}

	/// <summary>The look of the normal or the pro category.</summary>
	protected abstract void ChangeCategoryType(bool _IsProCategory);

	protected override void DoDestroy()
	{
		UILobbyController controller = Controller;
		if (controller != null)
		{
			if (controller.TableFilters != null)
				controller.TableFilters.Remove(this);
			if (controller.TableDisplays != null)
				controller.TableDisplays.Remove(this);
		}
		if (ReferenceEquals(m_Instance, this))
			m_Instance = null;
		base.DoDestroy();
	}

	#endregion

	#region IUITableDisplay, IUIFriendsFilter

	/// <summary>The controller selected a table (the strip centres it itself).</summary>
	public virtual void SelectTable(TableInfo _Table, bool _Immediate)
	{
		if (Controller != null)
			ChangeCategoryType(Controller.IsPro);
	}

	/// <summary>Friends mode on or off: the strip and the label follow.</summary>
	public virtual void SwitchDisplayFriend(bool _Value, bool _UpdateCategory)
	{
		if (m_TableList.IsNotNULL())
			m_TableList.ShowFriends = _Value;
		if (m_FriendsLabel.IsNotNULL() && !_Value)
			m_FriendsLabel.gameObject.SetActive(false);
		if (BetsWheel.IsNotNULL())
			BetsWheel.gameObject.SetActive(!_Value);
	}

	/// <summary>The friends that sit at the listed tables.</summary>
	public void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend)
	{
		if (m_FriendsLabel.IsNULL())
			return;

		m_FriendsLabel.gameObject.SetActive(true);
		if (_Friends == null || _Friends.Length == 0)
		{
			m_FriendsLabel.Text = Language.Get("LOBBY_NO_ONLINE_FRIENDS", false, "No friends at the tables");
		}
		else
		{
			string names = string.Join(", ", Array.ConvertAll(_Friends, _F => _F == _SelectedFriend ? "[" + _F.Nick + "]" : _F.Nick));
			m_FriendsLabel.Text = names;
		}
	}

	#endregion
}
