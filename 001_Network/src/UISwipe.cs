/*
 * Builds a horizontal selector that cycles through a list of type keys and shows the text for the
 * current key in a label between a previous button and a next button. The selection moves in two
 * ways: by the two buttons, or by a drag that starts on the label and, on release, has covered at
 * least 30% of the label width. Both paths step the wrapping Index and then call DoAction, which
 * reports the new type key to the callback and refreshes the label. TouchUp events are requested
 * only while a press that began on the label is in progress.
 */
using System;
using UnityEngine;
using System.Linq;

public class UISwipe : UINode {
    /// <summary>
    /// Fraction of the label width a drag must cover to count as a swipe; for a label 200 wide the
    /// threshold is 60.
    /// </summary>
    private const Single MIN_MOVEMENT_TO_SWIPE = 0.3f;
    
    private Action<String> m_Action;
    private Func<String, String> m_LabelDelegate;
    /// <summary>
    /// m_Texts and m_Types are parallel arrays read with the same m_Index, so m_Texts needs at
    /// least as many entries as m_Types.
    /// </summary>
    private String[] m_Texts;
    private String[] m_Types;
    private Boolean m_Pressed;
    private UIText m_Label;
    
    /// <summary>
    /// Local position on the label where the current press started, compared with the release point
    /// on TouchUp.
    /// </summary>
    private Vector2 m_TouchPos = Vector2.zero;
    
    public static UISwipe Create(UINode _Parent, Rect _Rect, String _Type, String[] _Types, String[] _Texts, Func<String, String> _LabelDelegate, Action<String> _Action) {
        UISwipe t_Item = UITools.CreateObject<UISwipe>(_Parent, "Swipe");
        t_Item.Create(_Rect, _Type, _Types, _Texts, _LabelDelegate, _Action);
        return t_Item;
    }
    
    // internal
    
    private Int32 m_Index;
    /// <summary>
    /// Wraps at both ends: with 4 types, setting -1 gives 3 and setting 4 gives 0; any value past
    /// an end lands on the opposite end.
    /// </summary>
    private Int32 Index {
        get { return m_Index; }
        set {
            if( value < 0 ) {
                m_Index = m_Types.Length - 1;
            } else if( value >= m_Types.Length ) {
                m_Index = 0;
            } else {
                m_Index = value;
            }
        }
    }
    
    public Boolean Pressed {
        get { return m_Pressed; }
        // Changing the press state calls InvalidateSupportEvents so that SupportEvents is read
        // again and TouchUp is added or dropped.
        private set {
            if( m_Pressed == value ) return;
            m_Pressed = value;
            InvalidateSupportEvents();
        }
    }
    
    // public
    
