/*
 * A button whose face is made of four quadrant images, one per multiview slot. The current slot's
 * quadrant is at alpha 1 and the others at 0.4. From DoAwake it listens to MultiviewManager: a
 * view change re-dims every quadrant, and a warning for a non-current slot starts a 3-second blink
 * on that quadrant's warning image. Update advances every quadrant's blink each frame, and a press
 * calls SwitchToWarningOrAllView. An optional label and frame can be added on top.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMultiviewButton : UIButton
{
    public static UIMultiviewButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style,
        UIButtonHoverModificator _HoverModificator = null, bool _WithLabel = false, bool _WithFrame = false)
    {
        UIMultiviewButton button = UITools.CreateObject<UIMultiviewButton>(_Group, _ID);
        button.Create(_Rect, true, _Style, _HoverModificator, _WithLabel, _WithFrame);

        return button;
    }

    public void Create(Rect _Rect, bool _Condition, UIStyle _Style, UIButtonHoverModificator _HoverModificator, bool _WithLabel, bool _WithFrame)
    {
        // Presses are routed to OnPress; no text or extra content is passed.
        Create(_Rect, null, string.Empty, null,
            UIStyleStateType.Normal, _Condition, _Style, OnPress,
            KeyCode.None, _HoverModificator);

        if (_WithLabel)
        {
            UIStyle style = AppConfig.IS_HD ? UIRender.GetStyle("panel_button_label_hd") : UIRender.GetStyle("panel_button_label");
            var labelHeight         = AppConfig.IS_HD ? 21 : 32;
            var labelOffsetFromFrame = AppConfig.IS_HD ? 38 : 56;
            UIText.Create(
                this,
                "button_screens_label",
                new Rect(
                    RectInLCS.xMin,
                    -_Rect.yMin + labelOffsetFromFrame,
                    RectInLCS.width,
                    labelHeight),
                Language.Get("SCREENS_MENU_TITLE"),
                style);
        }

        if (_WithFrame)
        {
            UIImage.Create(
                this,
                "button_screens_frame",
                RectInLCS,
                UIRender.GetStyle("screens_button_frame")
                );
        }

        // Dictionary.Add throws on a repeated key, so Create can run only once per instance.
        m_ScreenMap.Add(MultiviewSlot.TopLeft, new ScreenDesc(this, MultiviewSlot.TopLeft));
        m_ScreenMap.Add(MultiviewSlot.TopRight, new ScreenDesc(this, MultiviewSlot.TopRight));
        m_ScreenMap.Add(MultiviewSlot.BottomLeft, new ScreenDesc(this, MultiviewSlot.BottomLeft));
        m_ScreenMap.Add(MultiviewSlot.BottomRight, new ScreenDesc(this, MultiviewSlot.BottomRight));

        // Sets the initial dimming from the manager's current slot.
        UpdateActiveScreens(MultiviewManager.instance.CurrentSlot);
    }

    private void UpdateActiveScreens(MultiviewSlot _Slot)
    {
        // Each quadrant compares itself with MultiviewManager.instance.CurrentSlot, not with the
        // event argument.
        foreach (var screen in m_ScreenMap.Keys)
        {
            UpdateActiveScreen(screen);
        }
    }

    private void UpdateActiveScreen(MultiviewSlot _Slot)
    {
        if (!m_ScreenMap.ContainsKey(_Slot) || m_ScreenMap[_Slot] == null) return;

        m_ScreenMap[_Slot].SpellActive(_Slot == MultiviewManager.instance.CurrentSlot);
    }

    private void UpdateWarningScreen(MultiviewSlot _Slot)
    {
        if (!m_ScreenMap.ContainsKey(_Slot) || m_ScreenMap[_Slot] == null) return;
        // Warnings for the slot already shown are ignored.
        if (_Slot != MultiviewManager.instance.CurrentSlot)
        {
            m_ScreenMap[_Slot].SpellWarning(Time.time);
        }
    }

    void Update()
    {
        // Runs every frame; a quadrant with no recent warning only confirms that its warning image
        // is hidden.
        foreach (var screenDesc in m_ScreenMap.Values)
        {
            if (screenDesc != null)
            {
                screenDesc.Update(Time.time);
            }
        }
    }

    private void OnPress()
    {
        MultiviewManager.instance.SwitchToWarningOrAllView();
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // The ContainsKey guards let these events arrive safely before Create has filled the map.
        MultiviewManager.instance.OnMultiviewChanged += UpdateActiveScreens;
        MultiviewManager.instance.OnMultiviewWarning += UpdateWarningScreen;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // The manager may already be gone during teardown, so unsubscribing happens only while it
        // exists.
        if (MultiviewManager.instance.IsNotNULL())
        {
            MultiviewManager.instance.OnMultiviewChanged -= UpdateActiveScreens;
            MultiviewManager.instance.OnMultiviewWarning -= UpdateWarningScreen;
        }
    }

    private Dictionary<MultiviewSlot, ScreenDesc> m_ScreenMap = new Dictionary<MultiviewSlot, ScreenDesc>();

    /// <summary>
    /// Holds one quadrant: its normal image plus a warning image in the same rect that replaces it
    /// while blinking.
    /// </summary>
    private class ScreenDesc
    {
        /// <summary>
        /// The blink lasts 0.5*6 = 3 seconds, and its alpha stays between 0.4 and 1.
        /// </summary>
        private const float SPELL_WAVE_TIME = 0.5f;
        private const float SPELL_WAVE_COUNT = 6;
        private const float SPELL_ALPHA_MAX = 1f;
        private const float SPELL_ALPHA_MIN = 0.4f;

        public ScreenDesc(UINode _Group, MultiviewSlot _Slot)
        {
            var style = GetStyle(_Slot);
            Img = UIImage.Create(_Group, "button_screens_top_left", _Group.RectInLCS, style);
            var spellStyle = new UIStyle(UIRender.GetStyle(AppConfig.IS_HD ? "screens_button_warning_spell_hd" : "screens_button_warning_spell"));
            // The warning image uses the quadrant's content offset so it lines up with the
            // quadrant.
            spellStyle.ContentOffset = style.ContentOffset;
            WarningNode = UIImage.Create(_Group, "warning", _Group.RectInLCS, spellStyle);
            WarningNode.gameObject.SetActive(false);
        }

        UINode WarningNode
        {
            get;
            set;
        }

        UINode Img
        {
            get;
            set;
        }

        private UIStyle GetStyle(MultiviewSlot _Slot)
        {
            switch (_Slot)
            {
            case MultiviewSlot.TopLeft:
                return UIRender.GetStyle(AppConfig.IS_HD ? "screens_button_top_left_hd" : "screens_button_top_left");
            case MultiviewSlot.TopRight:
                return UIRender.GetStyle(AppConfig.IS_HD ? "screens_button_top_right_hd" : "screens_button_top_right");
            case MultiviewSlot.BottomLeft:
                return UIRender.GetStyle(AppConfig.IS_HD ? "screens_button_bottom_left_hd" : "screens_button_bottom_left");
            case MultiviewSlot.BottomRight:
                return UIRender.GetStyle(AppConfig.IS_HD ? "screens_button_bottom_right_hd" : "screens_button_bottom_right");
            default:
                // An unknown slot gets UIStyle.none.
                return UIStyle.none;
            }
        }

        public void SpellActive(bool _Active)
        {
            if (!_Active)
            {
                Img.SetAlpha(SPELL_ALPHA_MIN);
            }
            else
            {
                Img.SetAlpha(SPELL_ALPHA_MAX);
            }
        }

        public void SpellWarning(float _Time)
        {
            m_StartSpellTime = _Time;
        }

        /// <summary>
        /// Elapsed time is measured from Time.time against the last SpellWarning time. While it is
        /// under 3 s, the normal image is hidden and the warning image blinks six times: at 0.25 s
        /// the phase is π/12, times 6 gives π/2, so the alpha is 1.
        /// </summary>
        public void Update(float _Time)
        {
            float spellTime = Time.time - m_StartSpellTime;
            const float waveLifeTime = SPELL_WAVE_TIME * SPELL_WAVE_COUNT;
            bool showSpell = spellTime < waveLifeTime;

            // The normal image is restored only on the first frame after expiry, while the warning
            // image is still active.
            if (!showSpell && WarningNode.gameObject.activeSelf)
            {
                WarningNode.gameObject.SetActive(false);

                Img.gameObject.SetActive(true);
            }

            if (showSpell)
            {
                Img.gameObject.SetActive(false);

                if (!WarningNode.gameObject.activeSelf)
                {
                    WarningNode.gameObject.SetActive(true);
                }

                var wavePhase = Mathf.PI * spellTime / waveLifeTime;
                var blink = Mathf.Abs(Mathf.Sin(SPELL_WAVE_COUNT * wavePhase));

                WarningNode.SetAlpha(SPELL_ALPHA_MIN + blink * (SPELL_ALPHA_MAX - SPELL_ALPHA_MIN));
            }
        }

        private float m_StartSpellTime;
    }
}
