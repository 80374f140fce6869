/*
 * Builds a purchase dialog for one property item shown for a player, and sends buy, gift, sell or
 * remove requests to the game server. The static Create makes the node, and the private Create
 * lays out an icon and a description frame. Unless the item is platinum, it also adds a row of one
 * to three buttons and a balance line. Button actions go to BuyAction or RemoveAction, which show
 * a processing overlay, send a packet and report back through the stored success and failure
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIItemProperty : UIItemBase
{
    #region variables

    /// <summary>
    /// The player the dialog acts on. When it is the current account, the dialog can offer sell and
    /// remove buttons next to buy; otherwise only a gift button is built.
    /// </summary>
    private PlayerInfo m_Target;
    private Property m_Property;
    /// <summary>
    /// Callbacks shared by every request path: m_Success runs after a completed request, and
    /// m_Failed is invoked with false on each failure path in this class.
    /// </summary>
    private Action m_Success;
    private Action<bool> m_Failed;
    #endregion variables

    public UIItemProperty() { }
    #region metods

    /// <summary>
    /// Creates the node under _Group with UITools, then runs the private Create, which stores the
    /// callbacks and property and builds the children.
    /// </summary>
    public static UIItemProperty Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Item, Property _Property,
        PlayerInfo _Target, Action _Success, Action<bool> _Failed)
    {
        UIItemProperty temp = UITools.CreateObject<UIItemProperty>(_Group, _ID);
        temp.Create(_Rect, _Item, _Property, _Target, _Success, _Failed);
        return temp;
    }
    #endregion metods

    #region Override properties
    protected override bool TextToUpper
    {
        get
        {
            return true;
        }
    }
    protected override UIStyle DescriptionTitleStyle
    {
        get
        {
            return UIRender.GetStyle("show_buy_window_property_label_title");
        }
    }
    protected override UIStyle DescriptionLabelStyle
    {
        get
        {
            return UIRender.GetStyle("show_buy_window_property_label_value");
        }
    }
    protected override UIStyle DescriptionTextStyle
    {
        get
        {
            return UIRender.GetStyle("show_buy_window_property_label");
        }
    }

    protected override UIStyle DialogTitleStyle
    {
        get
        {
            return UIRender.GetStyle("property_dialog_title");
        }
    }

    protected override float DefaultDescriptionTitleWidth
    {
        get { return 210f; }
    }

    

    /// <summary>
    /// Balance text: the account's real amount as display currency without a sign, and its gold in
    /// compact form, filled into the PROPERTY_DIALOG_BALANCE template and upper-cased.
    /// </summary>
    private string AmountText
    {
        get
        {
            return Language.Format("PROPERTY_DIALOG_BALANCE",
                    Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, allowIntegers: true, addSign: false),
                    Utility.CashToCompactString(Account.instance.Info.Gold)).ToUpperInvariant();
        }
    }
    #endregion Override properties


    #region Private methods
    private void Create(Rect _Rect, ShopItem _Item, Property _Property, PlayerInfo _Target, Action _Success, Action<bool> _Failed)
    {
        m_Target = _Target;
        m_Success = _Success;
        m_Failed = _Failed;
        // Base layout call with 664 and a second size that is 238 for platinum items and 372
        // otherwise. Platinum items get the smaller value and, further down, no buttons or balance
        // line.
        Create(_Rect, _Item, 664, _Item.IsPlatinum ? 238 : 372);
        // m_Property must be set before CreateInnerFrame, because its callback calls CreateImage,
        // which reads m_Property and m_Target. The frame is inset 4 left and right, 54 from the
        // top, and 35 (platinum) or 134 from the bottom.
        m_Property = _Property;
        UIUtils.CreateInnerFrame(this, new RectOffset(4, 4, 54, _Item.IsPlatinum ? 35 : 134).Remove(base.RectInLCS),
            _Area =>
                {
                    Vector2 propertySize = new Vector2(128, 128);
                    // Centres the 128x128 icon vertically in the frame area, 38 units from its
                    // left edge.
                    var frame = CreateImage(new Rect(_Area.x + 38, _Area.y + (_Area.height - propertySize.y) / 2, propertySize.x, propertySize.y));

                    // The description starts after the icon plus gaps of 38 and 48, e.g. 128 + 86
                    // = 214 from the area's x. It takes the remaining width, with 26 units of
                    // margin at top and bottom.
                    CreateDescription(new Rect(_Area.x + frame.RectInLCS.width + 38 + 48, _Area.y + 26, _Area.width - frame.RectInLCS.width - 38 - 48, _Area.height - 52), false);
                });

        
        // Platinum items stop here, with no buttons and no balance text.
        if (m_Item.IsPlatinum)
            return;
        
        var buttons = new List<ButtonInfo>();
        if (m_Target.IsAccount)
        {
            // The sell button exists only when copies were bought. It shows the item's sell cost
            // and calls RemoveAction with _IsSell true.
            if (m_Property.BoughtCount > 0)
            {
                buttons.Add(new ButtonInfo()
                {
                    ButtonText = Utility.StringFormat(Language.Get("PROPERTY_SELL_BUTTON"), m_Item.GetSellCost()),
                    ButtonAction = () => RemoveAction(true),
                    ButtonCondition = true,
                    ButtonStyle = UIContentButton.ButtonType.Attention.ToStyle()
                });
            }

            // The remove button is built when something was given or nothing was bought. It is
            // enabled (Condition true, Attention style) only when GivenCount is above zero, so
            // with both counts at zero it shows as disabled.
            if (m_Property.GivenCount > 0 || m_Property.BoughtCount == 0)
            {
                buttons.Add(new ButtonInfo()
                {
                    ButtonText = Language.Get("SHOP_REMOVE_BUTTON"),
                    ButtonAction = () => RemoveAction(false),
                    ButtonCondition = m_Property.GivenCount > 0,
                    ButtonStyle = (m_Property.GivenCount > 0 ? UIContentButton.ButtonType.Attention : UIContentButton.ButtonType.Disabled).ToStyle()
                });
            }
        }
        // The buy or gift button is always added, so the row holds one to three buttons. Its label
        // appends the cost of one unit, and VIP items use the golden style.
        buttons.Add(new ButtonInfo()
        {
            ButtonText = Language.Get(m_Target.IsAccount ? "SHOP_BUY_BUTTON" : "PROPERTY_GIFT_BUTTON") + " " + m_Item.GetCost(1),
            ButtonAction = BuyAction,
            ButtonCondition = true,
            ButtonStyle = m_Item.IsVIP ? UIContentButton.ButtonType.Golden.ToStyle() : UIContentButton.ButtonType.Positive.ToStyle()
        });
        // With fewer than three buttons, each is a fixed 242x52 with 40 spacing; three buttons
        // share the container width with 24 spacing. Example for a 664-wide dialog: the container
        // is 572 wide, two buttons span 524 and start at 46 + 24 = 70; three buttons get
        // floor((572 - 48) / 3) = 174 each and start at 47.
        float buttonSpace = (buttons.Count < 3) ? 40 : 24;
        Rect containerRect = new Rect(46, RectInLCS.height - 70, RectInLCS.width - 92, 70);
        Vector2 buttonSize = (buttons.Count < 3) ? new Vector2(242, 52) : new Vector2(Mathf.FloorToInt((containerRect.width - buttonSpace * (buttons.Count - 1)) / buttons.Count), 52);
        float currentButtonX = containerRect.x + (containerRect.width - (buttonSize.x * buttons.Count + buttonSpace * (buttons.Count - 1))) * 0.5f;
        foreach (var buttonInfo in buttons)
        {
            Rect rect = new Rect(currentButtonX, containerRect.y, buttonSize.x, buttonSize.y);
            UIButton.Create(this, "button_buy", rect, true, false, false, buttonInfo.ButtonText.ToUpperInvariant(), buttonInfo.ButtonStyle, buttonInfo.ButtonAction, UIButtonHoverModificator.AppearingEffect).Condition = buttonInfo.ButtonCondition;
            currentButtonX += buttonSize.x + buttonSpace;
        }
        
        // Balance text is 280 wide, centred horizontally and placed 122 above the bottom, over the
        // button row that occupies the last 70 units.
        UIText.Create(this, "amount", new Rect(RectInLCS.width * 0.5f - 140f, RectInLCS.height - 122f, 280f, 34f),
                AmountText, UIRender.GetStyle("show_buy_window_property_balance_label"));
    }

    private void BuyAction()
    {
        // IsEnoughMoney also receives m_Failed; when it returns false, m_Failed(false) is called
        // here as well.
        if (m_Item.IsEnoughMoney(m_Failed))
        {
            UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_PROPERTY_PROCESS"));
            // BuyGift gets the item type and a one-element target array; buy and gift differ here
            // only in the button label. Each of the three callbacks first closes the processing
            // overlay.
            GameClient.instance.Send(new Network.Packets.BuyGift(m_Item.TypeID, new PlayerInfo[] { m_Target }, _Property =>
            {
                UIProcessing.DestroyInstance();
                if (m_Success != null)
                {
                    m_Success();
                }
            },
            _Error =>
            {
                // Error path: logs the statistic key, shows a modal error dialog, then reports
                // failure.
                UIProcessing.DestroyInstance();
                StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_PROPERTY");
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
                    Language.Get("ERROR_PACKET_BUY_PROPERTY"), true,
                    UIDialog.BehaviourType.HideIfHidden, false);
                if (m_Failed != null)
                {
                    m_Failed(false);
                }
            },
            () =>
            {
                // The third callback closes the overlay and reports failure without showing an
                // error dialog.
                UIProcessing.DestroyInstance();
                if (m_Failed != null)
                {
                    m_Failed(false);
                }
            }));
        }
        else if (m_Failed != null)
        {
            m_Failed(false);
        }
    }

    /// <summary>
    /// Sends RemoveGift for the item type, where _IsSell is true from the sell button and false
    /// from the remove button. The callbacks mirror BuyAction but use the sell error key.
    /// </summary>
    private void RemoveAction(bool _IsSell)
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new Network.Packets.RemoveGift(m_Item.TypeID, _IsSell, () =>
        {
            UIProcessing.DestroyInstance();
            if (m_Success != null)
            {
                m_Success();
            }
        },
        _Error =>
        {
            UIProcessing.DestroyInstance();
            StatisticManager.LogErrorMessage("ERROR_PACKET_SELL_PROPERTY");
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
                Language.Get("ERROR_PACKET_SELL_PROPERTY"), true,
                UIDialog.BehaviourType.HideIfHidden, false);
            if (m_Failed != null)
            {
                m_Failed(false);
            }
        },
        () =>
        {
            UIProcessing.DestroyInstance();
            if (m_Failed != null)
            {
                m_Failed(false);
            }
        }));
    }

    protected override UINode CreateImage(Rect _Rect)
    {
        // Passes the property, a flag that is true only for the own account on non-platinum items,
        // and the platinum flag.
        return UIPropertyIcon.Create(this, "icon", _Rect, m_Property, m_Target.IsAccount && !m_Item.IsPlatinum, m_Item.IsPlatinum);
    }

    #endregion Private methods

    /// <summary>
    /// Per-button data is gathered before layout, because the button count must be known to size
    /// and centre the buttons. ButtonCondition becomes the created UIButton's Condition.
    /// </summary>
    private class ButtonInfo
    {
        public string ButtonText = String.Empty;
        public Action ButtonAction;
        public bool ButtonCondition;
        public UIStyle ButtonStyle;

    }
}
