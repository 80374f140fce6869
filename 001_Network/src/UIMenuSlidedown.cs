/// \file UIMenuSlidedown.cs
/// \brief UIMenuSlidedown class file


using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/////////////////////////////////////////////////////////////////
//
/// \class UIMenuSlidedown
/// 
/// This class defines the prototype of one menu
/// 
/////////////////////////////////////////////////////////////////

public class UIMenuSlidedown : UIMenu {
	/// <summary>
	/// Length of each slide tween in seconds. It is also reused as the 0.4 factor for the hit-area
	/// offset of the menu button in Create.
	/// </summary>
	private const float ANIM_TIME = 0.4f;
	/// <summary>
	/// Height of one row in the drop-down. The holder height is this value times the number of
	/// buttons.
	/// </summary>
	private const float BUTTON_IN_MENU_HEIGHT = 80f;
	
	/// <summary>
	/// Invisible, enlarged hit area that opens the menu. It is tweened together with the holder.
	/// </summary>
	private UIButton m_MenuButton;
	/// <summary>
	/// Node holding the frame, buttons and separators. It slides between its hidden offset and y =
	/// 0.
	/// </summary>
	private UINode m_MenuHolder;
	
	/// <summary>
	/// Set only when both animated nodes exist. OnProcessEvent uses it to decide whether a touch or
	/// Escape closes or opens the menu.
	/// </summary>
	private bool m_MenuOpened;
	
	private float m_MenuHolderHeight;


	/////////////////////////////////////////////////////////////
	// UIMenuSlidedown:: Constructor.
	/////////////////////////////////////////////////////////////
	
	public UIMenuSlidedown() {
		
	}
	
	
	/////////////////////////////////////////////////////////////
	// Интерфейс класса.
	/////////////////////////////////////////////////////////////
	
	public override UIEventType SupportEvents {
		// Adds touch-up and keyboard input to the base events so OnProcessEvent can close on
		// outside taps and toggle on Escape.
		get { return base.SupportEvents | UIEventType.TouchUp | UIEventType.Input; }
	}
	
	/// <summary>
	/// Hidden offset of the holder: its height plus 20, negated. With 3 buttons this is -(240) - 20
	/// = -260.
	/// </summary>
	private float MenuHolderDelta {
		get { return -m_MenuHolderHeight -20; }
	}
	
	#region Создание объект

	public static UIMenuSlidedown Instantiate(UINode _Group, Rect _Rect, Rect _MenubuttonRect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle) {
		UIMenuSlidedown menu = UITools.CreateObject<UIMenuSlidedown>(_Group, "slidedown_menu");
		
		menu.Create(_Rect, _MenubuttonRect, _ButtonConfigs, _ButtonStyle);
		
		return menu;
	}
	
