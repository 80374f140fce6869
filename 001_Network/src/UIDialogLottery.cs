/*
 * Requests the lottery ticket from the server behind a spinner, then builds the lottery dialog. On
 * error the dialog is built with a null lottery only when _ShowWhenNoTickets is set. Each dialog
 * loads its skin from Resources and releases it on removal through UnloadUnusedAssets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogLottery {
    #region Static methods
    public static void Instantiate(bool _ShowWhenNoTickets) {
        UIProcessing.Instantiate();
        Action<LotteryDesc> createDialog = delegate(LotteryDesc _Lottery) {
            // On HD the standard size is scaled by 0.75, e.g. 1000x800 would become 750x600.
            Vector2 _Size = UIFancyWindow.StandardSize;
            if (AppConfig.IS_HD)
                _Size *= 0.75f;
            UIDialogModal dialog = null;
            Action close = delegate {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };

            // Unused assets are unloaded before the skin is loaded.
            Resources.UnloadUnusedAssets();
            UILottery.UISettings _Settings = new UILottery.UISettings();
            _Settings.Skin = (UISkin)Resources.Load("Skins/Lottery", typeof(UISkin));
            // A missing skin is only logged; the content is still built, with a null skin.
            if (_Settings.Skin == null)
                Print.LogError("Cant load skin for lottery");
            if (_Settings.Skin != null)
                UIRender.ValidateSkin(_Settings.Skin);

            dialog = UIDialogModal.Instantiate("LotteriDialog", new UISize(_Size.x, _Size.y), delegate(Rect _DialogRect) {
                // The pivot node is offset by half the dialog width. The frame fills the pivot's
                // local rect, and the pivot is passed to the lottery content and returned as the
                // dialog root.
                UINode pivot = UINode.Create(null, "dialog_pivot", new Rect(_DialogRect.width * 0.5f, 0f, _DialogRect.width, _DialogRect.height));

                UIWindowFrame.Create(pivot, "window", pivot.RectInLCS, delegate(UINode _Frame, Rect _FrameRect) {
                    var _Content = UILottery.Instantiate(_Frame, "Lottery", _FrameRect, _Lottery, _Settings, close, pivot);
                    return _Content.Rect;
                }, close, new RectOffset(), UIRender.GetStyle("fancy_dialog_bg"), _Rays: false, _MiniTileStyle: UIRender.GetStyle("fancy_dialog_bg_pattern"));

                return pivot;
            });
            dialog.OnRemove += delegate(UINode _Node) {
                // References are cleared first so the skin counts as unused when
                // UnloadUnusedAssets runs.
                _Settings.Skin = null;
                _Settings = null;
                Resources.UnloadUnusedAssets();
            };
        };

        GameClient.instance.Send(new Network.Packets.SeeLotteryTicket(delegate(LotteryDesc _Lottery) {
            UIProcessing.DestroyInstance();
            createDialog(_Lottery);
        }, delegate(String _Error) {
            UIProcessing.DestroyInstance();
            Print.LogError(String.Format("Error see lottery ticket: " + _Error));
            if (_ShowWhenNoTickets)
                createDialog(null);
        }));
    }
    #endregion
}
