using System;
using System.Linq;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The social jobs from the lobby of the guest session: the table chat and muting (J10, J11), friends (J12), sending
/// chips (J14), gifts and property items (J15), the inbox (J31), against the server's stand-in; the other party is
/// another account on it.
/// </summary>
[Collection("Session")]
public class SocialTests
{
	private readonly NetworkSession m_Session;

	public SocialTests(NetworkSession _Session)
	{
		m_Session = _Session;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && UIRender.HostFindNode("menu_bar_button_friends") != null, 10f));
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
	}

	#region Helpers

	private UserAccount Me
	{
		get { return m_Session.Server.Accounts.Find((long)Account.instance.ID); }
	}

	/// <summary>Another player on the stand-in.</summary>
	private UserAccount Other(string _Nick)
	{
		string nick = _Nick + Guid.NewGuid().ToString("N").Substring(0, 6);
		return m_Session.Server.Accounts.Create(nick + "@example.com", "secret", nick);
	}

	/// <summary>
	/// Runs what a tap on the button does (its Action): the menu panels do not place their windows where the tree
	/// print shows them, so a tap at the printed place would miss.
	/// </summary>
	private static void Tap(string _Path)
	{
		TapText(_Path, string.Empty);
	}

	/// <summary>Taps a row of a list (the list selects the row it was tapped on).</summary>
	private static void TapRow(string _Path)
	{
		Until(() => UIRender.HostFindNode(_Path) != null, "no row " + _Path);
		Assert.True(UIRender.HostTap(_Path));
	}

	/// <summary>Runs the button at that path whose text starts with _Text.</summary>
	private static void TapText(string _Path, string _Text)
	{
		Func<UIButton> find = () => UIRender.GetNodesFrontToBack().OfType<UIButton>().FirstOrDefault(b =>
			(b.NodePath == _Path || b.NodePath.EndsWith("/" + _Path)) && (b.Text ?? string.Empty).StartsWith(_Text, StringComparison.OrdinalIgnoreCase));
		Until(() => find() != null, "no button " + _Path + " " + _Text);
		Assert.True(find().Condition, _Path + " is disabled");
		find().Action();
	}

	/// <summary>Closes the dialogs over the screen with their close buttons.</summary>
	private static void CloseDialogs()
	{
		string[] paths = { "text_page/button_0", "window_property/button_close", "Window_NotificationDialog/button_close", "window/button_close", "window_chatBlock/button_close" };
		for (UINode node = paths.Select(UIRender.HostFindNode).FirstOrDefault(n => n != null); node is UIButton;
			node = paths.Select(UIRender.HostFindNode).FirstOrDefault(n => n != null))
		{
			((UIButton)node).Action();
			EngineHost.RunUntil(() => false, 0.3f);
		}
	}

	/// <summary>Types into the field as the keyboard does, then confirms it (the return key).</summary>
	private static void Type(string _Field, string _Text)
	{
		Until(() => UIRender.HostFindNode(_Field) is UITextField, "no field " + _Field);
		UITextField field = (UITextField)UIRender.HostFindNode(_Field);
		field.StartEditing();
		Assert.True(UIRender.HostType(_Text));
		field.StopEditing(true);
	}

	private static void Until(Func<bool> _Condition, string _What)
	{
		Assert.True(EngineHost.RunUntil(_Condition, 10f), _What + "\n" + UIRender.HostPrintTree());
	}

	private static bool Shows(string _Text)
	{
		return UIRender.HostPrintTree().Contains(_Text);
	}

	/// <summary>A top tile of the profile (experience, achievements, property, ...) shows _Text.</summary>
	private static bool TileShows(string _Text)
	{
		return UIRender.GetNodesFrontToBack().OfType<UIText>().Any(t => t.NodePath.Contains("profile_icons/") && t.DisplayText == _Text);
	}

	/// <summary>Closes the menu window (friends, signals) and what it opened.</summary>
	private static void CloseMenu()
	{
		CloseDialogs();
		if (UIRender.HostFindNode("tabbed_window/button_close") != null)
			Tap("tabbed_window/button_close");
		if (UIRender.HostFindNode("MENU_BAR_DIALOG") != null)
			Until(() => UIRender.HostFindNode("MENU_BAR_DIALOG") == null, "menu closed");
	}

	#endregion

	/// <summary>J12: a player found by search is added from his card, listed among the friends, invited to a table,
	/// then removed.</summary>
	[Fact]
	public void FriendFoundBySearchIsAddedListedAndRemoved()
	{
		UserAccount other = Other("Pal");
		Table table = null;
		try
		{
			MenuFriends.Instantiate(UIFriends.PageType.Find);
			Type("search_field", other.Nick);
			Tap("search_button");
			TapRow("search_list/draggable/movable/player");
			Tap("card/profile/actions/add_friend");
			Tap("frame_buddy/button_1");
			Until(() => Shows(Language.Get("PACKET_CODE_ADD_BUDDY_1")), "added");
			Tap("text_page/button_0");
			FriendManager.instance.RefreshFriends(false);
			Until(() => FriendManager.instance.IsFriend((ulong)other.ID), "listed");
			CloseMenu();
			table = Watch();
			int events = EventHandlers.Count(m_Session.Server, other.ID);
			// What the seat's invite button does (UIPokerPlace.ShowButton; a watcher's seats offer sitting).
			UIDialogTableInvite.Instantiate(table);
			Tap("friend_" + other.ID + "/invite");
			Until(() => EventHandlers.Count(m_Session.Server, other.ID) > events, "the invitation reached him");
			CloseDialogs();
			Leave(table);
			table = null;
			MenuFriends.Instantiate(UIFriends.PageType.Friends);
			TapRow("friends_list/draggable/movable/player");
			Tap("card/profile/actions/remove_friend");
			Tap("frame_buddy/button_1");
			Until(() => !FriendManager.instance.IsFriend((ulong)other.ID), "removed");
		}
		finally
		{
			if (table != null)
				Leave(table);
			CloseMenu();
		}
	}

	/// <summary>J13: the friends window's invite page shows the player's offer from the web service (the reward and
	/// how many friends joined); a desktop has no SMS, e-mail or signed-in social network to send the code by.</summary>
	[Fact]
	public void InvitePageShowsThePlayersOffer()
	{
		try
		{
			MenuFriends.Instantiate(UIFriends.PageType.Invite);
			Until(() => UIRender.HostFindNode("page_invite/invites/movable/invite_0") != null, "the offer");
			Assert.True(Shows(string.Format(Language.Get("FRIENDS_INVITE_DIALOG_TITLE"), SocialHandlers.INVITE_REWARD.ToString("N0", System.Globalization.CultureInfo.InvariantCulture))));
			Assert.True(Shows("\"0/" + SocialHandlers.INVITE_MAX + "\""));
			Assert.Null(UIRender.HostFindNode("invite_0/button_social"));
		}
		finally
		{
			CloseMenu();
		}
	}

	/// <summary>J12, the friend events: a player who asks for the friendship on his own device is listed as a friend,
	/// online; his leaving and coming back reach the client (FRIEND_STATUS) and FriendManager marks him.</summary>
	[Fact]
	public void FriendFromAnotherDeviceIsListedWithHisOnlineState()
	{
		UserAccount other = Other("Buddy");
		TcpClient device = LogIn(other, "ADDBUDDY -u" + Me.ID);
		try
		{
			Until(() =>
			{
				FriendManager.instance.RefreshFriends(false);
				return FriendManager.instance.IsFriend((ulong)other.ID);
			}, "listed");
			Assert.True(FriendManager.instance.GetFriend((ulong)other.ID).Online);
			device.Close();
			Until(() => !FriendManager.instance.GetFriend((ulong)other.ID).Online, "he left");
			device = LogIn(other);
			Until(() => FriendManager.instance.GetFriend((ulong)other.ID).Online, "he is back");
		}
		finally
		{
			device.Close();
			LogIn(other, "REMOVEBUDDY -p" + Me.ID).Close();
			Until(() =>
			{
				FriendManager.instance.RefreshFriends(false);
				return !FriendManager.instance.IsFriend((ulong)other.ID);
			}, "removed");
		}
	}

	/// <summary>J14: chips sent from a player's card leave the balance and reach the other account; with less than
	/// 30000 chips the dialog refuses before asking the server, and once the day's limit is sent, after asking it.
	/// (The day's limit stays used up: no other test sends chips.)</summary>
	[Fact]
	public void ChipsSentReachTheOtherAccount()
	{
		UserAccount other = Other("Rich");
		long otherChips = other.Chips;
		long chips = Me.Chips;
		try
		{
			OpenCard(other);
			SetChips(20000);
			Tap("card/profile/actions/send_chips");
			Until(() => Shows(Language.Get("ERROR_MONEY_MUST_BE_LEAST_30K")), "too few chips");
			Tap("text_page/button_0");
			SetChips(100000);
			Tap("card/profile/actions/send_chips");
			Tap("content/plus");
			Tap("content/button_1");
			Until(() => other.Chips > otherChips, "chips reached the other account");
			long sent = other.Chips - otherChips;
			Assert.True(sent > 1000);
			Until(() => Account.instance.Info.RealAmount == 100000 - sent, "balance after sending");

			// The rest of the day's limit goes at the amount's top; then the day's limit is used up.
			SetChips(LobbyHandlers.TRANSFER_MAX + 100000);
			Tap("card/profile/actions/send_chips");
			for (int i = 0; i <= 10; ++i)
				Tap("content/plus");
			Tap("content/button_1");
			Until(() => other.Chips == otherChips + LobbyHandlers.TRANSFER_MAX, "the day's limit sent");
			Tap("card/profile/actions/send_chips");
			Until(() => Shows(Language.Get("ERROR_EXCEEDED_DAILY_SENDING_LIMIT")), "the day's limit is used up");
		}
		finally
		{
			CloseMenu();
			SetChips(chips);
		}
	}

	/// <summary>J15: a gift bought for a player from his card costs its price and reaches his items.</summary>
	[Fact]
	public void GiftBoughtForAPlayerReachesHisItems()
	{
		UserAccount other = Other("Gifted");
		long chips = Me.Chips;
		try
		{
			OpenCard(other);
			Tap("card/profile/actions/send_gift");
			Tap("item_rose/button_buy");
			Tap("content/content/button_0");
			Until(() => Me.Chips == chips - 100 && Account.instance.Info.RealAmount == chips - 100, "the rose is paid");
			Property[] items = null;
			GameClient.instance.Send(new Network.Packets.GetProperty((ulong)other.ID, (_Top, _Items) => items = _Items, null));
			Until(() => items != null, "his items");
			Assert.Equal(1, Property.GetPropertyByTypeID(items, "rose").GivenCount);
		}
		finally
		{
			CloseMenu();
		}
	}

	/// <summary>J15: a property item bought in the own profile costs its price and is kept; sold, it pays its price
	/// back; with too few chips the client offers the store and asks the server nothing.</summary>
	[Fact]
	public void PropertyItemBoughtThenSold()
	{
		long chips = Me.Chips;
		try
		{
			Tap("menu_bar_button_profile");
			Tap("property/section_toggle");
			Tap("property_grid/group/button");
			SetChips(5000);
			Tap("property_grid/property/buy_button");
			TapText("frame_buy/button_buy", Language.Get("SHOP_BUY_BUTTON"));
			Until(() => Shows(Language.Get("NOT_ENOUGH_CHIPS_TITLE")), "too few chips");
			Assert.Equal(5000, Me.Chips);
			Tap("text_page/button_0");

			SetChips(20000);
			if (UIRender.HostFindNode("frame_buy") == null)
				Tap("property_grid/property/buy_button");
			TapText("frame_buy/button_buy", Language.Get("SHOP_BUY_BUTTON"));
			Until(() => Me.Chips == 12000 && Account.instance.Info.RealAmount == 12000, "the yacht is paid");
			Until(() => TileShows("YACHT"), "the profile's property tile shows the yacht");
			Tap("property_grid/group/button");
			Tap("property_grid/property/buy_button");
			TapText("frame_buy/button_buy", Language.Get("PROPERTY_SELL_BUTTON").Split('{')[0]);
			Until(() => Me.Chips == 20000 && Account.instance.Info.RealAmount == 20000, "the yacht is sold");
			Until(() => !TileShows("YACHT"), "the property tile lets the yacht go");
		}
		finally
		{
			CloseDialogs();
			CloseMenu();
			SetChips(chips);
		}
	}

	/// <summary>J31: a message to a player from his card starts a thread, the answer goes to the same thread and the
	/// sender's message is removed from its menu; an empty message is not sent.</summary>
	[Fact]
	public void MessageThreadIsCreatedAnsweredAndRemoved()
	{
		UserAccount other = Other("Pen");
		try
		{
			OpenCard(other);
			Tap("card/profile/actions/message");
			Until(() => UIRender.HostFindNode("threads/thread_" + other.ID) != null, "his thread");
			Type("text_field/message_field", "   ");
			Type("text_field/message_field", "Hello there");
			Until(() => Shows("\"Hello there\"") && UIRender.HostFindNode("thread/message_0") == null, "the thread is made");
			Assert.Single(UIRender.GetNodesFrontToBack().OfType<UIMessageView>());
			Type("text_field/message_field", "See you");
			Until(() => Shows("\"See you\"") && Shows("\"Hello there\""), "the answer is in the thread");
			EngineHost.Run(2f);	// the reload after the answer is done: the removal alone drops the message
			UIRender.GetNodesFrontToBack().OfType<UIButton>().First(b => b.Parent is UIMessageView && b.Text == "Hello there").Deferred();
			TapText("baloon/copy", Language.Get("POPUP_MENU_DELETE"));
			Until(() => Shows("\"See you\"") && !Shows("\"Hello there\""), "the message is removed");
		}
		finally
		{
			CloseDialogs();
			CloseMenu();
		}
	}

	/// <summary>Watches desk 101 as the lobby's table card does with its view button (UIPokerTableView.DoView).</summary>
	private static Table Watch()
	{
		Until(() => UIRender.HostFindNode("table_101") != null && !UnityEngine.Object.FindObjectOfType<UITablesLoader>().IsLoading, "the lobby's tables");
		UIBaseTableView view = (UIBaseTableView)UIRender.HostFindNode("table_101");
		TableManager.instance.Observe(view.TableInfo, view.Controller.Return, ExternalApp.Location.TABLES, false);
		// The table's loader takes the keys until it is gone.
		Until(() => UIRender.HostFindNode("chat/text_field/message_field") != null && UnityEngine.Object.FindObjectOfType<UIBlurredLoader>() == null, "the table");
		return UnityEngine.Object.FindObjectOfType<PokerEventBased>();
	}

	/// <summary>Leaves the table as its menu does and waits for the lobby.</summary>
	private static void Leave(Table _Table)
	{
		_Table.QuitToMenu();
		Until(() => UnityEngine.Object.FindObjectOfType<PokerEventBased>() == null && UIRender.HostFindNode("table_101") != null, "back in the lobby");
	}

	/// <summary>J10, J11: a line typed in the chat of a table (its field tapped) and sent by the return key or the send
	/// button comes back from the server into the table's chat; with the players muted (the mute panel's toggle)
	/// another player's line does not.</summary>
	[Fact]
	public void ChatLineAppearsAtTheTableAndMutedLinesDoNot()
	{
		Table table = Watch();
		try
		{
			// A tap on the chat's field focuses it; the typed line goes out with the return key.
			Assert.True(UIRender.HostTap("chat/text_field/message_field"));
			Assert.Same(UIRender.HostFindNode("chat/text_field/message_field"), UITextField.Focused);
			Assert.True(UIRender.HostType("Hi all"));
			UIRender.HostKey(KeyCode.Return);
			Until(() => table.ChatHistory.OfType<ChatText>().Any(t => t.Text == "Hi all" && t.PlayerID == Account.instance.ID), "the line came back");
			Until(() => Shows("Hi all"), "the chat shows it");
			// A line typed and sent by the send button (the field still edited) goes out too.
			Assert.True(UIRender.HostTap("chat/text_field/message_field"));
			Assert.True(UIRender.HostType("second try"));
			Assert.True(UIRender.HostTap("chat/text_field/send_button"));
			Until(() => table.ChatHistory.OfType<ChatText>().Any(t => t.Text == "second try" && t.PlayerID == Account.instance.ID), "the button's line came back");

			UserAccount other = Other("Chatty");
			Tap("block");
			Tap("chatBlock_content/InnerFrame/toggle");
			Assert.True(table.AllMuted);
			Say(other, "Psst");
			// A dropped line leaves no trace: a second gives it time to arrive.
			EngineHost.RunUntil(() => false, 1f);
			Tap("chatBlock_content/InnerFrame/toggle");
			Say(other, "Hey");
			Until(() => table.ChatHistory.OfType<ChatText>().Any(t => t.Text == "Hey" && t.PlayerID == (ulong)other.ID), "an unmuted line");
			Assert.DoesNotContain(table.ChatHistory.OfType<ChatText>(), t => t.Text == "Psst");
			CloseDialogs();
			Assert.Null(UIRender.HostFindNode("window_chatBlock"));
		}
		finally
		{
			CloseDialogs();
			Leave(table);
		}
	}

	/// <summary>The stand-in relays another player's line at the table (as CHATADD does).</summary>
	private void Say(UserAccount _Player, string _Text)
	{
		m_Session.Server.Push(Me.ID, string.Format("<R><P><C N=\"CHAT\" DESK=\"101\"><M WHO=\"{0}\" NICK=\"{1}\" TEXT=\"{2}\"/></C></P></R>", _Player.ID, _Player.Nick, _Text));
	}

	/// <summary>Logs the player in on a connection of his own (another device) as LOGIN does, then sends _Commands.</summary>
	private TcpClient LogIn(UserAccount _Player, params string[] _Commands)
	{
		TcpClient device = new TcpClient(m_Session.Server.Options.Host, m_Session.Server.TcpPort);
		Send(device, "LOGIN -u" + _Player.Login + " -psecret -s1");
		foreach (string command in _Commands)
			Send(device, command);
		return device;
	}

	private void Send(TcpClient _Device, string _Command)
	{
		byte[] frame = new Wire(m_Session.Server.Options.Secret).ClientFrame(_Command);
		_Device.GetStream().Write(frame, 0, frame.Length);
	}

	/// <summary>Opens the friends window on the search page with the player's card.</summary>
	private void OpenCard(UserAccount _Player)
	{
		MenuFriends.Instantiate(UIFriends.PageType.Find);
		Type("search_field", _Player.Nick);
		Tap("search_button");
		TapRow("search_list/draggable/movable/player");
	}

	/// <summary>The stand-in sets the account's chips and tells the client (BALANCE).</summary>
	private void SetChips(long _Chips)
	{
		lock (m_Session.Server.Accounts.Sync)
			Me.Chips = _Chips;
		m_Session.Server.Push(Me.ID, string.Format("<R><P><C N=\"BALANCE\"><M AMOUNT=\"{0}\" FREEAMOUNT=\"{0}\"/></C></P></R>", _Chips));
		Until(() => Account.instance.Info.RealAmount == _Chips, "balance " + _Chips);
	}
}
