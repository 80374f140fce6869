/*
 * Decides how a player buys chips to sit at a table: it opens a buy-in dialog, accepts the only
 * possible amount at once, or reports that there are too few chips.
 */
using System;

public class UIDialogChipsBuyInGame
{
  public static void Instantiate(Table _Table, TableInfo _Info, UINodeObserver _Holder, Action<long, bool> _Success, Action _Fail, bool _AutoRebuyEnabled, int? _Place = null)
  {
    // Starts from the account's real amount and adds the chips of account players who are not
    // leaving, so chips already on the table count.
    double balance = Account.instance != null ? Account.instance.Info.RealAmount : 0;
    if (_Table.IsNotNULL())
    {
      foreach (PlayerBase p in _Table.Players)
      {
        if (p != null && p.Info != null && p.Info.IsAccount && !p.Leave)
          balance += p.Money;
      }
    }

    long mindBuy = _Info.Buyin.MinBuyin;

    // Capped at MaxBuyin; with no account it is 0, so a positive minimum falls to the last branch.
    // For a balance of 200 with a minimum of 200, it succeeds with 200 and shows no dialog.
    var maxBuy = Account.instance != null
                 ? (long) Math.Min(balance, _Info.Buyin.MaxBuyin)
                 : 0;

    if (maxBuy > mindBuy)
    {
      // A seat is reserved first when the player is not seated, meaning there is no table, no
      // session, or the player is spectating.
      if (_Table.IsNULL() || _Table.Session == null || _Table.Session.Spectate)
      {
        Print.Log($"Reserve place = {_Place}, DeskID = {_Info.ID}");
        // send reserve
        GameClient.instance.Send(new Network.Packets.Reserve(_Info.ID, _Place));
      }

      UIDialogNotification.Instantiate((_Group, _ID, _Rect, _Close) =>
          {
            return UIChipsBuyInGame.Create(_Group, _ID, _Rect, _Close, _Success, _Fail, _Info, balance, _AutoRebuyEnabled);
          },
          UIDialog.BehaviourType.HideIfHidden, _Holder: _Holder);
    }
    else if (maxBuy == mindBuy)
    {
      if (_Success != null)
        _Success(maxBuy, _AutoRebuyEnabled);
    }
    else
    {
      GameManager.instance.IsEnoughChips(mindBuy, null, "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY",_Fail);
    }
  }
}
