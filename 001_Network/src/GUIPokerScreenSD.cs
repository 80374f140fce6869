/*
 * Builds the SD poker table screen on top of GUIPokerScreen. A top row holds a popup button group,
 * a store button and an optional screenshot button. Lock and speech buttons sit at the side above
 * the control bar, chat and hint buttons sit inside the bar, and clock, connection and battery
 * indicators sit on top. Create subscribes to static events that DoDestroy removes, and both
 * handlers and the collection notification surface activity through the popup group. Update
 * re-checks the speech-kit setting every frame so the speech button and its overlay follow it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerScreenSD : GUIPokerScreen
{
    private enum SideButtonPlace
    {
        TOP,
        LEFT,
        RIGHT
    }

    private const float SIDE_BUTTON_SIZE = 60f;

    private const float TOP_BUTTON_HEIGHT = 47f;

    private const float TOP_BUTTONS_OFFSET = 6f;

    private const float TOP_BUTTONS_INIT_OFFSET = 11f;

    private const float ELEMENT_OFFSET = 4f;

    private const float SIDE_BUTTONS_TRANSPARENCY = 0.8f;

    private const float SCREEN_BOTTOM_OFFSET = 7f;

    private const float BLINK_PAUSE = 0.3f;

    /// <summary>
    /// Null when controls were not requested; CheckVRButton returns early in that case.
    /// </summary>
    private UINode m_VrButton;

    /// <summary>
    /// Speech-recognition overlay opened by the speech button; it is checked with IsNULL before
    /// another is created.
    /// </summary>
    private UISpeechRec m_SpeechRec;

    private UIPopupButtons m_PopupButtons;

    private UIButton m_ShopButton;

    private UILabelInCircle m_PopupButtonsQty;

    public override void Create(Rect _Rect, PokerBase _Table, bool _CreateControls)
    {
        // Runs first, ahead of everything below that reads RectInLCS and Table.
        Create(_Rect, _Table);
        // These static events keep a reference to this screen until DoDestroy unsubscribes;
        // without that, a destroyed screen would still receive messages and quest updates.
        EventSink.MessageEnqueue += OnMessageReceive;
        DailyQuestManager.OnUpdateQuest += OnQuestUpdated;
        CreateButtons(_CreateControls);
        CreateIndicators();
        // Replay tables get no chat dialog at start.
        if (!(_Table is PokerReplay))
        {
            UIDialogChat.Instantiate(_Table, UICamera.viewPort, null, true, false, false);
        }
        // Runs after all buttons and indicators exist.
        OnCombinationUpdated();
    }

    public override void OpenChat(string _Text)
    {
        UIDialogChat.Instantiate(Table, UICamera.viewPort, _Text, false, false, false);
    }

    protected override void DoDestroy()
    {
        EventSink.MessageEnqueue -= OnMessageReceive;
        DailyQuestManager.OnUpdateQuest -= OnQuestUpdated;
        base.DoDestroy();
        // The overlay is parented to the table's message root rather than to this screen, so it
        // has to be removed here explicitly.
        if (m_SpeechRec.IsNotNULL())
        {
            m_SpeechRec.Remove(-1f);
        }
    }

    private void Update()
    {
        // Polls without forcing, so only an actual visibility change of the speech button can
        // close the overlay.
        CheckVRButton(false);
    }

    private void OnMessageReceive(MessageReceiveEventArgs _Args)
    {
        // The message button pops up for the configured timeout only while UIMessages is not
        // enabled.
        if (m_PopupButtons.IsNotNULL() && !UIMessages.Enabled)
        {
            m_PopupButtons.ShowButton(PopupButtonType.MESSAGE, RemoteConfig.TableButtonMessageTimeout, false);
        }
    }

    private void OnQuestUpdated(QuestUpdatedEventArgs _args)
    {
        if (m_PopupButtons.IsNotNULL())
        {
            // Three cases: a claimed quest stops the glow; a done but unclaimed quest glows and
            // pops up for the completion timeout; any other update pops up for the update timeout
            // with the last argument true, as CollectionButtonNotify does for updates.
            if (_args.Quest.Claimed)
            {
                m_PopupButtons.GlowButton(PopupButtonType.QUEST, false);
            }
            else if (_args.Quest.Done)
            {
                m_PopupButtons.GlowButton(PopupButtonType.QUEST, true);
                m_PopupButtons.ShowButton(PopupButtonType.QUEST, RemoteConfig.TableButtonQuestCompleteTimeout, false);
            }
            else
            {
                m_PopupButtons.ShowButton(PopupButtonType.QUEST, RemoteConfig.TableButtonQuestUpdateTimeout, true);
            }
        }
    }

    private int GetPopupButtonQty()
    {
        // Badge count for the popup group, built from unread collection items, unread signals and
        // unclaimed quests, e.g. 2 + 1 + 3 = 6; the friends button adds nothing.
        return CollectionManager.instance.GetUnreadCount() + UISignals.GetUnreadCount() + DailyQuestManager.GetUnclaimedQuests();
    }

    protected override void CollectionButtonNotify(bool _StateUpdated)
    {
        if (m_PopupButtons.IsNotNULL())
        {
            // A completed state uses the completion timeout and passes false; a plain update uses
            // the update timeout and passes true.
            m_PopupButtons.ShowButton(PopupButtonType.COLLECTION, _StateUpdated ? RemoteConfig.TableButtonCollectionCompleteTimeout : RemoteConfig.TableButtonCollectionUpdateTimeout, !_StateUpdated);
        }
    }

    private UIStyle Place2Style(SideButtonPlace _Place)
    {
        switch (_Place)
        {
            case SideButtonPlace.LEFT:
                return UIRender.GetStyle("side_button_left");
            case SideButtonPlace.RIGHT:
                return UIRender.GetStyle("side_button_right");
            case SideButtonPlace.TOP:
                return UIRender.GetStyle("side_button_top");
            default:
                // Any value outside the three places yields no style.
                return null;
        }
    }

    private UIButton CrtSideButton(string _ID, Rect _Rect, SideButtonPlace _Place, Action _Action)
    {
        // Side buttons carry no text; their look comes from the placement style plus an icon added
        // afterwards.
        return UIButton.Create(this, _ID, _Rect, string.Empty, Place2Style(_Place), _Action);
    }

    private void CreateButtons(bool _CreateControls)
    {
        // The lock button sits at the right edge, 7 units (SCREEN_BOTTOM_OFFSET) above the control
        // bar.
        Rect lockButtonRect = new Rect(base.RectInLCS.width - SIDE_BUTTON_SIZE, base.RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT - SIDE_BUTTON_SIZE - 7f, SIDE_BUTTON_SIZE, SIDE_BUTTON_SIZE);
        // The 120 is two button heights, so the VR button ends ELEMENT_OFFSET (4) above the lock
        // button: lock top is h - bar - 67 and VR bottom is h - bar - 71.
        Rect vrButtonRect = new Rect(base.RectInLCS.width - SIDE_BUTTON_SIZE, base.RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT - 120f - 7f - 4f, SIDE_BUTTON_SIZE, SIDE_BUTTON_SIZE);
        // Top row: 11 in from the left, then each 60-wide button plus a 6 gap, giving x 11, 77 and
        // 143.
        Rect buttonsRect = new Rect(11f, 0f, 60f, 47f);
        Rect shopButtonRect = new Rect(77f, 0f, 60f, 47f);
        Rect screenshotButtonRect = new Rect(143f, 0f, 60f, 47f);
        // A type missing from the remote priorities gets priority 0.
        Dictionary<PopupButtonType, int> tableButtonPriorities = RemoteConfig.TableButtonPriorities;
        List<PopupButtonConfig> popupButtons = new List<PopupButtonConfig>();
        popupButtons.Add(new PopupButtonConfig
        {
            ButtonType = PopupButtonType.COLLECTION,
            Style = UIRender.GetStyle("poker_collection_icon"),
            Priority = (tableButtonPriorities.ContainsKey(PopupButtonType.COLLECTION) ? tableButtonPriorities[PopupButtonType.COLLECTION] : 0),
            GetCount = CollectionManager.instance.GetUnreadCount,
            Action = delegate
            {
                // With multiview enabled the collection opens as a profile page; otherwise it
                // opens as a standalone dialog.
                if (Account.instance.EnableMultiview)
                {
                    MenuProfile.Instantiate(UIProfile.PageType.Collection);
                }
                else
                {
                    UIDialogCollection.Instantiate();
                }
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_collections", null);
                }
            }
        });
        popupButtons.Add(new PopupButtonConfig
        {
            ButtonType = PopupButtonType.MESSAGE,
            Style = UIRender.GetStyle("poker_mail_icon"),
            Priority = (tableButtonPriorities.ContainsKey(PopupButtonType.MESSAGE) ? tableButtonPriorities[PopupButtonType.MESSAGE] : 0),
            Action = delegate
            {
                MenuSignals.Instantiate(UISignals.PageType.Messages);
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_messages", null);
                }
            },
            GetCount = UISignals.GetUnreadCount
        });
        // Quest and friends entries exist only where they are supported; the friends entry has no
        // GetCount.
        if (DailyQuestManager.QuestsSupported)
        {
            popupButtons.Add(new PopupButtonConfig
            {
                ButtonType = PopupButtonType.QUEST,
                Style = UIRender.GetStyle("poker_dailyq_icon"),
                Priority = (tableButtonPriorities.ContainsKey(PopupButtonType.QUEST) ? tableButtonPriorities[PopupButtonType.QUEST] : 0),
                Action = delegate
                {
                    UIDialogDailyQuests.Instantiate();
                    if (RemoteConfig.LogPokerTableButton)
                    {
                        StatisticManager.LogUIButtonClick("table_button_quests", null);
                    }
                },
                GetCount = DailyQuestManager.GetUnclaimedQuests
            });
        }
        if (InviteManager.IsSupport)
        {
            popupButtons.Add(new PopupButtonConfig
            {
                ButtonType = PopupButtonType.FRIENDS,
                Style = UIRender.GetStyle("poker_friends_icon"),
                Priority = (tableButtonPriorities.ContainsKey(PopupButtonType.FRIENDS) ? tableButtonPriorities[PopupButtonType.FRIENDS] : 0),
                Action = delegate
                {
                    UIDialogFriendsInvite.Instantiate();
                    if (RemoteConfig.LogPokerTableButton)
                    {
                        StatisticManager.LogUIButtonClick("table_button_friends", null);
                    }
                }
            });
        }
        m_PopupButtons = UIPopupButtons.Create(this, "popup_buttons", buttonsRect, UIRender.GetStyle("poker_menu_icon"), popupButtons);
        // Exposes the group's collection entry as the inherited CollectionButton.
        CollectionButton = m_PopupButtons.GetButtonByType(PopupButtonType.COLLECTION);
        // Badge anchored 2 right of the group and 8 above its bottom, at (73, 39), showing
        // GetPopupButtonQty.
        UILabelInCircle.Create(this, "panel_count_store", new Vector2(buttonsRect.xMax + 2f, buttonsRect.yMax - 8f), GetPopupButtonQty, TextAnchor.MiddleRight, null, -1f);
        // The panel background's padding shrinks the chat and hint rects before their buttons are
        // created.
        RectOffset padding = UIRender.GetStyle("poker_panel_bg").Padding;
        // Tutorials get no chat even when controls are requested.
        if (_CreateControls && !IsTutorial())
        {
            // Chat takes a LEFT_OFFSET + 4 wide slot at the right end of the control bar.
            Rect chatRect = new Rect(base.RectInLCS.width - (GUIPokerControlBarSD.LEFT_OFFSET + 4f) - (GUIPokerControlBarSD.ELEMENTS_OFFSET - 4), base.RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT, GUIPokerControlBarSD.LEFT_OFFSET + 4f, GUIPokerControlBarSD.PANEL_HEIGHT);
            Chat = GUIPokerScreenButton.Create(this, "chat_root", padding.Remove(chatRect), delegate
            {
                OpenChat(null);
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_chat", null);
                }
            }, UIRender.GetStyle("poker_chat_icon"));
        }
        if (_CreateControls)
        {
            UIButton lockButton = CrtSideButton("side_button_lock", lockButtonRect, SideButtonPlace.RIGHT, delegate
            {
                ShowBlockDialog();
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_block", null);
                }
            });
            lockButton.SetAlpha(SIDE_BUTTONS_TRANSPARENCY);
            UIImage.Create(lockButton, "icon", lockButton.RectInLCS, UIRender.GetStyle("poker_block_icon"), false);
        }
        if (_CreateControls)
        {
            // The speech button toggles the overlay: it opens one if none exists and otherwise
            // removes the open one.
            m_VrButton = CrtSideButton("side_button_vr", vrButtonRect, SideButtonPlace.RIGHT, delegate
            {
                if (m_SpeechRec.IsNULL())
                {
                    m_SpeechRec = UISpeechRec.Instantiate(Table.UIRootForMessage, new Vector2(UICamera.width - vrButtonRect.width, 575f), Table);
                }
                else
                {
                    m_SpeechRec.Remove(-1f);
                }
            });
            m_VrButton.SetAlpha(SIDE_BUTTONS_TRANSPARENCY);
            UIImage.Create(m_VrButton, "icon", m_VrButton.RectInLCS, UIRender.GetStyle("poker_vr_icon"), false);
            // The forced check applies the tutorial and speech-kit visibility right after
            // creation.
            CheckVRButton(true);
        }
        if (!IsTutorial())
        {
            Rect hintRect = new Rect(GUIPokerControlBarSD.ELEMENTS_OFFSET - 4, base.RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT, GUIPokerControlBarSD.RIGHT_OFFSET + 4f, GUIPokerControlBarSD.PANEL_HEIGHT);
            Action action = delegate
            {
                UIDialogCardCombinations.Instantiate(Table, new Rect(12f, 9f, 322f, 597f));
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_combination", null);
                }
            };
            // Replay tables use a plain UIButton with the same action instead of
            // GUIPokerScreenButton.
            if (!base.Table.Replay)
            {
                GUIPokerScreenButton.Create(this, "hint_root", padding.Remove(hintRect), action, UIRender.GetStyle("poker_hints_icon"));
            }
            else
            {
                UIButton.Create(this, "hint_root_replay", padding.Remove(hintRect), string.Empty, UIRender.GetStyle("poker_hints_icon"), action);
            }
            // The highlight label covers the unpadded hint slot and ignores events, so clicks
            // reach the hint button beneath it.
            m_HighlightLabel = UILabel.Create(this, "side_button_combination_h", hintRect, string.Empty, UIRender.GetStyle("poker_button_highlighted"));
            m_HighlightLabel.IgnoreEvents = true;
        }
        // The store button is created in every mode, tutorial and replay included, and logs its
        // click without checking LogPokerTableButton.
        m_ShopButton = CrtSideButton("side_button_store", shopButtonRect, SideButtonPlace.TOP, delegate
        {
            StatisticManager.LogUIButtonClick("side_button_store", null);
            MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
        });
        UILabelInCircle.Create(this, "panel_count_store", new Vector2(m_ShopButton.Rect.xMax + 2f, m_ShopButton.Rect.yMax - 8f), UIStore.GetUnreadCount, TextAnchor.MiddleRight, null, -1f);
        if (UIScreenshot.IsSupport)
        {
            ScreenshotButton = CrtSideButton("side_button_screenshot", screenshotButtonRect, SideButtonPlace.TOP, delegate
            {
                TakeScreenshot();
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("table_button_screenshot", null);
                }
            });
        }
        // ScreenshotButton is an inherited member, so the icon is added whenever it is set, not
        // only when the branch above set it.
        if (ScreenshotButton.IsNotNULL())
        {
            UIImage.Create(ScreenshotButton, "icon", ScreenshotButton.RectInLCS, UIRender.GetStyle("poker_screenshot_icon"));
        }
        UIImage.Create(m_ShopButton, "icon", m_ShopButton.RectInLCS, UIRender.GetStyle("poker_shop_icon"));
    }

    private void CheckVRButton(bool _Forced = false)
    {
        // No VR button exists when controls were not requested.
        if (m_VrButton.IsNULL())
        {
            return;
        }
        bool changed = _Forced;
        // In a tutorial the button is hidden but changed stays as passed, so only a forced call
        // can close an open overlay here.
        if (IsTutorial())
        {
            m_VrButton.gameObject.SetActive(false);
        }
        else if (Account.instance.EnableSpeechKit && !m_VrButton.gameObject.activeSelf)
        {
            m_VrButton.gameObject.SetActive(true);
            changed = true;
        }
        else if (!Account.instance.EnableSpeechKit && m_VrButton.gameObject.activeSelf)
        {
            m_VrButton.gameObject.SetActive(false);
            changed = true;
        }
        // The overlay closes only when the button ends up hidden after a change, e.g. when the
        // speech kit is switched off mid-game.
        if (changed && m_VrButton.IsNotNULL() && !m_VrButton.gameObject.activeSelf && m_SpeechRec.IsNotNULL())
        {
            m_SpeechRec.Remove(-1f);
        }
    }

    private bool IsTutorial()
    {
        return Table.IsTutorial;
    }

    private void CreateIndicators()
    {
        UIStyle style = UIRender.GetStyle("indicator_clock");
        // The clock rect is sized from a sample time of 23:59:59, formatted with the same culture
        // short time pattern the clock is given.
        string sampleTime = new DateTime(9999, 12, 31, 23, 59, 59).ToString(CultureManager.ShortTimePattern);
        float clockWidth = style.CalcScreenWidth(sampleTime);
        // The clock starts 20 right of centre and the battery follows directly after it; the
        // connection indicator spans from 76 to 36 left of centre.
        float clockX = base.RectInLCS.width / 2f + 20f;
        UITimeIndicator.Create(this, "indicator_clock", new Rect(clockX, 0f, clockWidth, 24f), style);
        UISignalIndicator.Create(this, "indicator_connection", new Rect(base.RectInLCS.width / 2f - 76f, 7f, 40f, 8f));
        UIChargeIndicator.Create(this, "indicator_battery", new Rect(clockX + clockWidth, 0f, 32f, 24f));
    }
}
