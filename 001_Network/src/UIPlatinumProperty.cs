/*
 * Shows a platinum reward card for a shop group. It has the platinum item's icon with a lock
 * overlay until unlocked, the item name and description, a claim button for account players, and a
 * progress bar of owned group items. UpdateProperty recomputes the unlocked and claimed state from
 * the player's properties and rebuilds all three containers; each builder removes its old
 * container first, so the method can be called again to refresh. Clicking the icon opens a
 * property dialog. Claiming sends a BuyGift packet and reports through the success and failure
 * callbacks given at creation.
 */
using Network;
using Network.Packets;
using UnityEngine;

public class UIPlatinumProperty : UINode
{
    public static UIPlatinumProperty Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, System.Action<ShopItem> _Success, System.Action<bool> _Failed)
    {
        UIPlatinumProperty result = UITools.CreateObject<UIPlatinumProperty>(_Parent, _ID);
        result.Create(_Rect, _Player, _Group, _Property, _Success, _Failed);
        return result;
    }

    PlayerInfo m_Player;

    ShopClass m_Group;
    Property[] m_Property;
    Property m_PlatinumProperty;
    bool m_Unlocked = false;
    bool m_Claimed = false;
    System.Action<ShopItem> m_Success;
    System.Action<bool> m_Failed;

    UINode m_IconContainer;
    UINode m_InfoContainer;
    UINode m_ProgressContainer;
    
    ShopItem Item { get { return m_Group.PlatinumItem; } }

    /// <summary>
    /// Progress is the number of owned properties in the group and Target is the group's item
    /// count. With 3 of 5, the bar fill is 0.6.
    /// </summary>
    float Progress { get { return m_Property.Length; } }

    float Target { get { return m_Group.ItemsCount; } }

    Rect IconContainerRect { get { return new Rect(20, 18, 180, 180); } }

    /// <summary>
    /// Starts 20 to the right of the 180-wide icon (x 220) and ends 10 short of the right edge.
    /// </summary>
    Rect InfoContainerRect { get { return new Rect(IconContainerRect.xMax + 20, IconContainerRect.y, RectInLCS.width - IconContainerRect.xMax - 30, IconContainerRect.height); } }

    /// <summary>
    /// The progress block sits 135 below the top of the info area and is 128×40.
    /// </summary>
    Rect ProgressContainerRect { get { return new Rect(InfoContainerRect.x, InfoContainerRect.y + 135f, 128, 40); } }

    Rect IconRect { get { return new Rect(0, 0, IconContainerRect.width, IconContainerRect.height); } }

    UIStyle FrameStyle { get { return UIRender.GetStyle("property_image_frame_platinum"); } }

    UIStyle ProgressStyle { get { return UIRender.GetStyle("property_group_progress"); } }

    UISize ProgressSize { get { return ProgressStyle.GetSpriteSize(UIStyleStateType.Normal); } }

    string DescriptionTitle { get { return m_Claimed ? Language.Get("PROPERTY_PLATINUM_DESC_COLLECTED") : Language.Get("PROPERTY_PLATINUM_DESC"); } }

    string ButtonTitle { get { return m_Claimed ? Language.Get("NOTIFICATION_BOX_COLLECTED") : Language.Get("PROPERTY_PLATINUM_BUTTON_GET"); } }

    /// <summary>
    /// The attention style is used only while the reward is claimable; otherwise the disabled style
    /// is used.
    /// </summary>
    UIStyle ButtonStyle { get { return m_Unlocked && !m_Claimed ? ExtensionButtonType.ToStyle(UIContentButton.ButtonType.AttentionRadial) : ExtensionButtonType.ToStyle(UIContentButton.ButtonType.DisabledRadial); } }

    bool ButtonCondition { get { return (m_Unlocked && !m_Claimed); } }

    public void UpdateProperty(ShopClass _Group, Property[] _Property)
    {
        m_Group = _Group;
        // Keeps only the properties belonging to this group; the count of these drives unlocking
        // and progress.
        m_Property = Property.GetPropertyByGroup(_Property, _Group);
        m_PlatinumProperty = Property.GetPropertyByTypeID(_Property, _Group.PlatinumItem.TypeID);

        // Unlocked only when the owned group properties equal the group's item count exactly.
        m_Unlocked = m_Property.Length == _Group.Items.Length;

        // Treated as claimed as soon as the platinum property has a positive count.
        m_Claimed = m_PlatinumProperty.Count > 0;

        CreateIcon();
        CreateInfo();
        CreateProgress();
    }

    void Create(Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, System.Action<ShopItem> _Success, System.Action<bool> _Failed)
    {
        Create(_Rect);

        m_Player = _Player;
        m_Success = _Success;
        m_Failed = _Failed;

        UpdateProperty(_Group, _Property);
    }

    void CreateIcon()
    {
        // Drops the previous icon container so that a refresh does not leave a duplicate.
        if (m_IconContainer.IsNotNULL()) m_IconContainer.Remove();

        m_IconContainer = UINode.Create(this, "icon_container", IconContainerRect, false);

        UIWebImage.Create(m_IconContainer, "icon", IconRect, AtlasManager.instance.PrefetchStoreItemIcon(Item.Icon), true, true, UIScaleMode.ScaleToFit);

        // The dark overlay and lock are drawn only while the reward is neither unlocked nor
        // claimed.
        if (!m_Unlocked && !m_Claimed)
        {
            UIImage.Create(m_IconContainer, "foreground", IconRect, UIRender.GetStyle("white_pattern")).Color = new Color32(16, 16, 16, 128);
            UIImage.Create(m_IconContainer, "lock", IconRect, UIRender.GetStyle("property_platinum_locked"));
        }

        // The frame rect is the icon rect widened by the frame style's padding.
        UIImage.Create(m_IconContainer, "frame", FrameStyle.AddPaddingToRect(IconRect), FrameStyle);

        // An invisible button over the whole icon opens the property dialog.
        UIButton.Create(m_IconContainer, "info_button", IconRect, string.Empty, UIRender.GetStyle("invisible_rect_button"), Info);
    }

    void CreateInfo()
    {
        if (m_InfoContainer.IsNotNULL()) m_InfoContainer.Remove();

        m_InfoContainer = UINode.Create(this, "info_container", InfoContainerRect, false);
        m_InfoContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        UIText.Create(m_InfoContainer, "title", new Rect(0, 0, InfoContainerRect.width, 35), Item.Name.ToUpperInvariant(), UIRender.GetStyle("property_group_title"));
        UIText.Create(m_InfoContainer, "description", new Rect(0, 40, InfoContainerRect.width, 80), DescriptionTitle.ToUpperInvariant(), UIRender.GetStyle("property_group_desc"));

        // Only account players get a claim button.
        if (m_Player.IsAccount)
        {
            // Declared before creation so the click lambda can pass the created button to Claim.
            UIButton button = null;

            button = UIButton.Create(m_InfoContainer, "claim_button", new Rect(InfoContainerRect.width - 210f, 128, 200, 46), true, false, false, ButtonTitle.ToUpperInvariant(), ButtonStyle, () =>
            {
                Claim(button);
            });

            // The button is active only while the reward is unlocked and unclaimed.
            button.Condition = ButtonCondition;
        }
    }

    void CreateProgress()
    {
        if (m_ProgressContainer.IsNotNULL()) m_ProgressContainer.Remove();

        m_ProgressContainer = UINode.Create(this, "progress_container", ProgressContainerRect, false);

        UIText.Create(m_ProgressContainer, "title", new Rect(0, 0, ProgressContainerRect.width - 47, 24), Language.Get("PROPERTY_GROUP_COLLECTED").ToUpperInvariant(), UIRender.GetStyle("property_group_progress_title"));
        // The value text shows progress against target in the short progress format.
        UIText.Create(m_ProgressContainer, "value", new Rect(ProgressContainerRect.width - 47, 0, 47, 24), Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", Progress, Target), UIRender.GetStyle("property_group_progress_count"));

        // The bar sits at the bottom of the container at the progress sprite's height, filled to
        // Progress / Target.
        UIProgressBar.Create(m_ProgressContainer, "progress", new Rect(0, ProgressContainerRect.height - ProgressSize.height, ProgressContainerRect.width, ProgressSize.height), Progress / Target, ProgressStyle, UIRender.GetStyle("property_group_progress_bg"), ProgressSize.height);
    }

    void Info()
    {
        // When the dialog succeeds, the platinum item is forwarded to m_Success; the failure
        // callback is passed through unchanged.
        UIDialogProperty.Instantiate(Item, m_PlatinumProperty, m_Player, () =>
        {
            if (m_Success != null)
                m_Success(Item);
        }, m_Failed);
    }

    void Claim(UIButton _Button)
    {
        // The card is marked claimed and the button is restyled before the request is sent, so
        // ButtonCondition becomes false at once.
        m_Claimed = true;
        _Button.Condition = ButtonCondition;
        _Button.Style = ButtonStyle;

        // Sends BuyGift for the platinum item with this player as the only recipient. The first
        // callback forwards the item to m_Success. The second logs an error and reports false. The
        // third reports false without logging.
        GameClient.instance.Send(new BuyGift(m_Group.PlatinumItem.TypeID, new PlayerInfo[] { m_Player }, (Gift _Property) =>
        {
            if (m_Success != null)
                m_Success(Item);
        }, (string _Message) =>
        {
            StatisticManager.LogErrorMessage("ERROR_CLAIM_PLATINUM_PROPERTY");

            if (m_Failed != null)
                m_Failed(false);
        }, () =>
        {
            if (m_Failed != null)
                m_Failed(false);
        }));
    }
}
