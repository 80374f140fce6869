using System;
using System.Linq;
using System.Xml.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The profile, settings, notifications and the smaller lobby jobs (J28-J30, J32, J34 lobby, J35, J36, J38) from the
/// lobby, through the screens' own handlers, against the game server's stand-in of the session.
/// </summary>
[Collection("Session")]
public class ProfileTests
{
	private static bool s_GameListSeen;
	private readonly NetworkSession m_Session;

	public ProfileTests(NetworkSession _Session)
	{
		m_Session = _Session;
		// Connected, and the splash (or a loader), which takes the keys while in front, gone.
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && UIRender.HostFindNode("Processing") == null, 10f));
		// The first lobby of an account opens the game list once; once open, a tap outside closes it.
		if (!s_GameListSeen && EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") != null, 5f))
		{
			EngineHost.Run(1.5f);
			UIRender.HostTap("game_selector/close");
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
		}
		s_GameListSeen = true;
	}

	private UserAccount Me
	{
		get { return m_Session.Server.Accounts.Find((long)Account.instance.Info.ID); }
	}

	/// <summary>Taps a lobby button and waits for the node of its screen.</summary>
	private static UINode Open(string _Button, string _Node)
	{
		Assert.True(UIRender.HostTap(_Button));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(_Node) != null, 5f), UIRender.HostPrintTree());
		return UIRender.HostFindNode(_Node);
	}

	/// <summary>Escape closes the open dialog (the menu bar's unless named); the lobby stays.</summary>
	private static void Close(string _Dialog = "MENU_BAR_DIALOG")
	{
		UIRender.HostKey(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(_Dialog) == null, 5f));
	}

	/// <summary>Edits the nick field of the open profile as the edit button does: start, type, Return.</summary>
	private static void EditNick(UITextField _Field, string _Text)
	{
		_Field.StartEditing();
		while (_Field.Text.Length > 0)
			UIRender.HostKey(KeyCode.Backspace);
		if (_Text.Length > 0)
			Assert.True(UIRender.HostType(_Text));
		UIRender.HostKey(KeyCode.Return);
	}

	/// <summary>J28: a new nick typed in the profile goes to the server (SETNICK) and shows in the profile.</summary>
	[Fact]
	public void ProfileNickIsSavedOnTheServer()
	{
		UITextField field = (UITextField)Open("menu_bar_button_profile", "nick/player_field");
		string nick = "Nick" + Me.ID;
		EditNick(field, nick);
		Assert.True(EngineHost.RunUntil(() => Me.Nick == nick, 5f));
		Assert.Equal(nick, Account.instance.Info.Nick);
		Assert.Equal(nick, field.Text);

		// An empty nick is refused by the client's own check: nothing is sent, the nick stays.
		EditNick(field, string.Empty);
		EngineHost.Run(0.5f);
		Assert.Equal(nick, Me.Nick);
		Assert.Equal(nick, field.Text);
		Close();
	}

	/// <summary>J28: a status typed in the profile is saved on the server (SETSTATUS).</summary>
	/// <summary>J28: the best hands the profile shows are read from the stats in a player's reply.</summary>
	[Fact]
	public void BestHandsAreReadFromThePlayersStats()
	{
		PlayerInfo player = new PlayerInfo(XElement.Parse("<PLAYER ID=\"7\"><GAMESTATS>"
			+ "<STAT GID=\"0\"><COST COMBINATION=\"5\"><CARD SUITE=\"1\" VALUE=\"14\"/></COST></STAT>"
			+ "<STAT GID=\"2\"><COST><CARD SUITE=\"1\" VALUE=\"14\"/><CARD SUITE=\"2\" VALUE=\"13\"/></COST></STAT>"
			+ "</GAMESTATS></PLAYER>"));
		Assert.Equal(CardCombination.FullHouse, ((PokerPlayerStats)player.GetStatsByGameID(GameID.POKER)).BestHand.Combination);
		Assert.Equal(2, ((BlackjackPlayerStats)player.GetStatsByGameID(GameID.BLACKJACK)).BestHand.Length);
	}

	[Fact]
	public void ProfileStatusIsSavedOnTheServer()
	{
		UITextField field = (UITextField)Open("menu_bar_button_profile", "status/player_field");
		string status = "Feeling lucky " + Me.ID;
		field.StartEditing();
		Assert.True(UIRender.HostType(status));
		UIRender.HostKey(KeyCode.Return);
		Assert.True(EngineHost.RunUntil(() => ProgressHandlers.GetStatus(Me.ID) == status, 5f), field.Text + "|" + field.IsEditing + UIRender.HostPrintTree());
		Assert.Equal(status, Account.instance.Info.Status);
		Close();
	}

	/// <summary>
	/// J28: a stock avatar chosen in the avatar dialog (as the profile setup's button opens it) is the player's and is
	/// saved on the server (SAVEAVATAR, which names no avatar: the server takes the avatar uploaded).
	/// </summary>
	[Fact]
	public void AvatarChosenIsSavedOnTheServer()
	{
		int saved = ProgressHandlers.GetAvatarVersion(Me.ID);
		UIDialogAvatar.Instantiate();
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(UIDefaultAvatar.ID + "/window") != null, 5f));
		Assert.True(UIRender.HostTap("avatar_3"));
		Assert.True(EngineHost.RunUntil(() => ProgressHandlers.GetAvatarVersion(Me.ID) == saved + 1, 5f));
		Assert.Null(UIRender.HostFindNode(UIDefaultAvatar.ID));
		Assert.Equal(UIDefaultAvatar.GetAvatarName(3), Account.instance.Info.Avatar);
	}

	/// <summary>J36: the lobby's online counter shows the players the server counts (GETONLINECOUNT).</summary>
	[Fact]
	public void OnlineCounterShowsTheServersCount()
	{
		int online = m_Session.Server.Connections.Where(_Connection => _Connection.Account != null).Select(_Connection => _Connection.Account.ID).Distinct().Count();
		OnlinePlayersCounter.instance.Refresh();
		UIText label = (UIText)UIRender.HostFindNode("player_online_counter/player_online_label");
		Assert.True(EngineHost.RunUntil(() => label.Text.EndsWith(" " + online), 5f), label.Text);
	}

	/// <summary>J29: a general setting switched in the settings is kept in the prefs, so it holds at the next start.</summary>
	[Fact]
	public void SettingSwitchedIsKeptInThePrefs()
	{
		UIToggle gifts = (UIToggle)Open("menu_bar_button_settings", "gift_enabled/toggle");
		bool was = Account.instance.EnableGifts;
		gifts.Press();
		Assert.Equal(!was, Account.instance.EnableGifts);
		Assert.Equal(was ? 0 : 1, MutualPlayerPrefs.GetEnableGifts(-1));
		gifts.Press();
		Assert.Equal(was ? 1 : 0, MutualPlayerPrefs.GetEnableGifts(-1));
		Close();
	}

	/// <summary>
	/// J29: the language list of the settings offers the languages that have a sheet (Deutsch, English); a tap chooses one,
	/// and its confirm switches to it and restarts the app (scene "Casino"), which logs in again with the stored token: the
	/// lobby comes back with the texts of that language. A language without a sheet is refused. Back to English the same way.
	/// </summary>
	[Fact]
	public void LanguageListSwitchesTheTextsAndRestarts()
	{
		string select = Language.Get("LANGUAGE_SELECT");
		Assert.False(Language.SwitchLanguage("fr"));
		try
		{
			SwitchLanguageInTheList("Deutsch");
			Assert.Equal("de", Language.Current);
			Assert.Equal("Sprache wählen", Language.Get("LANGUAGE_SELECT"));
		}
		finally
		{
			SwitchLanguageInTheList("English");
		}
		Assert.Equal(select, Language.Get("LANGUAGE_SELECT"));
	}

	/// <summary>Chooses that language in the settings' list and confirms; waits for the lobby after the restart's login.</summary>
	private static void SwitchLanguageInTheList(string _Name)
	{
		Open("menu_bar_button_settings", "settings");
		UINode list = Open("button_language", UILanguageList.ID);
		UIText[] names = list.GetComponentsInChildren<UIText>().Where(_Text => _Text.name == "name").ToArray();
		Assert.Equal(new[] { "Deutsch", "English" }, names.Select(_Text => _Text.Text));
		Assert.True(UIRender.HostTap("\"" + _Name + "\""));
		string token = Account.instance.AuthToken;
		Assert.True(UIRender.HostTap("button_ok"));
		Assert.True(EngineHost.RunUntil(() => Account.instance.AuthToken != token && Connector.instance != null, 30f), UIRender.HostPrintTree());
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && UIRender.HostFindNode("Processing") == null, 30f), UIRender.HostPrintTree());
	}

	/// <summary>J30: the push settings page loads them from the server (GETSETTINGS) and a switch saves one (UPDATESETTINGS).</summary>
	[Fact]
	public void PushSettingSwitchedIsSavedOnTheServer()
	{
		UISettings settings = (UISettings)Open("menu_bar_button_settings", "settings");
		settings.Open(UISettings.PageType.Push);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("messages/toggle") != null, 5f));
		UIToggle messages = (UIToggle)UIRender.HostFindNode("messages/toggle");
		Assert.True(messages.Toggled);
		// The rows stand one under another (the list is a vertical linked list).
		Assert.True(UIRender.HostFindNode("settings_list/messages").RectInWCS.y > UIRender.HostFindNode("settings_list/daily_bonus").RectInWCS.y);
		messages.Press();
		Assert.False(ServerPushes().ReceiveMessages);
		messages.Press();
		Assert.True(ServerPushes().ReceiveMessages);
		Close();
	}

	/// <summary>The push settings the server holds now (GETSETTINGS, sent after what is already on its way).</summary>
	private static PushSettings ServerPushes()
	{
		PushSettings settings = null;
		GameClient.instance.Send(new Network.Packets.GetSettings(_Settings => settings = _Settings, null));
		Assert.True(EngineHost.RunUntil(() => settings != null, 5f));
		return settings;
	}

	/// <summary>J30: while a round holds back the game events, a pushed one waits; it shows when the round lets it.</summary>
	[Fact]
	public void HeldBackUserEventShowsAfterTheRound()
	{
		// Events that have no view of their own (e.g. a purchase's) stay on the server: count from what it holds.
		int held = EventHandlers.Count(m_Session.Server, Me.ID);
		EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
		EventHandlers.Add(m_Session.Server, Me.ID, new XElement("EVENT", new XAttribute("TYPE", "EARNED_CHIPS"), new XAttribute("AMOUNT", 700), new XAttribute("COMMENT", "")));
		Assert.False(EngineHost.RunUntil(() => UIRender.HostFindNode("UIDialogNotification") != null, 1f));
		Assert.Equal(held + 1, EventHandlers.Count(m_Session.Server, Me.ID));
		EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
		Assert.True(EngineHost.RunUntil(() => EventHandlers.Count(m_Session.Server, Me.ID) == held, 5f));
		Close("UIDialogNotification");
	}

	/// <summary>J30: at login the device's push token (from the push service's stand-in) goes to the server (SETPUSHTOKEN).</summary>
	[Fact]
	public void PushTokenIsSentAtLogin()
	{
		Assert.True(EngineHost.RunUntil(() => ProfileHandlers.PushToken(Me.ID) != null, 5f));
		Assert.Equal(GoogleCloudMessagingManager.Instance.RegistrationID, ProfileHandlers.PushToken(Me.ID));
	}

	/// <summary>J30: a user event the server pushes shows as its notification, which deletes it on the server.</summary>
	[Fact]
	public void UserEventShowsAndIsDeleted()
	{
		int held = EventHandlers.Count(m_Session.Server, Me.ID);
		EventHandlers.Add(m_Session.Server, Me.ID, new XElement("EVENT", new XAttribute("TYPE", "EARNED_CHIPS"), new XAttribute("AMOUNT", 500), new XAttribute("COMMENT", "")));
		Assert.True(EngineHost.RunUntil(() => EventHandlers.Count(m_Session.Server, Me.ID) == held, 5f));
		Assert.Contains("500", UIRender.HostPrintTree());
		Close("UIDialogNotification");
	}

	/// <summary>J34: a novice idle in the lobby for 5 s is shown the play-now hint, which plays once and goes.</summary>
	[Fact]
	public void PlayNowHintShowsToAnIdleNovice()
	{
		Assert.True(Account.instance.Info.Level <= 3);
		UIPlayNowTutorial.NeedToShow = true;
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("playnow_tutorial") != null, 8f));
		Assert.False(UIPlayNowTutorial.NeedToShow);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("playnow_tutorial") == null, 10f));
	}

	/// <summary>
	/// J36: the server drops the connection: the client connects again and logs in (Connector) at once, so the
	/// disconnected dialog, kept for failing reconnects, does not show.
	/// </summary>
	[Fact]
	public void DroppedConnectionIsRestored()
	{
		Func<Connection, bool> mine = _Connection => _Connection.Account != null && _Connection.Account.ID == Me.ID;
		Connection dropped = m_Session.Server.Connections.First(mine);
		dropped.Close();
		Assert.True(EngineHost.RunUntil(() => m_Session.Server.Connections.Any(_Connection => _Connection != dropped && mine(_Connection)) && GameClient.instance.IsConnected, 15f));
		Assert.Null(UIRender.HostFindNode("UNABLE_TO_CONNECT"));
	}

	/// <summary>
	/// J36: a dropped connection whose login then fails three times (a token the server does not know) shows the
	/// disconnected dialog; its retry, with the token good again, connects and logs in.
	/// </summary>
	[Fact]
	public void DisconnectedDialogRetriesAfterThreeFailedLogins()
	{
		string token = Account.instance.AuthToken;
		Account.instance.SetAuthData("unknown", Account.instance.LoginType);
		try
		{
			m_Session.Server.Connections.First(_Connection => _Connection.Account != null && _Connection.Account.ID == Me.ID).Close();
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("dialog/window/content/text_page/button_0") != null, 30f));
		}
		finally
		{
			Account.instance.SetAuthData(token, Account.instance.LoginType);
		}
		Assert.True(UIRender.HostTap("dialog/window/content/text_page/button_0"));
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && UIRender.HostFindNode("UNABLE_TO_CONNECT") == null && UIRender.HostFindNode("Processing") == null, 30f));
	}

	/// <summary>J36: the help centre of the menu bar shows the help site's page of the game's rules.</summary>
	[Fact]
	public void HelpShowsTheRulesPage()
	{
		UIText first = (UIText)Open("menu_bar_button_help", "help_poker/html_view/html_content/html_0");
		Assert.Equal("poker/rules", first.Text);
		Close();
	}

	/// <summary>J36: the menu bar's clock shows the time of day in the language's short time pattern.</summary>
	[Fact]
	public void ClockIndicatorShowsTheTime()
	{
		UIText clock = (UIText)UIRender.HostFindNode("indicator_clock/indicator");
		Assert.Matches(@"^\d{1,2}:\d{2}$", clock.Text);
	}

	/// <summary>J36: the social login bonus offer asks the server for the bonus (SEEFACEBOOKREGBONUS) and shows it.</summary>
	[Fact]
	public void SocialLoginBonusIsOffered()
	{
		UIDialogSocialLoginReward.Instantiate();
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(UIDialogSocialLoginReward.ID) != null, 5f));
		Assert.Contains(ProfileHandlers.SOCIAL_LOGIN_BONUS.ToString("N0"), UIRender.HostPrintTree());
		Close(UIDialogSocialLoginReward.ID);
	}

	/// <summary>The posts of a page that reached the stand-in after _Before of them.</summary>
	private static ProfileHandlers.Post PostTo(string _Path, int _Before)
	{
		return ProfileHandlers.Posts.Skip(_Before).FirstOrDefault(_Post => _Post.Path == _Path);
	}

	/// <summary>J32: a support request typed in the support tab of the signals is posted to the support host.</summary>
	[Fact]
	public void SupportRequestReachesTheSupportHost()
	{
		UISignals signals = (UISignals)Open("menu_bar_button_signals", "UISignals");
		signals.Open(UISignals.PageType.Support, null);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("support_category") != null, 5f));
		// The first category (finance), tapped in the list as its touch handler takes it.
		UINode list = UIRender.HostFindNode("support_types_view");
		Vector2 finance = list.GetComponentsInChildren<UISupportCategoryView>()[0].RectInWCS.center;
		list.OnProcessEvent(new UIEvent(UIEventType.TouchDown, finance));
		list.OnProcessEvent(new UIEvent(UIEventType.TouchUp, finance));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("content_node/text_field") != null, 5f), UIRender.HostPrintTree());
		UITextField field = (UITextField)UIRender.HostFindNode("content_node/text_field");
		UIButton send = (UIButton)UIRender.HostFindNode("content_node/send_button");
		int before = ProfileHandlers.Posts.Count;
		// An empty form goes out too; the support host refuses it and keeps nothing.
		send.Press();
		EngineHost.Run(0.5f);
		field.StartEditing();
		Assert.True(UIRender.HostType("My chips are gone"));
		Assert.True(UIRender.HostTap("content_node/send_button"));	// a tap while the field is edited
		Assert.True(EngineHost.RunUntil(() => PostTo("client/form", before) != null, 5f));
		ProfileHandlers.Post post = PostTo("client/form", before);
		Assert.Equal("My chips are gone", post.Fields["comment"]);
		Assert.Equal(Me.ID.ToString(), post.Fields["account_id"]);
		Assert.True(EngineHost.RunUntil(() => field.Text.Length == 0, 5f));
		Close();
	}

	/// <summary>J32: a complaint about a player's behaviour is posted to the support host's report page.</summary>
	[Fact]
	public void ComplaintReachesTheSupportHost()
	{
		UserAccount other = m_Session.Server.Accounts.Create("rude" + Me.ID + "@example.com", "secret", "Rude" + Me.ID);
		int before = ProfileHandlers.Posts.Count;
		UIDialogComplain.Instantiate(new PlayerInfo(LoginHandlers.Player(other)));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("DialogComplain") != null, 5f));
		UIButton[] buttons = UIRender.HostFindNode("DialogComplain").GetComponentsInChildren<UIButton>().Where(_Button => _Button.name == "complain_button").ToArray();
		buttons[2].Press();
		Assert.True(EngineHost.RunUntil(() => PostTo("client/report/chat", before) != null, 5f));
		Assert.Equal(other.ID.ToString(), PostTo("client/report/chat", before).Fields["disturber_id"]);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("DialogComplain") == null, 5f));
	}

	/// <summary>J35: a screenshot is shown in its dialog and shared: uploaded to the picture host, whose link then shows.</summary>
	[Fact]
	public void ScreenshotIsUploaded()
	{
		Assert.True(UIScreenshot.IsSupport);
		ScreenshotManager.instance.TakeScreenshot(_Screenshot => UIDialogScreenshot.Instantiate(_Screenshot));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("share_button") != null, 5f));
		// The dialog gives no size: the content takes its own, and the window holds the share button.
		Assert.True(UIRender.HostFindNode("window_screenshot").RectInWCS.Contains(UIRender.HostFindNode("share_button").RectInWCS.center));
		int before = ProfileHandlers.Posts.Count;
		UIScreenshot screenshot = (UIScreenshot)UIRender.HostFindNode("share_button").Parent;
		screenshot.Share();
		Assert.True(EngineHost.RunUntil(() => !string.IsNullOrEmpty(screenshot.Url), 5f), UIRender.HostPrintTree());
		ProfileHandlers.Post post = PostTo("poker/content_upload.php", before);
		Assert.Equal(Me.ID.ToString(), post.Fields["userId"]);
		Assert.StartsWith("http://", screenshot.Url);
		Assert.Contains(screenshot.Url, UIRender.HostPrintTree());
		Close(UIDialogScreenshot.ID);
	}

	/// <summary>Plays a poker desk as the lobby's table card does on a double tap (UIPokerTableView.DoPlay); waits for its table shown.</summary>
	private static Poker PlayDesk(ulong _Desk)
	{
		Func<Poker> shown = () => MultiviewManager.instance.CurrentView as Poker;
		UIBaseTableView view = UnityEngine.Object.FindObjectsOfType<UIBaseTableView>().First(_View => _View.TableInfo != null && _View.TableInfo.ID == _Desk);
		TableManager.instance.Play(view.TableInfo, view.Controller.Return, ExternalApp.Location.TABLES, false);
		// The loader, which takes every key while in front, fades out after the table shows.
		Assert.True(EngineHost.RunUntil(() => shown() != null && shown().Session != null && shown().Session.Table.ID == _Desk && UIBlurredLoader.instance.IsNULL(), 20f), UIRender.HostPrintTree());
		return shown();
	}

	/// <summary>
	/// J34 multiview: a table, the screens button back to the lobby, a second table in another slot; both stand, a
	/// hidden table's turn is shown once by the screens button, playing an open table again switches to it; both are left.
	/// </summary>
	[Fact]
	public void TwoTablesStandInMultiview()
	{
		Poker first = PlayDesk(101);
		Assert.True(UIRender.HostTap("menu_bar_button_screens"));
		Assert.Equal(MultiviewSlot.TopLeft, MultiviewManager.instance.CurrentSlot);
		Poker second = PlayDesk(102);
		Assert.NotEqual(first.Slot, second.Slot);
		Assert.True(first.IsNotNULL() && first.Session != null);
		Assert.Equal(2, MultiviewManager.instance.Views.OfType<Poker>().Count());

		// The hidden table's turn came (Poker.EventSink_PlayerStake): the screens button shows it once, then the lobby.
		MultiviewManager.instance.WarningViewSlot(first);
		Assert.True(UIRender.HostTap("menu_bar_button_screens"));
		Assert.Same(first, MultiviewManager.instance.CurrentView);
		Assert.True(UIRender.HostTap("menu_bar_button_screens"));
		Assert.Equal(MultiviewSlot.TopLeft, MultiviewManager.instance.CurrentSlot);
		Assert.Same(first, PlayDesk(101));
		Assert.False(second.ViewEnabled);

		first.QuitToMenu();
		second.QuitToMenu();
		Assert.True(EngineHost.RunUntil(() => !MultiviewManager.instance.Views.OfType<Poker>().Any() && MultiviewManager.instance.CurrentSlot == MultiviewSlot.TopLeft && UIBlurredLoader.instance.IsNULL() && UIRender.HostFindNode("tile_101") != null, 15f), UIRender.HostPrintTree());
	}

	/// <summary>J38: the statistics events (the launch, sent at once) reach the statistics host.</summary>
	[Fact]
	public void StatisticsReachTheStatisticsHost()
	{
		Assert.True(EngineHost.RunUntil(() => PostTo("logs", 0) != null, 5f));
		Assert.NotEmpty(PostTo("logs", 0).Body);
	}
}
