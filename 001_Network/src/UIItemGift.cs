/*
 * Shows a gift purchase panel for one or more target players and builds its purchase actions.
 * GetBuyAction returns a closure that checks funds, shows a processing overlay and sends a BuyGift
 * packet. On the reply it closes the overlay and either stores the gift on the targets and reports
 * success, or shows or skips an error and calls _Failed(false). Create lays out the icon frame,
 * description area, an expiration warning and a buy button. With several targets it also adds a
 * buy-for-all button and widens the panel to at least 600.
 */
using System;
using Network.Packets;
using UnityEngine;

public class UIItemGift : UIItemBase
{
    public const float IMAGE_SIZE = 92f;
    public const float FRAME_SIZE = 165f;
    /// <summary>
    /// Callbacks and targets are stored so Create can hand them to GetBuyAction for the buttons.
    /// </summary>
    private Action<Gift> m_Success;
    private Action<bool> m_Failed;
    private PlayerInfo[] m_Targets;

    public UIItemGift()
    {
    }

    public static UIItemGift Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Gift, PlayerInfo[] _Targets, Action<Gift> _Success, Action<bool> _Failed)
    {
        UIItemGift uiItemGift = UITools.CreateObject<UIItemGift>(_Group, _ID);
        uiItemGift.Create(_Rect, _Gift, _Targets, _Success, _Failed);
        return uiItemGift;
    }

    public static System.Action GetBuyAction(bool _ForEveryone, ShopItem _Gift, PlayerInfo[] _Targets, Action<Gift> _Success, Action<bool> _Failed)
    {
        if (_ForEveryone)
        {
            return (System.Action)(() =>
            {
                // VIP gifts need coins for the cost times the number of targets, for example 50
                // times 4 gives 200. Other gifts need chips for the same total, but 0 when the
                // account is VIP and the gift is not a property.
                bool flag = _Gift.IsVIP
                    ? GameManager.instance.IsEnoughCoins(_Gift.Cost * _Targets.Length, _Failed, "NOT_ENOUGH_COINS_TITLE", null)
                    : GameManager.instance.IsEnoughChips(Account.instance.Info.Vip && !_Gift.IsProperty ? 0L : _Gift.Cost * _Targets.Length, _Failed, "NOT_ENOUGH_CHIPS_TITLE", null);
                if (flag)
                {
                    UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_GIFT_PROCESS"));
                    // BuyGift gets three callbacks: success with the gift, error with a message,
                    // and a third with no argument that only closes the overlay and reports
                    // failure.
                    GameClient.instance.Send(new BuyGift(_Gift.TypeID, _Targets, (Action<Gift>)(_PropGift =>
                    {
                        UIProcessing.DestroyInstance();
                        foreach (PlayerInfo target in _Targets)
                        {
                            // Every target gets the same returned gift object.
                            target.Gift = _PropGift;
                        }
                        if (_Success != null)
                        {
                            _Success(_PropGift);
                        }
                        // Unity's Object-to-bool conversion is false when the shop manager is
                        // missing or destroyed, so AddToPopular is skipped.
                        if (!(bool)(UnityEngine.Object)ShopManager.instance)
                        {
                            return;
                        }
                        ShopManager.instance.AddToPopular(_Gift.TypeID);
                    }), (Action<string>)(_Error =>
                    {
                        UIProcessing.DestroyInstance();
                        string _Descr;
                        // More than one target selects the plural error text and log key.
                        if (_Targets.Length > 1)
                        {
                            _Descr = Language.Get("ERROR_PACKET_BUY_GIFTS");
                            StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFTS");
                        }
                        else
                        {
                            _Descr = Language.Get("ERROR_PACKET_BUY_GIFT");
                            StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFT");
                        }
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Descr, true, UIDialog.BehaviourType.HideIfHidden, false);
                        if (_Failed == null)
                        {
                            return;
                        }
                        _Failed(false);
                    }), (Action)(() =>
                    {
                        UIProcessing.DestroyInstance();
                        if (_Failed == null)
                        {
                            return;
                        }
                        _Failed(false);
                    })));
                }
                else
                {
                    if (_Failed == null)
                    {
                        return;
                    }
                    _Failed(false);
                }
            });
        }
        // The single path buys only for _Targets[0], so the array needs at least one element.
        // Funds are checked by the item's own IsEnoughMoney.
        return (System.Action)(() =>
        {
            if (_Gift.IsEnoughMoney(_Failed))
            {
                UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_GIFT_PROCESS"));
                GameClient.instance.Send(new BuyGift(_Gift.TypeID, new PlayerInfo[1]
                {
                    _Targets[0]
                }, (Action<Gift>)(_PropGift =>
                {
                    UIProcessing.DestroyInstance();
                    _Targets[0].Gift = _PropGift;
                    if (_Success != null)
                    {
                        _Success(_PropGift);
                    }
                    if (!(bool)(UnityEngine.Object)ShopManager.instance)
                    {
                        return;
                    }
                    ShopManager.instance.AddToPopular(_Gift.TypeID);
                }), (Action<string>)(_Error =>
                {
                    UIProcessing.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_BUY_GIFT"), true, UIDialog.BehaviourType.HideIfHidden, false);
                    StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFT");
                    if (_Failed == null)
                    {
                        return;
                    }
                    _Failed(false);
                }), (Action)(() =>
                {
                    UIProcessing.DestroyInstance();
                    if (_Failed == null)
                    {
                        return;
                    }
                    _Failed(false);
                })));
            }
            else
            {
                if (_Failed == null)
                {
                    return;
                }
                _Failed(false);
            }
        });
    }

    public void Create(Rect _Rect, ShopItem _Gift, PlayerInfo[] _Targets, Action<Gift> _Success, Action<bool> _Failed)
    {
        this.m_Success = _Success;
        this.m_Failed = _Failed;
        this.m_Targets = _Targets;
        // More than one target means a wider panel and a second buy-for-all button.
        bool flag = _Targets.Length > 1;
        // A new style is built from the shared one, and its colour is then changed for this
        // warning only.
        UIStyle style = new UIStyle(UIRender.GetStyle("show_buy_window_gift_warning"));
        string str = string.Empty;
        // Property gifts get no warning. str stays empty and only its measured height is used.
        if (!_Gift.IsProperty)
        {
            if (_Gift.Expiration > 0)
            {
                // Integer division by 24, for example 72 gives 3 and 30 gives 1.
                int num = _Gift.Expiration / 24;
                str = Utility.StringFormat(Language.Get("GIFT_EXPIRES_WARNING_VIP"), new object[1]
                {
                    (object) num
                });
                style.FontColor = Color.yellow;
            }
            else
            {
                str = Language.Get("GIFT_EXPIRES_WARNING");
                style.FontColor.a = 0.5f;
            }
        }
        float height = style.CalcScreenHeight(str, _Rect.width, true);
        // The minimum height adds the warning's height to 297, so the warning fits above the
        // buttons.
        this.Create(_Rect, _Gift, flag ? 600f : 0.0f, (float) (297.0 + (double) height));
        // With no description the 165 frame is centered. For width 360 that is x 97.5. Otherwise
        // it sits at x 25, left of the description frame.
        Rect _Area1_1 = new Rect(this.HasDescription ? 25f : (this.RectInLCS.width - 165f) * 0.5f, 55f, 165f, 165f);
        // The description frame starts at 200 and ends 25 before the right edge.
        Rect _Area1_2 = new Rect(200f, 55f, this.RectInLCS.width - 50f - 165f - 10f, 165f);
        // Centers the 92-pixel image in the 165 frame with a 36.5 offset on each side.
        UIUtils.CreateInnerFrame(this, _Area1_1, (System.Action<Rect>) (_Area => this.CreateImage(new Rect(_Area.x + (float) (((double) _Area.width - 92.0) * 0.5), _Area.y + (float) (((double) _Area.height - 92.0) * 0.5), 92f, 92f))), false);
        UIUtils.CreateInnerFrame(this, _Area1_2, (System.Action<Rect>) (_Area => this.CreateDescription(_Area, true)), false);
        Rect _Rect1;
        if (flag)
        {
            // Two 228-wide buttons around the center. For width 600 the first starts at 49 and the
            // second at 323. Both sit 69 above the bottom.
            _Rect1 = new Rect((float) ((double) this.RectInLCS.width * 0.5 - 258.0 - 8.0) + 15f, this.RectInLCS.height - 72f - 30f + 13f + 20f, 228f, 51f);
        }
        else
        {
            // One button, centered the same way with the same +15 shift. For width 360 it starts
            // at 66.
            _Rect1 = new Rect((this.RectInLCS.width - 258f) * 0.5f + 15f, this.RectInLCS.height - 72f - 30f + 13f + 20f, 228f, 51f);
        }
        // The warning spans the full width directly above the buttons, ending at their top edge.
        UIText uiText = UIText.Create(this, "expiration_warning", new Rect(this.RectInLCS.x, _Rect1.y - height, this.RectInLCS.width, height), str, style);
        // The price shown is for one unit. VIP items get the golden style, others the positive
        // one.
        UIButton uiButton1 = UIButton.Create(this, "button_buy", _Rect1, true, false, false, Language.Get("SHOP_BUY_BUTTON") + " " + (object) this.m_Item.GetCost(1), (this.m_Item).IsVIP ? ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Golden) : ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive), GetBuyAction(false, this.m_Item, this.m_Targets, this.m_Success, this.m_Failed), UIButtonHoverModificator.AppearingEffect);
        if (!flag)
            return;
        Rect _Rect2 = new Rect((float) ((double) this.RectInLCS.width * 0.5 + 8.0) + 15f, this.RectInLCS.height - 72f - 30f + 13f + 20f, 228f, 51f);
        // The price shown is for all targets, and the action buys for every target in one packet.
        UIButton uiButton2 = UIButton.Create(this, "button_buy_all", _Rect2, true, false, false, Utility.StringFormat(Language.Get("SHOP_BUY_ALL_BUTTON"), new object[1] { (object) this.m_Item.GetCost(_Targets.Length) }), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral), GetBuyAction(true, this.m_Item, this.m_Targets, this.m_Success, this.m_Failed), UIButtonHoverModificator.AppearingEffect);
    }
}
