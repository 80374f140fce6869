/*
 * Manages a collapsible column of popup buttons that rise above a main button. ShowButton,
 * HideButton and the main button's open and close toggle never move buttons directly. Each one
 * builds a ButtonsAnimationState, which is a snapshot of the wanted order and hide timeouts, and
 * puts it on a queue. Update plays one snapshot at a time: once no button reports Moving, it
 * starts any requested blinking and then starts the next snapshot. While the full menu is open,
 * single-button hides are ignored and ShowButton sets no timeout; the menu closes after
 * HIDE_MENU_TIMEOUT seconds, on a tap outside the main button, or when any button is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIPopupButtons : UINode
{
    /// <summary>
    /// Vertical gap between stacked buttons, used by GetPositionByPlace.
    /// </summary>
    private const float BUTTONS_OFFSET = 8f;
    private const float ANIMATION_DURATION = 0.3f;
    /// <summary>
    /// Seconds after ShowMenu before Update closes the menu on its own.
    /// </summary>
    private const float HIDE_MENU_TIMEOUT = 7f;

    /// <summary>
    /// One target layout: Order lists the visible types, and each type's index is its place in the
    /// column. The constructor copies the list, so later edits to m_ActualOrder do not change a
    /// state that is already queued.
    /// </summary>
    private class ButtonsAnimationState
    {
        public ButtonsAnimationState(List<PopupButtonType> _ButtonsOrder)
        {
            Order = new List<PopupButtonType>(_ButtonsOrder);
            Timeouts = new Dictionary<PopupButtonType, float?>();
            BlinkingButtons = new List<PopupButtonType>();
        }

        public List<PopupButtonType> Order { get; private set; }
        /// <summary>
        /// Only types with an entry here get SetHideTimeout in StartAnimating; a stored null is
        /// passed on as null, and types without an entry keep their current timeout.
        /// </summary>
        public Dictionary<PopupButtonType, float?> Timeouts { get; private set; }
        public List<PopupButtonType> BlinkingButtons { get; private set; }

        /// <summary>
        /// Overwrites an existing entry, so a repeated call for the same type keeps only the last
        /// timeout.
        /// </summary>
        public void SetTimeout(PopupButtonType _Type, float? _Timeout)
        {
            if (Timeouts.ContainsKey(_Type))
            {
                Timeouts[_Type] = _Timeout;
            }
            else
            {
                Timeouts.Add(_Type, _Timeout);
            }
        }

        /// <summary>
        /// Duplicates can be added, but Update only checks Contains, so a duplicate starts blinking
        /// once.
        /// </summary>
        public void AddBlinkButton(PopupButtonType _Type)
        {
            BlinkingButtons.Add(_Type);
        }
    }

    /// <summary>
    /// Snapshot currently being played; null means idle, so Update may dequeue the next one.
    /// </summary>
    private ButtonsAnimationState m_CurrentAnimation;
    private UINode m_ButtonsRoot;

    /// <summary>
    /// True while the full menu is shown; it also widens SupportEvents to include TouchUp.
    /// </summary>
    private bool m_Openned;

    private Dictionary<PopupButtonType, UIPopupButton> m_Buttons = new Dictionary<PopupButtonType, UIPopupButton>();
    /// <summary>
    /// Types currently meant to be visible, kept sorted by SortByPriority; the list index is the
    /// place passed to GetPositionByPlace.
    /// </summary>
    private List<PopupButtonType> m_ActualOrder = new List<PopupButtonType>();

    private UINode m_Root;
    private UINode m_MainButton;

    /// <summary>
    /// Pending layouts waiting for the current animation to settle; HideMenu clears it.
    /// </summary>
    private Queue<ButtonsAnimationState> m_AnimationQueue = new Queue<ButtonsAnimationState>();

    /// <summary>
    /// Time.time deadline for closing the opened menu; null when no automatic close is pending.
    /// </summary>
    private float? m_TimeToHideMenu;

    private static UISize ButtonSize { get { return new UISize(60f, 60f); } }

    public static UIPopupButtons Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, List<PopupButtonConfig> _Config)
    {
        var _Buttons = UITools.CreateObject<UIPopupButtons>(_Group, _ID);
        _Buttons.Create(_Group, _Rect, _Style, _Config);
        return _Buttons;
    }

    /// <summary>
    /// Applies at once, outside the animation queue; an unknown type only logs a warning.
    /// </summary>
    public void GlowButton(PopupButtonType _Type, bool _Glow)
    {
        var _PopupButton = GetButtonByType(_Type);
        if (_PopupButton.IsNULL())
        {
            Print.LogWarning("Popup button with type: " + _Type + " hasn't been created, or was destroyed.");
            return;
        }

        _PopupButton.Glow = _Glow;
    }

    /// <summary>
    /// Adds the type if it is not already shown, re-sorts by priority and queues a snapshot of the
    /// whole order. The timeout is only recorded while the menu is closed, so buttons in an open
    /// menu stay up. Blinking begins in Update once that snapshot has finished moving.
    /// </summary>
    public void ShowButton(PopupButtonType _Type, float _Timeout, bool _Blink = false)
    {
        var _PopupButton = GetButtonByType(_Type);
        if (_PopupButton.IsNULL())
        {
            Print.LogWarning("Popup button with type: " + _Type + " hasn't been created, or was destroyed.");
            return;
        }

        if (!m_ActualOrder.Contains(_Type))
        {
            m_ActualOrder.Add(_Type);
        }
        SortByPriority();

        var _Animation = new ButtonsAnimationState(m_ActualOrder);
        if (!m_Openned)
        {
            _Animation.SetTimeout(_Type, _Timeout);
        }

        if (_Blink)
        {
            _Animation.AddBlinkButton(_Type);
        }

        m_AnimationQueue.Enqueue(_Animation);
    }

    /// <summary>
    /// Ignored while the menu is open, because the open menu shows every button anyway.
    /// </summary>
    public void HideButton(PopupButtonType _Type)
    {
        if (m_Openned)
        {
            return;
        }

        if (!m_ActualOrder.Contains(_Type))
        {
            Print.LogWarning("Popup button with type: " + _Type + " has already hidden.");
            return;
        }

        m_ActualOrder.Remove(_Type);

        var _Animation = new ButtonsAnimationState(m_ActualOrder);
        // Passing null as the timeout clears any hide timeout on the button being removed.
        _Animation.SetTimeout(_Type, null);
        m_AnimationQueue.Enqueue(_Animation);
    }

    public UIPopupButton GetButtonByType(PopupButtonType _Type)
    {
        if (m_Buttons == null || !m_Buttons.ContainsKey(_Type))
        {
            return null;
        }

        return m_Buttons[_Type];
    }

    /// <summary>
    /// Each frame does three things: it finishes the current animation when movement stops, starts
    /// the next queued one, then checks the auto-close deadline.
    /// </summary>
    private void Update()
    {
        if (m_CurrentAnimation != null)
        {
            // The animation only counts as finished when no live button reports Moving.
            var _FinishedAnimation = true;

            foreach (var _Item in m_Buttons)
            {
                var _PopupButton = _Item.Value;

                if (_PopupButton.IsNotNULL())
                {
                    if (_PopupButton.Moving)
                    {
                        _FinishedAnimation = false;
                    }
                }
            }

            if (_FinishedAnimation)
            {
                foreach (var _Item in m_Buttons)
                {
                    var _PopupButton = _Item.Value;
                    if (_PopupButton.IsNotNULL())
                    {
                        if (m_CurrentAnimation.BlinkingButtons.Contains(_Item.Key))
                        {
                            _PopupButton.StartBlinking();
                        }
                    }
                }

                m_ButtonsRoot.InvalidateSupportEvents();
                m_CurrentAnimation = null;
            }
        }

        // Because the current animation is cleared above, a finished animation and the start of
        // the next can happen in the same frame.
        if (m_CurrentAnimation == null
            && m_AnimationQueue.Count > 0)
        {
            m_CurrentAnimation = m_AnimationQueue.Dequeue();
            StartAnimating(m_CurrentAnimation);
        }

        // HideMenu clears m_TimeToHideMenu, so this fires only once per opening.
        if (m_TimeToHideMenu.HasValue
            && Time.time > m_TimeToHideMenu.Value)
        {
            HideMenu();
        }
    }

    /// <summary>
    /// TouchUp is only requested while the menu is open, so that OnProcessEvent can close it on a
    /// tap.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get
        {
            if (m_Openned)
            {
                return base.SupportEvents | UIEventType.TouchUp;
            }

            return base.SupportEvents;
        }
    }

    /// <summary>
    /// A touch-up inside this node but outside the main button closes an open menu; the event is
    /// passed to the base handler in every case.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.TouchUp)
        {
            if (m_MainButton.IsNotNULL())
            {
                if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
                {
                    if (!m_MainButton.RectInLCS.Contains(_Event.GetLocalPosition(m_MainButton.transform)))
                    {
                        if (m_Openned)
                        {
                            HideMenu();
                        }
                    }
                }
            }
        }

        base.OnProcessEvent(_Event);
    }

    /// <summary>
    /// This node takes the whole group rect. m_Root uses _Rect's x, y and width but this node's
    /// full height. m_ButtonsRoot is a column one button wide, centred in m_Root; for example, with
    /// a root width of 100 its x is root.x + 20. The main button has _Rect's height.
    /// </summary>
    private void Create(UINode _Group, Rect _Rect, UIStyle _Style, List<PopupButtonConfig> _Config)
    {
        base.Create(_Group.RectInLCS);

        m_Root = UINode.Create(this, "root", new Rect(_Rect.x, _Rect.y, _Rect.width, RectInLCS.height), false);

        m_ButtonsRoot = UINode.Create(
            m_Root,
            "buttons_root",
            new Rect(m_Root.RectInLCS.x + (m_Root.RectInLCS.width - ButtonSize.width) / 2, m_Root.RectInLCS.y,
                ButtonSize.width, m_Root.RectInLCS.height),
            false);

        m_MainButton = UIButton.Create(
            m_Root,
            "main_button",
            new Rect(m_Root.RectInLCS.x, m_Root.RectInLCS.y, m_Root.RectInLCS.width, _Rect.height),
            string.Empty,
            UIRender.GetStyle("side_button_top"),
            () =>
            {
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_more");
                }

                if (m_Openned)
                {
                    HideMenu();
                }
                else
                {
                    ShowMenu();
                }
            }
            );

        // The icon ignores events so that taps reach the main button underneath.
        UIImage.Create(m_MainButton, "icon", m_MainButton.RectInLCS, _Style).IgnoreEvents = true;

        for (int i = 0; i < _Config.Count; i++)
        {
            var _Button = _Config[i];
            // The old action is captured before Action is replaced, so the wrapper calls the
            // configured action and not itself.
            var _Action = _Button.Action;

            // After the configured action runs, an open menu closes; otherwise only this button
            // hides.
            _Button.Action = () =>
            {
                if (_Action != null)
                {
                    _Action();
                }

                if (m_Openned)
                {
                    HideMenu();
                }
                else
                {
                    HideButton(_Button.ButtonType);
                }
            };

            var _PopupButton = UIPopupButton.Create(
                m_ButtonsRoot,
                "button_" + _Config[i].ButtonType,
                new Rect(0, 0, ButtonSize.width, ButtonSize.height),
                _Button,
                (_Button2) =>
                {
                    if (!m_Openned)
                    {
                        HideButton(_Button2.ButtonType);
                    }
                }
                );

            // Every button starts parked at the hidden place -1 and inactive.
            _PopupButton.Offset = GetPositionByPlace(-1);
            _PopupButton.gameObject.SetActive(false);
            // Dictionary.Add throws if two configs share a ButtonType.
            m_Buttons.Add(_Button.ButtonType, _PopupButton);
        }
    }

    /// <summary>
    /// Sorts descending by Priority, so priorities 5 and 2 give [5, 2]; types missing from
    /// m_Buttons count as -1 and sort last. List.Sort is not stable, so equal priorities may swap.
    /// </summary>
    private void SortByPriority()
    {
        if (m_ActualOrder != null)
        {
            m_ActualOrder.Sort((x, y) =>
                {
                    var _XPriority = m_Buttons.ContainsKey(x) ? m_Buttons[x].Priority : -1;
                    var _YPriority = m_Buttons.ContainsKey(y) ? m_Buttons[y].Priority : -1;

                    return _YPriority.CompareTo(_XPriority);
                });
        }
    }

    /// <summary>
    /// Every live button moves, either to its index in Order or to place -1 when absent; timeouts
    /// are applied only for types that have an entry.
    /// </summary>
    private void StartAnimating(ButtonsAnimationState _State)
    {
        foreach (var _Item in m_Buttons)
        {
            var _PopupButton = _Item.Value;

            if (_PopupButton.IsNULL())
            {
                continue;
            }

            if (_State.Order.Contains(_Item.Key))
            {
                MoveButtonToPlace(_PopupButton, _State.Order.IndexOf(_Item.Key));
            }
            else
            {
                MoveButtonToPlace(_PopupButton, -1);
            }

            if (_State.Timeouts.ContainsKey(_Item.Key))
            {
                _PopupButton.SetHideTimeout(_State.Timeouts[_Item.Key]);
            }
        }
    }

    /// <summary>
    /// Nothing starts if the button is already approximately at the target. A target with a larger
    /// y uses EaseOutBack and any other uses EaseInOutBack. The second argument is 0 for place -1
    /// and 1 otherwise.
    /// </summary>
    private void MoveButtonToPlace(UIPopupButton _Button, int _Place)
    {
        if (_Button.IsNULL())
        {
            Print.LogWarning("Popup button hasn't been created, or was destroyed.");
            return;
        }

        var _NewPosition = GetPositionByPlace(_Place);
        if (Mathf.Approximately(_Button.Offset.x, _NewPosition.x))
        {
            if (Mathf.Approximately(_Button.Offset.y, _NewPosition.y))
            {
                return;
            }
        }

        if (_Button.Offset.y < _NewPosition.y)
        {
            _Button.StartMoving(_NewPosition, _Place == -1 ? 0f : 1f, ANIMATION_DURATION, Utility.EaseOutBack);
        }
        else
        {
            _Button.StartMoving(_NewPosition, _Place == -1 ? 0f : 1f, ANIMATION_DURATION, Utility.EaseInOutBack);
        }
    }

    /// <summary>
    /// Empties the order and nulls every timeout, and drops pending snapshots so the collapse is
    /// the only thing left to play; an animation already running still finishes first.
    /// </summary>
    private void HideMenu()
    {
        m_Openned = false;
        m_TimeToHideMenu = null;
        m_ActualOrder = new List<PopupButtonType>();

        var _Animation = new ButtonsAnimationState(m_ActualOrder);
        ResetButtonTimeouts(_Animation);

        m_AnimationQueue.Clear();
        m_AnimationQueue.Enqueue(_Animation);

        InvalidateSupportEvents();
    }

    /// <summary>
    /// Shows every created button in priority order with timeouts cleared; the snapshot is appended
    /// without clearing the queue, and the auto-close deadline is set.
    /// </summary>
    private void ShowMenu()
    {
        m_Openned = true;
        m_ActualOrder = new List<PopupButtonType>();

        foreach (var _Button in m_Buttons)
        {
            m_ActualOrder.Add(_Button.Key);
        }

        SortByPriority();

        var _Animation = new ButtonsAnimationState(m_ActualOrder);
        ResetButtonTimeouts(_Animation);
        m_AnimationQueue.Enqueue(_Animation);

        m_TimeToHideMenu = Time.time + HIDE_MENU_TIMEOUT;

        InvalidateSupportEvents();
    }

    private void ResetButtonTimeouts(ButtonsAnimationState _State)
    {
        foreach (var _Button in m_Buttons)
        {
            _State.SetTimeout(_Button.Key, null);
        }
    }

    /// <summary>
    /// Place -1 is just below the origin at (0, -60). Place p sits at 64 + 68p, so place 2 is at y
    /// = 200.
    /// </summary>
    private Vector2 GetPositionByPlace(int _Place)
    {
        if (_Place < 0)
        {
            return new Vector2(0, -ButtonSize.height);
        }

        return new Vector2(0, 64f + (ButtonSize.height + BUTTONS_OFFSET) * _Place);
    }
}
