/*
 * Holds a menu's per-button configuration and refreshes each button's enabled state from it.
 * Create stores the config list, and UpdateMenuButtons pairs each config with the button at the
 * same index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIMenu : UINode
{
    #region MenuConfig

    public class ButtonConfig
    {
        public readonly string Text;
        public readonly Func<bool> Enabled;
        public readonly Func<bool> Toggled;
        public readonly string ToggledText;
        public readonly bool FlickerToggle;
        public Action Action;

        public ButtonConfig(string _Text, Action _Action, Func<bool> _Enabled = null, Func<bool> _Toggled = null, string _ToggledText = "", bool _FlickerToggle = false)
        {
            Text = _Text;
            Action = _Action;
            // A missing Enabled callback defaults to always enabled, so UpdateMenuButtons can
            // invoke it without a null check.
            Enabled = _Enabled ?? (() => { return true; });
            Toggled = _Toggled;
            ToggledText = _ToggledText;
            FlickerToggle = _FlickerToggle;
        }
    }

    protected List<UIButton> m_Buttons;
    protected List<ButtonConfig> m_ButtonConfigs;

    protected void Create(Rect _Rect, List<ButtonConfig> _ButtonConfigs)
    {
        base.Create(_Rect);
        m_ButtonConfigs = _ButtonConfigs;
    }

    protected void UpdateMenuButtons()
    {
        if (m_Buttons != null)
        {
            for (int ind = 0; ind < m_ButtonConfigs.Count; ++ind)
            {
                // A config is skipped when there is no button at its index or that button is
                // destroyed. Create must set m_ButtonConfigs before m_Buttons becomes non-null.
                if (m_Buttons.Count > ind && m_Buttons[ind].IsNotNULL())
                {
                    m_Buttons[ind].SetState(m_ButtonConfigs[ind].Enabled.Invoke());
                }
            }
        }
    }

    #endregion
}
