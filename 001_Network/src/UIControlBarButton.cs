/*
 * A control bar button that swaps between active and inactive backgrounds and hit areas, with an
 * icon and optional localized text on top. Two resolver delegates decide whether it is active and
 * visible. Update polls them every frame and calls CheckState only when a result flips, while
 * clicks and the style setters also refresh state. Clicks fire the action only while the active
 * resolver returns true. Touch events drive an optional zoom animation, and SupportEvents adds
 * touch-up and move only while a press is in progress.
 */
using System;
using UnityEngine;


public class UIControlBarButton : UINode
{
    /// <summary>
    /// Returns the state the button asks about; a null visibility resolver counts as visible, a
    /// null active resolver as inactive.
    /// </summary>
    public delegate bool IsButtonActiveHandler();

    const float INACTIVE_ALPHA = 0.7f;

    public static UIControlBarButton Create(UINode _Group, string _ID, Vector2 _Pos, string _TextID,
                                            UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, UIStyle _Spell, UIStyle _Text,
                                            IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver,
                                            System.Action _OnClick, UIButtonHoverModificator _HoverModificator = null, 
											bool _TransparentInactive = false, bool _Halo = false, bool _ZoomOnTap = false)
    {
        UIControlBarButton _UIControlBarButton = UITools.CreateObject<UIControlBarButton>(_Group, _ID);
        _UIControlBarButton.Create(_Pos, 
                                   _TextID,
                                   _Icon, _Active, _Inactive, _Spell, _Text,
                                   _ActiveResolver, _VisibilityResolver, 
                                   _OnClick, _HoverModificator,
							       _TransparentInactive, _Halo, _ZoomOnTap);
        return _UIControlBarButton;
    }

    /// <summary>
    /// Sprite-sized rectangle centred on m_Centered; a 64x48 sprite with centre (100, 50) gives
    /// (68, 26, 64, 48).
    /// </summary>
    private Rect ButtonRect
    {
        get { return new Rect(m_Centered.RectInLCS.center.x - 0.5f * m_ActiveStyle.SpriteSize.width, m_Centered.RectInLCS.center.y - 0.5f * m_ActiveStyle.SpriteSize.height, m_ActiveStyle.SpriteSize.width, m_ActiveStyle.SpriteSize.height); }
    }

    /// <summary>
    /// Same centring as ButtonRect but sized from the spell style's HoverSize, so the hit area can
    /// differ from the visible sprite.
    /// </summary>
    private Rect TapRect
    {
        get { return new Rect(m_Centered.RectInLCS.center.x - 0.5f * m_SpellStyle.HoverSize.width, m_Centered.RectInLCS.center.y - 0.5f * m_SpellStyle.HoverSize.height, m_SpellStyle.HoverSize.width, m_SpellStyle.HoverSize.height); }
    }

    public UIStyle IconStyle
    {
        // Each setter rebuilds its subtree and then re-runs CheckState so the new nodes get the
        // current visibility and alpha.
        set { m_IconStyle = value; CreateContent(); CheckState(); }
    }
    public UIStyle ActiveButtonStyle
    {
        set { m_ActiveStyle = value; CreateBG(); CheckState(); }
    }
    
    public UINode ContentNode
    {
        get { return m_Content; }
    }

    public void CheckStateForce()
    {
        CheckState();
    }
	
	void Update()
	{
        // Comparing with the cached flag and then inverting it runs CheckState once per change,
        // not every frame.
        if (m_ActiveResolver != null && m_PrevActiveState != m_ActiveResolver())
        {
            m_PrevActiveState = !m_PrevActiveState;
            CheckState();
        }
        if (m_VisibleResolver != null && m_PrevVisibleResolver != m_VisibleResolver())
        {
            m_PrevVisibleResolver = !m_PrevVisibleResolver;
            CheckState();
        }
	}

