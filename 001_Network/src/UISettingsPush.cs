/*
 * Builds the push-notification settings panel. It first shows a loader and asks the server for the
 * current settings with GetSettings. When the reply arrives, the loader is removed and CreateView
 * builds five rows, each with a label, a toggle and a description. Each toggle sends
 * UpdateSettings for its PushType and stores the settings returned by the server in
 * m_PushSettings. On error, the panel logs the error and shows a localized message instead. The
 * rows go inside a clipping, draggable scroll view only when they are taller than the frame.
 */
using Network;
using UnityEngine;

public class UISettingsPush : UINode {
    UIDraggable m_ScrollView;

    PushSettings m_PushSettings;

    #region Create methods
    public static UISettingsPush Create(UINode _Parent, string _ID, Rect _Rect) {
        UISettingsPush node = UITools.CreateObject<UISettingsPush>(_Parent, _ID);
        node.Create(_Rect);
        return node;
    }

    public override void Create(Rect _Rect) {
        base.Create(_Rect);

        // Calculate frame area.
        Rect area = new Rect(0, 0, RectInLCS.width, RectInLCS.height - 17);

        // Create frame.
        UIUtils.CreateInnerFrame(this, area, delegate(Rect _Area) {
            UILoader loader = UILoader.Create(this, "loader", _Area, string.Empty);
            // Both callbacks first check that this node still exists, so a reply arriving after
            // the panel was removed is dropped.
            GameClient.instance.Send(
                new Network.Packets.GetSettings((_Response) => {
                if(this.IsNULL()) return;
                loader.Remove();

                // CreateView reads the toggle states from m_PushSettings, so the settings must be
                // stored before it runs.
                m_PushSettings = _Response;
                CreateView(_Area);
            }, (_Error) => {
                if(this.IsNULL()) return;
                Print.LogError(_Error);
                loader.Remove();
                UIText.Create(this, "error", RectInLCS, Language.Get("ERROR_SERVICE_UNAVABLE"), UIRender.GetStyle("menu_message_label"), false);
            }));


        });
    }

