/*
 * Builds a vertical stack of buttons from menu configurations and refreshes them every frame. Each
 * button's text switches to a toggled variant while its Toggled callback returns true. Buttons
 * with flicker enabled pulse their alpha while toggled.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Меню с вертикальными кнопками вида "вертикальный сет кнопок".
/// </summary>
public class UIMenuVerticalButtonset : UIMenu {
	public UIMenuVerticalButtonset() {
		
	}

	public static UIMenuVerticalButtonset Instantiate(UINode _Group, Rect _Rect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle, float _ButtonHeight, float _ButtonMargin) {
		UIMenuVerticalButtonset menu = UITools.CreateObject<UIMenuVerticalButtonset>(_Group, "vertical_menu");
		
		menu.Create(_Rect, _ButtonConfigs, _ButtonStyle, _ButtonHeight, _ButtonMargin);
		
		return menu;
	}

	public void Create(Rect _Rect, List<ButtonConfig> _ButtonConfigs, UIStyle _ButtonStyle, float _ButtonHeight, float _ButtonMargin) {
		Create(_Rect, _ButtonConfigs);
		
		m_Buttons = new List<UIButton>(_ButtonConfigs.Count);
		for (int a = 0; a < _ButtonConfigs.Count; ++a) {
			// Rows are spaced by button height plus margin. With height 50 and margin 10, button 2
			// sits at y = 120.
			m_Buttons.Add(UIButton.Create(this, "button_" + a, new Rect(0, a * (_ButtonHeight + _ButtonMargin), RectInLCS.width, _ButtonHeight), 
				Language.Get(_ButtonConfigs[a].Text), _ButtonStyle, _ButtonConfigs[a].Action, UIButtonHoverModificator.DarkeningEffect));
		}
	}

	//Updates
	void Update() {
		UpdateMenuButtons();

		if (m_Buttons != null) {
			for (int a = 0; a < m_ButtonConfigs.Count; ++a) {
				// Skips configs that have no matching live button, so a config list longer than
				// the button list does not throw.
				if (m_Buttons.Count > a && m_Buttons[a].IsNotNULL()) {
					if (m_ButtonConfigs[a].Toggled != null) {
						bool toggle = m_ButtonConfigs[a].Toggled();
						m_Buttons[a].Text = toggle && !string.IsNullOrEmpty(m_ButtonConfigs[a].ToggledText) ?
							Language.Get(m_ButtonConfigs[a].ToggledText) : Language.Get(m_ButtonConfigs[a].Text);
						if (m_Buttons[a].Condition) {
							// Alpha 0.75 + 0.25 * sin(5t) swings between 0.5 and 1.0 with a period
							// of about 1.26 s. It is applied only while the button's Condition is
							// true.
							m_Buttons[a].Color = new Color(1, 1, 1, toggle && m_ButtonConfigs[a].FlickerToggle ?
								0.75f + 0.25F * Mathf.Sin(5.0f * Time.time) : 1.0f);
						}
					}
				}
			}
		}
	}
}