    private void Create(Vector2 _Pos, string _TextID, 
                        UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, UIStyle _Spell, UIStyle _Text,
                        IsButtonActiveHandler _ActiveResolver, IsButtonActiveHandler _VisibilityResolver,
                        System.Action _OnClick, UIButtonHoverModificator _HoverModificator,
                        bool _TransparentInactive, bool _Halo, bool _ZoomOnTap = false)
    {
        // The node's rect is the active sprite size centred on _Pos; with no active style image it
        // collapses to zero size at the origin.
        Rect _Rect = (_Active != null && _Active.StateNormal.ImageName != null) ? 
                         new Rect(_Pos.x - _Active.SpriteSize.width * 0.5f, _Pos.y - _Active.SpriteSize.height * 0.5f, _Active.SpriteSize.width, _Active.SpriteSize.height) :
                         new Rect(0, 0, 0, 0);

		base.Create(_Rect);
        // All visible parts hang under m_Centered so the zoom animation can scale them together
        // through its localScale.
        m_Centered = UINode.Create(this, "root_for_button", RectInLCS);

        m_TextID = _TextID;

        m_VisibleResolver = _VisibilityResolver;
        m_ActiveResolver = _ActiveResolver;
        m_InactiveStyle = _Inactive;
        m_SpellStyle = _Spell;
        m_ActiveStyle = _Active;
        m_IconStyle = _Icon;
        m_TextStyle = _Text;
		
        m_OnClick = _OnClick;
        m_TransparentInactive = _TransparentInactive;
        m_Halo = _Halo;
        m_ZoomOnTap = _ZoomOnTap;
        if (m_ZoomOnTap)
        {
            // The clip is loaded only when zoom is enabled; ZoomButtonBg does nothing otherwise.
            m_ZoomClip = Resources.Load("Animations/ControlBarButtonClickAnim") as AnimationClip;
        }

        // The background and content nodes must exist before CreateBG and CreateContent, which
        // clear and refill them.
        m_BGNode = UINode.Create(m_Centered, "control_button_bg", ButtonRect);

        CreateBG();

        m_Content = UINode.Create(m_Centered, "content", ButtonRect);

        CreateContent();

        m_ActiveButton = UIButton.Create(m_Centered, "active", TapRect, string.Empty, m_SpellStyle, ClickHandler, _HoverModificator);
        // The inactive button covers the same TapRect but gets no style or handler, so taps while
        // inactive run no action.
        m_InactiveButton = UIButton.Create(m_Centered, "inactive", TapRect, string.Empty, null, null, null);

        CheckState();
    }

    private void CreateBG()
    {
        // Clearing first lets ActiveButtonStyle call this again without piling up duplicate
        // images.
        m_BGNode.RemoveAllNodes();

        m_ActiveButtonBG = UIImage.Create(m_BGNode, "active_bg", m_BGNode.RectInLCS, m_ActiveStyle, false);
        m_InactiveButtonBG = UIImage.Create(m_BGNode, "inactive_bg", m_BGNode.RectInLCS, m_InactiveStyle, false);
        
        // Only the inactive background gets the 0.7 alpha here; content alpha is set separately in
        // CheckState.
        if (m_TransparentInactive)
        {
            m_InactiveButtonBG.SetAlpha(INACTIVE_ALPHA);
        }
    }

    private void CreateContent()
    {
        m_Content.RemoveAllNodes();

        UIImage.Create(m_Content, "icon", m_Content.RectInLCS, m_IconStyle, false);
        if (!string.IsNullOrEmpty(m_TextID) && m_TextStyle != null)
        {
            UIText.Create(m_Content, "text", m_Content.RectInLCS, Language.Get(m_TextID), m_TextStyle, false, null);
        }
    }

    private void ClickHandler()
    {
        // A missing active resolver blocks the click, so such a button never runs its action;
        // state is refreshed in every case, because the action may change what the resolvers
        // return.
        if (m_OnClick != null && m_ActiveResolver != null && m_ActiveResolver())
        {
            if (m_Halo)
            {
                UIHalo.Create(this, RectInLCS);
            }
            m_OnClick();
        }
        CheckState();
    }

    private void ZoomButtonBg(bool _in, bool _immediate)
    {
        if (m_ZoomOnTap)
        {
            if (m_ActiveResolver != null && m_ActiveResolver())
            {
                // The sampled transform drives the effect: its local scale is copied onto
                // m_Centered and its z position is used as the active background's alpha.
                AnimationSampler.AttachSampler(transform,
                                               (Transform _animTransform) =>
                                               {
                                                   m_Centered.transform.localScale = _animTransform.localScale;
                                                   m_ActiveButtonBG.Alpha = _animTransform.position.z;
                                               },
                                               m_ZoomClip, _in, _immediate);
            }
        }
    }

