/*
 * Keeps one gift-shop dialog and reuses it. The first call builds it. Later calls rebind targets,
 * holder and callbacks and re-enable the existing dialog instead of rebuilding it. Closing only
 * disables the dialog. The instance observes its holder node, and when that holder is destroyed
 * OnDestroyObserver disables the dialog. DestroyInstance removes the dialog outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogGiftsShop : INodeObservable {
    #region Properties
    public static string ID { get { return "UIDialogGiftsShop"; } }
    #endregion

    #region Fields
    /// <summary>
    /// The shared instance. It is dropped and rebuilt when its dialog reads as IsNULL.
    /// </summary>
    private static UIDialogGiftsShop m_Instance;

    private UIDialogModal m_Dialog;
    private UIGiftsShop m_Shop;
    private UINodeObserver m_Holder;

    private Action<Gift> m_Success;
    private Action<bool> m_Failed;
    #endregion

    #region Static methods
    public static void Instantiate(UINodeObserver _Holder, PlayerInfo[] _Targets, Action<Gift> _Success = null, Action<bool> _Failed = null, bool _IsOnlyInitializing = false) {
        // Reuse path: new callbacks, targets and holder replace the old ones. The dialog is shown
        // again only when the call is not just initializing.
        if (m_Instance != null) {
            if (m_Instance.m_Dialog.IsNULL()) {
                m_Instance = null;
            } else {
                m_Instance.m_Dialog.Disable(true);
                m_Instance.m_Success = _Success;
                m_Instance.m_Failed = _Failed;
                m_Instance.m_Shop.Targets = _Targets;
                m_Instance.m_Shop.Holder = _Holder;
                m_Instance.SetHolder(_Holder);

                if (_IsOnlyInitializing == false)
                    m_Instance.m_Dialog.Enable();

                return;
            }
        }

        UIDialogModal dialog = null;
        // close disables rather than removes the dialog, keeping it for the reuse path.
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Disable();
        };

        // The instance must exist before the dialog is built, because the content builder stores
        // the shop on m_Instance.
        m_Instance = new UIDialogGiftsShop {
            m_Success = _Success,
            m_Failed = _Failed,
        };
        dialog = UIDialogModal.Instantiate(UIDialogGiftsShop.ID, new UISize(UICamera.width - 40.0f, Mathf.Min(580.0f, UICamera.height - 60.0f)), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                m_Instance.m_Shop = UIGiftsShop.Create(_Frame, "shop", _FrameRect, _Targets, delegate(Gift _Gift) {
                    m_Instance.Success(_Gift);
                    close();
                }, delegate(Boolean _OpenStore) {
                    m_Instance.Failed(_OpenStore);
                    if (_OpenStore)
                        close();
                }, _Holder);
                return m_Instance.m_Shop.Rect;
            }, close);
        });
        m_Instance.m_Dialog = dialog;
        m_Instance.SetHolder(_Holder);

        // Initializing builds the dialog and hides it at once, so a later call takes the reuse
        // path.
        if (_IsOnlyInitializing)
            close();
    }

    /// <summary>
    /// m_Instance is left set; a later Instantiate rebuilds only if the removed dialog then reads
    /// as IsNULL.
    /// </summary>
    public static void DestroyInstance() {
        if (m_Instance != null)
            m_Instance.Dispose();
    }
    #endregion

    #region Callbacks
    public void OnDestroyObserver() {
        if (m_Dialog.IsNotNULL())
            m_Dialog.Disable();
    }

    private void Success(Gift _Property) {
        if (m_Success != null)
            m_Success(_Property);
    }

    private void Failed(Boolean _OpenStore) {
        if (m_Failed != null)
            m_Failed(_OpenStore);
    }
    #endregion

    #region Methods
    private void Dispose() {
        if (m_Dialog.IsNotNULL())
            m_Dialog.Remove(true);
    }

    /// <summary>
    /// The old holder is unobserved before the new one is observed, so one holder at most observes
    /// this instance; null clears it.
    /// </summary>
    private void SetHolder(UINodeObserver _Holder)
    {
        if (m_Holder != null)
            m_Holder.Unobserve(this);
        m_Holder = _Holder;
        if (m_Holder != null)
            m_Holder.Observe(this);
    }
    #endregion
}