    public void Create(Rect _Rect, String _Type, String[] _Types, String[] _Texts, Func<String, String> _LabelDelegate, Action<String> _Action) {
        base.Create(_Rect);
        
        m_Action      = _Action;
        m_LabelDelegate = _LabelDelegate;
        m_Texts       = _Texts;
        m_Types       = _Types;

        // When _Type is not in _Types, IndexOf gives -1 and Create stops here, so no children are
        // built and m_Label stays null, which makes OnProcessEvent ignore all touches.
        m_Index = Array.IndexOf(_Types, _Type);
        if(m_Index < 0 || m_Index >= _Types.Length)
            return;
        
        UIImage.Create(this, "shadow",     new Rect(0, 0, Rect.width, Rect.height), UIRender.GetStyle("settings_selector_shadow"), false);
        UIImage.Create(this, "background", Rect.MinMaxRect(91, 11, Rect.width - 91, Rect.height - 11), UIRender.GetStyle("settings_selector_background"), false);
        UIImage.Create(this, "gradient", Rect.MinMaxRect(93, 13, Rect.width - 91 - 2, Rect.height - 11 - 2), UIRender.GetStyle("settings_selector_gradient"), false);
        m_Label = UIText.Create(this, "label",      new Rect(92, 12, Rect.width - 184, 40), m_LabelDelegate == null ? m_Texts[m_Index] : m_LabelDelegate(m_Texts[m_Index]), UIRender.GetStyle("settings_selector_label"), false);
        
        // The packed values are the left inset (x=15), top inset (y=12), gap to the label
        // (width=5) and bottom inset (height=12) inside the 89-wide, 64-tall side slots, so each
        // button is 69 by 40.
        Rect t_Offset = new Rect(15, 12, 5, 12);
        
        Rect t_ButtonLeft = new Rect(t_Offset.x,                 t_Offset.y, 89 - t_Offset.x             - t_Offset.width, 64 - t_Offset.y - t_Offset.height);
        Rect t_ButtonRight = new Rect(Rect.width - 89 + t_Offset.width, t_Offset.y, 89 - t_Offset.x             - t_Offset.width, 64 - t_Offset.y - t_Offset.height);

        UIStyle t_NormalButtonStyle = UIRender.GetStyle("settings_selector_button");
        // The next button gets a horizontally reflected style in its normal and hover states, so
        // it draws as the mirror image of the previous button.
        UIStyle t_ReverseButtonStyle = new UIStyle(t_NormalButtonStyle);
        t_ReverseButtonStyle.StateNormal.ReflectType = UIReflectType.Horizontal;
        t_ReverseButtonStyle.StateHover.ReflectType = UIReflectType.Horizontal;
        
        UIButton.Create(this, "button_prev", t_ButtonLeft, String.Empty, t_NormalButtonStyle, () => {
            Index--;
            DoAction();
        }, UIButtonHoverModificator.DarkeningEffect);
        
        UIButton.Create(this, "button_next", t_ButtonRight, String.Empty, t_ReverseButtonStyle, () => {
            Index++;
            DoAction();
        }, UIButtonHoverModificator.DarkeningEffect);
    }

    /// <summary>
    /// Clears any press in progress when the node is disabled, so a stale press does not handle a
    /// later TouchUp.
    /// </summary>
    protected override void DoDisable() {
        base.DoDisable();
        Pressed = false;
    }
    
    /// <summary>
    /// TouchDown is always requested; TouchUp is requested only while Pressed is true.
    /// </summary>
    public override UIEventType SupportEvents {
        get {
            var t_Val = base.SupportEvents | UIEventType.TouchDown;
            if (Pressed)
                t_Val |= UIEventType.TouchUp;
            return t_Val;
        }
    }

    public override void OnProcessEvent(UIEvent _Event) {
        if( m_Label.IsNotNULL() ) {
            switch (_Event.Type) {
                case UIEventType.TouchDown:
                    Vector2 t_Position = _Event.GetLocalPosition(m_Label.transform);
                    // Only a press inside the label's own rect starts a swipe; touches elsewhere,
                    // such as on the buttons, leave Pressed unchanged.
                    if (m_Label.RectInLCS.Contains(t_Position)) {
                        Pressed = true;
                        m_TouchPos = t_Position;
                    }
                    break;
                case UIEventType.TouchUp:
                    if (Pressed) {
                        Pressed = false;
                        
                        if( m_Label.IsNotNULL() ) {
                            // The delta is start minus end, so a drag to the right gives a
                            // negative x and selects the previous entry; e.g. width 200, drag from
                            // (100,20) to (170,20): delta (-70,0), 70 >= 60, Index--. Vertical
                            // movement counts toward the threshold, but only x picks the
                            // direction.
                            Vector2 t_Delta = m_TouchPos - _Event.GetLocalPosition(m_Label.transform);
                            
                            if (t_Delta.magnitude >= m_Label.Rect.width * MIN_MOVEMENT_TO_SWIPE) {
                                if (t_Delta.x < 0) {
                                    Index--;
                                } else {
                                    Index++;
                                }
                                
                                DoAction();
                            }
                        }
                    }
                    break;
            }
        }
        
        // The base class processes every event, whether or not the swipe handled it.
        base.OnProcessEvent(_Event);
    }
    
    /// <summary>
    /// The callback receives the new type key before the label text is updated, using the same
    /// raw-or-delegate rule that Create uses.
    /// </summary>
    private void DoAction() {
        if (m_Action != null)
            m_Action(m_Types[m_Index]);
        
        m_Label.Text = m_LabelDelegate == null ? m_Texts[m_Index] : m_LabelDelegate(m_Texts[m_Index]);
    }
}
