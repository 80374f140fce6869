/*
 * Fetches daily-bonus info behind a spinner and stores it on the account on success. It then opens
 * the marathon dialog either way: on error the dialog uses whatever info the account already held.
 * The dialog ID reads "UIDialogDailyBonus".
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogMarathon {
    #region Static methods
    public static string ID { get { return "UIDialogDailyBonus"; } }
    #endregion

    public static void Instantiate(Boolean _IsAutoOpenedDialog = true)
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new Network.Packets.SeeDailyBonus(delegate(MarathonInfo r) {
            Account.instance.MarathonInfo = r;
            UIProcessing.DestroyInstance();

            CreateDialog(_IsAutoOpenedDialog);
        }, delegate (String _Error) {
            UIProcessing.DestroyInstance();
            // The error path still opens the dialog and logs the error afterwards.
            CreateDialog(_IsAutoOpenedDialog);
            Print.LogError("See dail bonus error: " + _Error);
        }));
    }
    private static void CreateDialog(Boolean _IsAutoOpenedDialog)
    {
        UIDialogModal dialog = null;
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(ID, new UISize(0.0f, 0.0f), delegate(Rect _Rect) {
            return UIWindowFrame.Create(null, "windowFrame", _Rect, delegate(UINode _Group, Rect _FrameRect) {
                // The auto-opened flag is forwarded to the content together with the close action.
                var _Content = UIMarathon.Create(_Group, "marathon", _FrameRect, _IsAutoOpenedDialog, close);
                return _Content.Rect;
            }, close);
        });
    }
}