	public void Create(Rect _Rect, Rect _MenubuttonRect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle) {
		Create(_Rect, _ButtonConfigs);
		// Wraps each configured action so the menu hides after the original action runs. The local
		// copy keeps each closure bound to its own action.
		foreach (ButtonConfig config in m_ButtonConfigs) {
			System.Action act = config.Action;
			config.Action = () => {
				act();
				HideMenu();
			};
		}

		// The four offsets are -5% and +25% of the button width, 0, and 0.4 of the button height.
		// They enlarge the visible button rect into a larger touch area.
		RectOffs offsets = new RectOffs(-0.05f * _MenubuttonRect.width, 0.25f * _MenubuttonRect.width, 0, ANIM_TIME * _MenubuttonRect.height);
		Rect buttonRect = offsets.Add(_MenubuttonRect);
		// Visible caption button with no action. Taps are handled by the hit-area button created
		// next.
		UIButton.Create(this, "menu.image", _MenubuttonRect, Language.Get("GAME_BUTTON_MENU"), _ButtonStyle);
		// Text and style are null, so this button only supplies the touch area that calls
		// ShowMenu.
		m_MenuButton = UIButton.Create(this, "menu.button", buttonRect, null, null, ShowMenu);

		m_MenuHolderHeight = (BUTTON_IN_MENU_HEIGHT * m_ButtonConfigs.Count);
		Rect holderRect = new Rect(0, 0, RectInLCS.width, m_MenuHolderHeight);

		m_MenuHolder = UINode.Create(this, "menu.holder", holderRect, false);
		// The holder starts at the hidden offset, so the menu is closed until ShowMenu moves it to
		// y = 0.
		m_MenuHolder.transform.localPosition = new Vector3(m_MenuHolder.transform.localPosition.x, MenuHolderDelta, m_MenuHolder.transform.localPosition.z);
	
		UIUtils.CreateDialogFrame(m_MenuHolder, "holder.bg", m_MenuHolder.RectInLCS, UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame"), true);

		UINode buttonNode = UINode.Create(m_MenuHolder, "grp", m_MenuHolder.RectInLCS, false);
		buttonNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		m_Buttons = new List<UIButton>(m_ButtonConfigs.Count);
		for (int a = 0; a < m_ButtonConfigs.Count; ++a) {
			// Rows are stacked 80 units apart and inset 4 units from each side. Button 2 starts at
			// y = 160.
			m_Buttons.Add(UIButton.Create(buttonNode, "button_" + a, new Rect(4, a * BUTTON_IN_MENU_HEIGHT, RectInLCS.width - 8, BUTTON_IN_MENU_HEIGHT), Language.Get(m_ButtonConfigs[a].Text), UIRender.GetStyle("game_menu_button_active"), m_ButtonConfigs[a].Action, UIButtonHoverModificator.AppearingEffect));
			m_Buttons[a].State = UIStyleStateType.Active;
		}
		// Starts at 1 so separators appear only between rows. Each is 4 units tall, centred on the
		// boundary at a * 80 - 2.
		for (int a = 1; a < m_ButtonConfigs.Count; ++a) {
			UIImage.Create(buttonNode, "separator", new Rect(4, a * BUTTON_IN_MENU_HEIGHT - 2, RectInLCS.width - 8, 4), UIRender.GetStyle("game_menu_separator"), false);
		}
	}
	#endregion

	
	#region Обработка событий

	public override void OnProcessEvent(UIEvent _Event) {
		// An open menu closes on a touch-up whose world position lies outside the holder's rect. A
		// tap inside reaches the row buttons, whose wrapped actions hide the menu themselves.
		if(m_MenuOpened) {
			if(_Event.Type == UIEventType.TouchUp && m_MenuHolder.IsNotNULL()) {
				if(!m_MenuHolder.RectInWCS.Contains(_Event.Position)) {
					//Скрываем меню, если нажимаем за его пределы
					HideMenu();
				}
			}
		}

		// Escape toggles the menu and marks the event used. The base class still receives the
		// event afterwards.
		if(_Event.Type == UIEventType.Input && m_MenuHolder.IsNotNULL() && _Event.KeyCode == KeyCode.Escape) {
			if(m_MenuOpened) {
				HideMenu();
			} else {
				ShowMenu();
			}
			UseEvent(_Event);
		}

		base.OnProcessEvent(_Event);
	}
	
	
	#region Сокрытие меню
	
	/// \fn private IEnumerator CoMoveMenu(bool _ShowMenu)
	/// \brief Анимация сдвига меню и кнопки меню.
	private IEnumerator CoMoveMenu(bool _ShowMenu) {
		// Stops any running tweens on both nodes so a quick show/hide reversal does not stack
		// animations.
		iTween.Stop(m_MenuHolder.gameObject);
		iTween.Stop(m_MenuButton.gameObject);

		yield return new WaitForEndOfFrame();

		Hashtable options = new Hashtable();
		options["easetype"] = iTween.EaseType.easeOutCirc;
		options["time"]     = ANIM_TIME;
		options["islocal"]  = true;

		// Showing moves the hit button to the hidden offset and, 0.05 s later, the holder to 0.
		// Hiding does the reverse, so the two nodes trade places.
		if (_ShowMenu) {
			options.Add("y", MenuHolderDelta);
			iTween.MoveTo(m_MenuButton.gameObject, options);
			options["y"] = 0;
			options.Add("delay", 0.05f);
			iTween.MoveTo(m_MenuHolder.gameObject, options);
		} else {
			options.Add("y", MenuHolderDelta);
			iTween.MoveTo(m_MenuHolder.gameObject, options);
			options["y"] = 0;
			options.Add("delay", 0.05f);
			iTween.MoveTo(m_MenuButton.gameObject, options);
		}
	}

	private void MoveMenu(bool _ShowMenu) {
		StartCoroutine(CoMoveMenu(_ShowMenu));
	}

	/////////////////////////////////////////////////////////////
	/// \fn public void ShowMenu()
	/// \brief Показать меню.
	public void ShowMenu() {
		// Both nodes must exist to animate, and the opened flag changes only then.
		// UpdateMenuButtons runs either way.
		if(m_MenuButton.IsNotNULL() && m_MenuHolder.IsNotNULL()) {
			MoveMenu(true);
			m_MenuOpened = true;
		}
		UpdateMenuButtons();
	}


	/////////////////////////////////////////////////////////////
	// public void HideMenu()
	/// \brief Скрыть меню.
	public void HideMenu() {
		if(m_MenuButton.IsNotNULL() && m_MenuHolder.IsNotNULL()) {
			MoveMenu(false);
			m_MenuOpened = false;
		}
	}
	#endregion
	#endregion
}
