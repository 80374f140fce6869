/*
 * Checks whether the player may send chips to another player, then opens the send dialog or an
 * error. A processing overlay shows first. The account must hold at least MIN_ACCOUNT_MONEY, and
 * then the server's transfer limit is fetched and compared with DAILY_LIMIT, which serves as the
 * minimum transfer. Each failure path shows a text dialog and logs its message key to statistics.
 */
using Network;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogChipsSend
{
  private const double MIN_ACCOUNT_MONEY = 30000;
  private const double DAILY_LIMIT = 1000;

  public static void Instantiate(PlayerInfo _Player, Action _Success = null, Action _Fail = null)
  {
    UIProcessing.Instantiate();

    if (Account.instance.Info.RealAmount >= MIN_ACCOUNT_MONEY)
    {
      GameClient.instance.Send(new Network.Packets.GetTransferLimit(
        (long _Limit) => {
          UIProcessing.DestroyInstance();
          double _minMoney = DAILY_LIMIT;
          // The sendable maximum is the lower of the limit and the balance. With a limit of 800
          // and a balance of 50000 it is 800, which is below 1000, so the error dialog shows 800
          // and 1000.
          double _maxMoney = Math.Min(_Limit, Account.instance.Info.RealAmount);

          // Covers both a zero limit and a maximum below the minimum. OK calls _Fail, and a store
          // button is added only when UIChipsSend.CanBuyChips is true.
          if (_Limit == 0 || _maxMoney < _minMoney)
          {
            List<UIContentButton> buttons = new List<UIContentButton>();
            buttons.Add(new UIContentButton
            {
              Text = Language.Get("GENERAL_OK"),
              Delegate = _Fail
            });
            if (UIChipsSend.CanBuyChips)
            {
              buttons.Add(new UIContentButton { Text = Language.Get("DIALOG_CHIPS_TRANSFER_BUY"), Delegate = () => {
                SendChipsOverMax(_Player, _Success);
              } });
            }

            string text = _Limit == 0 ? Language.Get("ERROR_EXCEEDED_DAILY_SENDING_LIMIT") : Utility.StringFormat(Language.Get("ERROR_AVAILABLE_LESS_THEN_MIN"), _maxMoney, _minMoney);
            string title = Language.Get("DIALOG_CHIPS_TRANSFER_TITLE");
            // The full design is used only when OK is the single button.
            bool fullDesign = buttons.Count < 2;
            UIDialogText.Instantiate("error_chips", new UISize(740f, 100f), title, text, buttons.ToArray(),
              true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, fullDesign);

            if (_Limit == 0)
            {
              StatisticManager.LogErrorMessage("ERROR_EXCEEDED_DAILY_SENDING_LIMIT");
            }
            else
            {
              StatisticManager.LogErrorMessage("ERROR_AVAILABLE_LESS_THEN_MIN");
            }
          }
          else
          {
            UIDialogNotification.Instantiate((_Group, _ID, _Rect, _Close) =>
            {
              // The send dialog receives the raw limit, not the balance-capped maximum.
              return UIChipsSend.Create(_Group, _ID, _Rect, _Close, _Success, _Fail, _Player, _Limit);
            },
            UIDialog.BehaviourType.HideIfHidden);
          }
        },
        (_Error) => {
          UIProcessing.DestroyInstance();
          UIProcessing.DestroyInstance();
          UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"),
              true, UIDialog.BehaviourType.HideIfHidden, false);

          StatisticManager.LogErrorMessage("ERROR_PACKET_GET_TRANSFER_LIMIT");
        }));
    }
    else
    {
      UIProcessing.DestroyInstance();
      UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), Language.Get("ERROR_MONEY_MUST_BE_LEAST_30K"),
              true, UIDialog.BehaviourType.HideIfHidden, false);

      StatisticManager.LogErrorMessage("ERROR_MONEY_MUST_BE_LEAST_30K");
    }
  }

  /// <summary>
  /// Runs the success callback, records the button click, and then opens the chips store page for
  /// the same player.
  /// </summary>
  private static void SendChipsOverMax(PlayerInfo _Info, Action _Success)
  {
    if(_Success != null)
    {
      _Success();
    }

    StatisticManager.LogUIButtonClick("send_chips_overmax_store_button");

    PlayerInfo player = _Info;
    MenuStore.Instantiate(UIStore.PageType.Chips, null, player, false);
  }
}