    private void CheckState()
    {
        const bool _VISIBLE = true;

        bool _Visible = m_VisibleResolver == null || m_VisibleResolver() == _VISIBLE;

        // All parts are first shown or hidden together; the second block then hides the background
        // and button of whichever state does not apply.
        if (_Visible)
        {
            m_InactiveButtonBG.gameObject.SetActive(true);
            m_ActiveButtonBG.gameObject.SetActive(true);
            m_InactiveButton.gameObject.SetActive(true);
            m_ActiveButton.gameObject.SetActive(true);
            m_Content.gameObject.SetActive(true);
        }
        else
        {
            m_InactiveButtonBG.gameObject.SetActive(false);
            m_ActiveButtonBG.gameObject.SetActive(false);
            m_InactiveButton.gameObject.SetActive(false);
            m_ActiveButton.gameObject.SetActive(false);
            m_Content.gameObject.SetActive(false);
        }

        if (_Visible)
        {
            const bool _TRUE = true;

            bool _IsActive = m_ActiveResolver != null && m_ActiveResolver() == _TRUE;

            if (_IsActive)
            {
                m_InactiveButtonBG.gameObject.SetActive(false);
                m_ActiveButtonBG.gameObject.SetActive(true);
                m_InactiveButton.gameObject.SetActive(false);
                m_ActiveButton.gameObject.SetActive(true);
                
                // Content alpha changes only when m_TransparentInactive is set: 1 when active, 0.7
                // when inactive.
                if (m_TransparentInactive)
                {
                    m_Content.SetAlpha(1);
                }
            }
            else
            {
                m_InactiveButtonBG.gameObject.SetActive(true);
                m_ActiveButtonBG.gameObject.SetActive(false);
                m_InactiveButton.gameObject.SetActive(true);
                m_ActiveButton.gameObject.SetActive(false);

                if (m_TransparentInactive)
                {
                    m_Content.SetAlpha(INACTIVE_ALPHA);
                }
            }
        }
    }

    public override UIEventType SupportEvents
    {
        get 
        {
            // TouchDown is always requested; TouchUp and TouchMove are added only while pressed,
            // and InvalidateSupportEvents is called after each change of m_Pressed.
            UIEventType _Events = base.SupportEvents | UIEventType.TouchDown;
            if (m_Pressed)
            {
                _Events |= UIEventType.TouchUp | UIEventType.TouchMove;
            }

            return _Events;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        Vector2 _Position = _Event.GetLocalPosition(transform);
        switch (_Event.Type)
        {
        case UIEventType.TouchDown:
            ZoomButtonBg(true, true);
            m_Pressed = true;
            InvalidateSupportEvents();
            break;
        case UIEventType.TouchUp:
            if (m_Pressed)
            {
                // Releasing inside the button plays the zoom-out animation; releasing outside
                // snaps back at once.
                ZoomButtonBg(false, !RectInLCS.Contains(_Position));
                m_Pressed = false;
                InvalidateSupportEvents();
            }
            break;
        case UIEventType.TouchMove:
            // While held, moving out of the rect zooms back out and moving in zooms in again, both
            // without animation.
            ZoomButtonBg(RectInLCS.Contains(_Position), true);
            break;
        }
        base.OnProcessEvent(_Event);
    }

	UIStyle m_InactiveStyle;
	UIStyle m_ActiveStyle;
	UIStyle m_IconStyle;
	UIStyle m_SpellStyle;
	UIStyle m_TextStyle;

    UIImage m_InactiveButtonBG;
    UIImage m_ActiveButtonBG;
    UIButton m_ActiveButton;
    UIButton m_InactiveButton;

    UINode m_Content;
    UINode m_BGNode;
    UINode m_Centered;

    string m_TextID;

    IsButtonActiveHandler m_ActiveResolver;
    IsButtonActiveHandler m_VisibleResolver;

	System.Action m_OnClick;

    AnimationClip m_ZoomClip;
    bool m_TransparentInactive;
    bool m_Halo;

    /// <summary>
    /// Both cached flags start true, so a resolver that first returns false triggers CheckState on
    /// the first frame.
    /// </summary>
    bool m_PrevActiveState = true;
    bool m_ZoomOnTap = false;
    bool m_Pressed = false;
    bool m_PrevVisibleResolver = true;
}
