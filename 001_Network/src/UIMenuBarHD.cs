using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HD top bar, one for the whole app (instance): the screen buttons (profile, friends,
/// messages on the left; quests, store, help, settings on the right), the multiview button and the
/// game title or, in the casino app, the game selector in the middle. It is a root UI group above
/// the views (UIPriority.MenuBar) of ViewHeight points, made on first use in HD. MenuBase reads
/// its Buttons to place the HD menu panels under them. Subclasses choose the title and padding.
/// </summary>
public abstract class UIMenuBarHD : UIMenuBar
{
	#region Constants

	private const float VIEW_HEIGHT = 90f;
	private const float BUTTON_WIDTH = 96f;
	private const float BUTTON_SPACE = 8f;

	#endregion

	#region Fields

	private static UIMenuBarHD s_Instance;

	private UINode m_Title;
	private bool m_ControlsEnabled = true;

	#endregion

	#region Properties

	/// <summary>
	/// The bar; in HD it is made on first use (casino bar for several games, else the game's bar).
	/// Null in SD.
	/// </summary>
	public static UIMenuBarHD instance
	{
		get
		{
			if (s_Instance.IsNULL())
			{
				s_Instance = null;
				if (AppConfig.IS_HD)
				{
					s_Instance = CreateDefault();
				}
			}
			return s_Instance;
		}
	}

	/// <summary>Height of the bar: the views' content starts below it.</summary>
	public static float ViewHeight { get { return VIEW_HEIGHT; } }

	/// <summary>Space around the bar's content.</summary>
	protected abstract float Padding { get; }

	/// <summary>Style of the game title image in the middle (null: no title).</summary>
	protected abstract UIStyle TitleStyle { get; }

	/// <summary>The bar's rect less Padding.</summary>
	protected Rect GeneralRect
	{
		get { return new Rect(Padding, Padding, RectInLCS.width - Padding * 2f, RectInLCS.height - Padding * 2f); }
	}

	/// <summary>A 270 wide selector in the middle of the bar.</summary>
	protected override Rect GameSelectorRect
	{
		get
		{
			float width = 270f;
			return new Rect(GeneralRect.center.x - width * 0.5f, GeneralRect.y + 10f, width, GeneralRect.height - 20f);
		}
	}

	/// <summary>True while the bar's buttons react to taps.</summary>
	public bool ControlsEnabled { get { return m_ControlsEnabled; } }

	#endregion

	#region Create

	/// <summary>Makes the bar of the app (replacing an existing one).</summary>
	public static UIMenuBarHD CreateDefault()
	{
		if (s_Instance.IsNotNULL())
		{
			s_Instance.Remove(-1f);
		}

		UIMenuBarHD bar;
		List<GameID> games = AppConfig.GAMES_ID;
		if (games.Count > 1 || AppConfig.DEFAULT_GAME_ID == GameID.BLACKJACK)
			bar = UITools.CreateObject<UIMenuBarHDCasino>(null, ID);
		else if (AppConfig.DEFAULT_GAME_ID == GameID.ROULETTE)
			bar = UITools.CreateObject<UIMenuBarHDRoulettist>(null, ID);
		else
			bar = UITools.CreateObject<UIMenuBarHDPokerist>(null, ID);

		s_Instance = bar;
		Object.DontDestroyOnLoad(bar.gameObject);
		bar.Create(new Rect(0f, 0f, UICamera.width, VIEW_HEIGHT));
		UIRender.RegisterGroup(bar, new Rect(0f, 0f, UICamera.width, VIEW_HEIGHT), UIPriority.MenuBar);
		return bar;
	}

	/// <summary>Removes the bar, if there is one (the login screen stands alone); the next use makes it again.</summary>
	public static void DestroyInstance()
	{
		if (s_Instance.IsNotNULL())
		{
			s_Instance.Remove(-1f);
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		UIImage.Create(this, "background", new Rect(0f, 0f, _Rect.width, _Rect.height), UIRender.GetStyle("menu_bar_background_hd"));
		CreateButtons();
		CreateTitle();
		ShowTitle(true);
	}

	/// <summary>
	/// The screen buttons: three on the left, the multiview button and four on the right.
	/// </summary>
	protected virtual void CreateButtons()
	{
		Rect general = GeneralRect;
		float height = general.height;
		float x = general.x + BUTTON_SPACE;

		x = AddButton(MenuKind.Profile, "menu_bar_button_profile", x, ProfileButtonDelegate);
		x = AddButton(MenuKind.Friends, "menu_bar_button_friends", x, FriendsButtonDelegate);
		x = AddButton(MenuKind.Signals, "menu_bar_button_signals", x, SignalsButtonDelegate);

		float right = general.xMax - BUTTON_SPACE - BUTTON_WIDTH;
		AddButtonAt(MenuKind.Settings, "menu_bar_button_settings", right, SettingsButtonDelegate);
		right -= BUTTON_WIDTH + BUTTON_SPACE;
		AddButtonAt(MenuKind.Help, "menu_bar_button_help", right, HelpButtonDelegate);
		right -= BUTTON_WIDTH + BUTTON_SPACE;
		AddButtonAt(MenuKind.Store, "menu_bar_button_store", right, StoreButtonDelegate);
		right -= BUTTON_WIDTH + BUTTON_SPACE;
		AddButtonAt(MenuKind.Quests, "menu_bar_button_quests", right, QuestsButtonDelegate);
		right -= BUTTON_WIDTH + BUTTON_SPACE;

		MultiviewButton = UIMultiviewButton.Create(this, "menu_bar_button_screens", new Rect(right, general.y, BUTTON_WIDTH, height), UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect);
		m_Buttons[MenuKind.Main] = MultiviewButton;
	}

	private float AddButton(MenuKind _Kind, string _Style, float _X, System.Action _Action)
	{
		AddButtonAt(_Kind, _Style, _X, _Action);
		return _X + BUTTON_WIDTH + BUTTON_SPACE;
	}

	private void AddButtonAt(MenuKind _Kind, string _Style, float _X, System.Action _Action)
	{
		Rect general = GeneralRect;
		string id = _Style;
		m_Buttons[_Kind] = UIButton.Create(this, id, new Rect(_X, general.y, BUTTON_WIDTH, general.height), string.Empty, UIRender.GetStyle(_Style + "_hd"), _Action, UIButtonHoverModificator.AppearingEffect);
	}

	/// <summary>
	/// The title image in the middle; with no TitleStyle the game selector takes its place.
	/// </summary>
	protected virtual void CreateTitle()
	{
		UIStyle style = TitleStyle;
		if (style == null)
		{
			CreateGameSelector();
			return;
		}

		UISize size = style.SpriteSize;
		Rect general = GeneralRect;
		float width = size.width > 0f ? size.width : 300f;
		float height = size.height > 0f ? Mathf.Min(size.height, general.height) : general.height;
		m_Title = UIImage.Create(this, "game_title", new Rect(general.center.x - width * 0.5f, general.y + (general.height - height) * 0.5f, width, height), style);
	}

	#endregion

	#region Methods

	/// <summary>Shows or hides the game title (the subclasses may have their own).</summary>
	public virtual void ShowTitle(bool _Show)
	{
		if (m_Title.IsNotNULL())
		{
			m_Title.gameObject.SetActive(_Show);
		}
	}

	/// <summary>Turns the bar's buttons on or off (a table's info bar turns them off while it is open).</summary>
	public void EnableControls(bool _Enable)
	{
		m_ControlsEnabled = _Enable;
		foreach (KeyValuePair<MenuKind, UINode> pair in m_Buttons)
		{
			UIButton button = pair.Value as UIButton;
			if (button.IsNotNULL())
			{
				button.Condition = _Enable;
			}
		}
		if (m_GameSelector.IsNotNULL())
		{
			m_GameSelector.IgnoreEvents = !_Enable;
		}
	}

	protected override void DoDestroy()
	{
		if (ReferenceEquals(s_Instance, this))
		{
			s_Instance = null;
		}
		UIRender.UnregisterGroup(this);
		base.DoDestroy();
	}

	#endregion
}