    void CreateView(Rect _Area) {
        // The panel is created without a parent and is attached at the end, either to the scroll
        // view or to this node.
        UINode panel = UILinkedList.Create(null, "settings_list", new Rect(0, 0, 740, 0), UILinkedList.Direction.Vertical);

        // Column layout: the label spans x 0 to 260, the switch starts 30 units later at 290 and
        // ends at 434, and the description starts at 464 and is _Area.xMax - 434 - 80 wide.
        Rect rLabel = new Rect(0, 10, 260, 68);
        Rect rSwitch = new Rect(rLabel.xMax + 30, 21, 144, 44);
        Rect rDesc = new Rect(rSwitch.xMax + 30, 10, _Area.xMax - rSwitch.xMax- 80, 68);

        UINode.Create(panel, "empty", new Rect(0, 0, 740, 30), false);

        // Daily bonus playing ---
        float padding = 42f;
        // Mathf.Max(68, 44) is 68, so each row is as tall as its label rather than its 44-unit
        // switch.
        UINode dailyNode = UINode.Create(panel, "daily_bonus", new Rect(padding, 0, _Area.xMax - padding, Mathf.Max(68, 44)));
        UIText.Create(dailyNode, "daily_bonus_label", rLabel, Language.Get("SETTINGS_PUSH_DAILY_BONUS"), UIRender.GetStyle("settings_param_label_right"), false);
        // The callback returns true right after sending, without waiting for the server, and
        // m_PushSettings changes only when the reply comes back.
        UIUtils.CreateToggle(dailyNode, rSwitch, m_PushSettings.ReceiveDailyBonus, (_Value) => {
            GameClient.instance.Send(
                new Network.Packets.UpdateSettings(PushType.DailyBonus, _Value, (_Response) => {
                m_PushSettings = _Response;
            }));
            return true;
        });
        UIText.Create(dailyNode, "daily_bonus_desc", rDesc, Language.Get("SETTINGS_PUSH_DAILY_BONUS_DESC"), UIRender.GetStyle("settings_param_description"), false);

        // Gifts ---
        UINode giftsNode = UINode.Create(panel, "gifts", new Rect(padding, 0, _Area.xMax - padding, Mathf.Max(68, 44)));
        UIText.Create(giftsNode, "gifts_label", rLabel, Language.Get("SETTINGS_PUSH_FRIENDS_ACTIONS"), UIRender.GetStyle("settings_param_label_right"), false);
        // Same pattern as the daily bonus row, but for PushType.Gifts.
        UIUtils.CreateToggle(giftsNode, rSwitch, m_PushSettings.ReceiveGifts, (_Value) => {
            GameClient.instance.Send(
                new Network.Packets.UpdateSettings(PushType.Gifts, _Value, (_Response) => {
                m_PushSettings = _Response;
            }));
            return true;
        });
        UIText.Create(giftsNode, "gifts_desc", rDesc, Language.Get("SETTINGS_PUSH_FRIENDS_ACTIONS_DESC"), UIRender.GetStyle("settings_param_description"), false);

        // Friends actions ---
        UINode friendsNode = UINode.Create(panel, "friends_actions", new Rect(padding, 0, _Area.xMax - padding, Mathf.Max(68, 44)));
        UIText.Create(friendsNode, "friends_actions_label", rLabel, Language.Get("SETTINGS_PUSH_NEW_FRIENDS"), UIRender.GetStyle("settings_param_label_right"), false);
        // Same pattern, for PushType.Friends.
        UIUtils.CreateToggle(friendsNode, rSwitch, m_PushSettings.ReceiveFriendsActivity, (_Value) => {
            GameClient.instance.Send(
                new Network.Packets.UpdateSettings(PushType.Friends, _Value, (_Response) => {
                m_PushSettings = _Response;
            }));
            return true;
        });
        UIText.Create(friendsNode, "friends_actions_desc", rDesc, Language.Get("SETTINGS_PUSH_NEW_FRIENDS_DESC"), UIRender.GetStyle("settings_param_description"), false);

        // Invites -----
        UINode invitesNode = UINode.Create(panel, "invites", new Rect(padding, 0, _Area.xMax - padding, Mathf.Max(68, 44)));
        UIText.Create(invitesNode, "invites_label", rLabel, Language.Get("SETTINGS_PUSH_INVITE"), UIRender.GetStyle("settings_param_label_right"), false);
        // Same pattern, for PushType.Invites.
        UIUtils.CreateToggle(invitesNode, rSwitch, m_PushSettings.ReceiveInvites, (_Value) => {
            GameClient.instance.Send(
                new Network.Packets.UpdateSettings(PushType.Invites, _Value, (_Response) => {
                m_PushSettings = _Response;
            }));
            return true;
        });
        UIText.Create(invitesNode, "invites_desc", rDesc, Language.Get("SETTINGS_PUSH_INVITE_DESC"), UIRender.GetStyle("settings_param_description"), false);

        // Messages -----
        UINode chatMessagesNode = UINode.Create(panel, "messages", new Rect(padding, 0, _Area.xMax - padding, Mathf.Max(68, 44)));
        UIText.Create(chatMessagesNode, "messages_label", rLabel, Language.Get("SETTINGS_PUSH_MESSAGES"), UIRender.GetStyle("settings_param_label_right"), false);
        // Same pattern, for PushType.Messages.
        UIUtils.CreateToggle(chatMessagesNode, rSwitch, m_PushSettings.ReceiveMessages, (_Value) => {
            GameClient.instance.Send(
                new Network.Packets.UpdateSettings(PushType.Messages, _Value, (_Response) => {
                m_PushSettings = _Response;
            }));
            return true;
        });
        UIText.Create(chatMessagesNode, "messages_desc", rDesc, Language.Get("SETTINGS_PUSH_MESSAGES_DESC"), UIRender.GetStyle("settings_param_description"), false);

        // Empty area -----
        UINode.Create(panel, "empty", new Rect(0, 0, _Area.xMax - padding, 30), false);

        // Check scrolling.
        if(panel.RectInLCS.height - (2 * 30) > _Area.height) {
            m_ScrollView = UIDraggable.Create(this, "settings_draggable", new Rect(0, 4, _Area.width, _Area.height), new Vector2(0, 1), false);
            m_ScrollView.LinkChild(panel);
            m_ScrollView.EnableAttribute(UIAttributeClipping.ID);
            // Dragging moves the panel inside the clipped scroll view.
            m_ScrollView.Movable = panel;
        }
        else {
            // When everything fits, the panel is attached directly with no scrolling.
            this.LinkChild(panel);
        }
    }

    #endregion
}
