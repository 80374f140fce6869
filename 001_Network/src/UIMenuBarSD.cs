/*
 * Builds the SD top bar that each page adds for itself. Create sizes the bar to the parent's
 * width, or the camera's when there is no parent. It places the back-to-main and profile buttons
 * from the left, then the title. It places settings, friends, store and the multiview button from
 * the right. The page buttons go into the inherited m_Buttons dictionary keyed by MenuKind. The
 * end of Create uses that dictionary to show the page's own button as Active. ViewHeight lets
 * pages such as MenuMainSD place content below the bar.
 */
using UnityEngine;

/// <summary>
/// The SD top bar that each SD page builds for itself (MenuBase.CreateMenuBar): a back button to
/// the lobby, the page's title, and the store, friends and settings buttons; the button of the
/// page's own kind is highlighted. SD only; the HD app shares one UIMenuBarHD.
/// </summary>
public class UIMenuBarSD : UIMenuBar
{
	#region Constants

	private const float HEIGHT = 60f;
	private const float BUTTON_WIDTH = 70f;

	#endregion

	#region Fields

	private UIMenuBar.MenuKind m_Kind;

	#endregion

	#region Properties

	/// <summary>
	/// Static, so pages can lay out below the bar without holding an instance.
	/// </summary>
	public static float ViewHeight { get { return HEIGHT; } }

	public UIMenuBar.MenuKind Kind { get { return m_Kind; } }

	protected override Rect GameSelectorRect
	{
		// The selector is 270 wide, centred, with 5 spare above and below.
		get { return new Rect(RectInLCS.width * 0.5f - 135f, 5f, 270f, HEIGHT - 10f); }
	}

	#endregion

	#region Create

	public static UIMenuBarSD Create(UINode _Parent, UIMenuBar.MenuKind _Kind, string _Title)
	{
		UIMenuBarSD bar = UITools.CreateObject<UIMenuBarSD>(_Parent, ID);
		bar.Create(_Parent.IsNotNULL() ? _Parent.RectInLCS.width : UICamera.width, _Kind, _Title);
		return bar;
	}

	private void Create(float _Width, UIMenuBar.MenuKind _Kind, string _Title)
	{
		base.Create(new Rect(0f, 0f, _Width, HEIGHT));
		m_Kind = _Kind;

		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("menu_bar_background"));

		float x = 0f;
		// The back button is filed under MenuKind.Main, so on the main page it is the one
		// highlighted.
		m_Buttons[MenuKind.Main] = UIButton.Create(this, "menu_bar_button_main", new Rect(x, 0f, BUTTON_WIDTH, HEIGHT), string.Empty, UIRender.GetStyle("menu_bar_button_back"), () => MenuMain.Instantiate(), UIButtonHoverModificator.AppearingEffect);
		x += BUTTON_WIDTH;
		m_Buttons[MenuKind.Profile] = UIButton.Create(this, "menu_bar_button_profile", new Rect(x, 0f, BUTTON_WIDTH, HEIGHT), string.Empty, UIRender.GetStyle("menu_bar_button_profile"), ProfileButtonDelegate, UIButtonHoverModificator.AppearingEffect);

		// The title starts after the two left buttons at 140 and is 6 button widths short of the
		// bar. For a 960 bar it spans 140 to 680, leaving 280 for the four right buttons. Its
		// action is null.
		m_GameTitle = UIButton.Create(this, "title", new Rect(BUTTON_WIDTH * 2f, 0f, _Width - BUTTON_WIDTH * 6f, HEIGHT), _Title ?? string.Empty, UIRender.GetStyle("menu_bar_title"), null);

		float right = _Width - BUTTON_WIDTH;
		m_Buttons[MenuKind.Settings] = UIButton.Create(this, "menu_bar_button_settings", new Rect(right, 0f, BUTTON_WIDTH, HEIGHT), string.Empty, UIRender.GetStyle("menu_bar_button_settings"), SettingsButtonDelegate, UIButtonHoverModificator.AppearingEffect);
		right -= BUTTON_WIDTH;
		m_Buttons[MenuKind.Friends] = UIButton.Create(this, "menu_bar_button_friends", new Rect(right, 0f, BUTTON_WIDTH, HEIGHT), string.Empty, UIRender.GetStyle("menu_bar_button_friends"), FriendsButtonDelegate, UIButtonHoverModificator.AppearingEffect);
		right -= BUTTON_WIDTH;
		m_Buttons[MenuKind.Store] = UIButton.Create(this, "menu_bar_button_store", new Rect(right, 0f, BUTTON_WIDTH, HEIGHT), string.Empty, UIRender.GetStyle("menu_bar_button_store"), StoreButtonDelegate, UIButtonHoverModificator.AppearingEffect);
		right -= BUTTON_WIDTH;
		// The multiview button is not put in m_Buttons, so it is never highlighted.
		MultiviewButton = UIMultiviewButton.Create(this, "menu_bar_button_screens", new Rect(right, 0f, BUTTON_WIDTH, HEIGHT), UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect);

		// The button of the page's own kind shows as selected.
		UINode own;
		// A kind with no button in the dictionary leaves every button in its normal state.
		if (m_Buttons.TryGetValue(_Kind, out own))
		{
			UIButton button = own as UIButton;
			if (button.IsNotNULL())
				button.State = UIStyleStateType.Active;
		}
	}

	#endregion
}
