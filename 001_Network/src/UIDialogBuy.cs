/*
 * Builds the purchase dialog for a shop item sent to one or more players. Property items get a
 * modal holding UIItemGift, which runs the purchase itself. Other items get a notification dialog
 * whose buttons come from UIItemGift.GetBuyAction. In both forms the success and failure callbacks
 * are forwarded first, and then the shared close lambda removes the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogBuy
{
  public static string ID
  {
    // This is a format pattern filled with the item's TypeID, so TypeID 7 gives "UIDialogBuy_7"
    // and each item type gets its own dialog ID.
    get { return "UIDialogBuy_{0}"; }
  }

  public static UIDialogModal Instantiate(UINodeObserver _Holder, ShopItem _Gift, PlayerInfo[] _Targets,
    Action<Gift> _Success = null, Action<bool> _Failed = null)
  {
    UIDialogModal dialog = null;
    // Reads the dialog variable when it is called, so it removes whichever dialog the chosen
    // branch assigned.
    Action close = () =>
    {
      if (dialog.IsNotNULL())
      {
        dialog.Remove();
      }
    };

    if (_Gift.IsProperty)
    {
      dialog = UIDialogModal.Instantiate(string.Format(ID, _Gift.TypeID), _Holder, new UISize(360f, 332f),
        (Rect _DialogRect) =>
        {
          return UIWindowFrame.Create(null, "window_buy", _DialogRect,
            (_Frame, _FrameRect) =>
            {       
              UIItemGift buy = UIItemGift.Create(
                _Frame, "frame_buy", _FrameRect, _Gift, _Targets,
                (_Property) =>
                {
                  if (_Success != null)
                    _Success(_Property);

                  close();
                },
                (_OpenStore) =>
                {
                  if (_Failed != null)
                    _Failed (_OpenStore);
                  close();
                }
              );

              return buy.Rect;
            },
            close
          );
        },
        true, _FrameSound: null, isPriority: UIPriority.Dialog,
        _Behaviour: UIDialog.BehaviourType.HideIfHidden);
    }
    else
    {
      var buttons = new List<UIContentButton>();

      // The bulk button appears only for two or more targets and is priced by GetCost with the
      // target count; with one target only the single buy button remains.
      if (_Targets.Length > 1)
      {
        buttons.Add(new UIContentButton
        {
          Text = Utility.StringFormat(Language.Get("SHOP_BUY_ALL_BUTTON"), _Gift.GetCost(_Targets.Length)),
          Delegate = UIItemGift.GetBuyAction(
            true, _Gift, _Targets, (_Item) =>
            {
              if (_Success != null)
                _Success(_Item);
              close();
            },
            (_OpenStore) =>
            {
              if (_Failed != null)
                _Failed(_OpenStore);
              close();
            }),
          Type = UIContentButton.ButtonType.Neutral
        });
      }

      // The single-purchase button is always added and priced at GetCost(1); it is gold for VIP
      // items and silver otherwise.
      buttons.Add(new UIContentButton
      {
        Text = Language.Get("SHOP_BUY_BUTTON") + " " + _Gift.GetCost(1),
        Delegate = UIItemGift.GetBuyAction(false, _Gift, _Targets, (_Item) =>
        {
          if (_Success != null)
            _Success(_Item);
          close();
        }, (_OpenStore) =>
        {
          if (_Failed != null)
            _Failed(_OpenStore);
          close();
        }),
        Type = _Gift.IsVIP ? UIContentButton.ButtonType.GoldSolid : UIContentButton.ButtonType.SilverSolid
      });
      
      // A positive Expiration is divided by 24 for the VIP warning text, so 72 shows 3; zero or
      // less uses the plain warning.
      string description = _Gift.Expiration > 0 ? 
        Utility.StringFormat(Language.Get("GIFT_EXPIRES_WARNING_VIP"), _Gift.Expiration/24) : 
        Language.Get("GIFT_EXPIRES_WARNING");
      
      // The button factory ignores its close argument; the buttons close the dialog through the
      // captured lambda instead.
      dialog = UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Orange,
        Language.Get("SHOP_GIFT_PAGE").ToUpperInvariant(), null,
        UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchStoreItemIcon(_Gift.Icon), false, new UISize(128f, 128f)),
        UIDialogNotificationContent.CreateTexts(_Gift.Name, description, false),
        _Close => buttons.ToArray(),
        UIDialog.BehaviourType.HideIfHidden, _Holder: _Holder);
    }

    return dialog;
  }
}
