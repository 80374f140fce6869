/*
 * Fetches the player's social friends who do not have the app, then lets the player pick friends
 * to invite with a redeem code. A processing spinner covers the fetch and is destroyed once the
 * promise resolves; failure or cancellation shows an error dialog and logs it. On success a picker
 * dialog is built. Confirming a selection closes the picker, shows the spinner again and sends the
 * invite through the same provider, with the provider's invite limit passed to the picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogFriendListInvite {
    public static string ID { get { return "UIDialogFriendListInvite"; } }

    #region Static methods

    public static void Instantiate(string _Redeem, FriendListProviderSocialManager _FriendProvider) {
        // A null provider returns before any spinner is shown.
        if (_FriendProvider == null)
            return;
        UIProcessing.Instantiate();

        var promise = _FriendProvider.GetFriendsWithoutApp();
		promise.OnResolved(() => UIProcessing.DestroyInstance());
		promise.OnFail(s => {
			// A user-cancelled login shows no dialog but is still logged; a null message falls
			// back to the generic text formatted with the social network's name.
			if (s != "USER_CANCELLED_LOGIN")
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), s ?? Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), SocialManager.Instance.SocialName));
			StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
		});
		// Cancellation always shows the generic error text.
		promise.OnCancel(() => {
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), SocialManager.Instance.SocialName));
			StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
		});
        promise.OnSuccess(_FriendList => {
            UIDialogModal dialog = null;
            Action close = delegate {
                if (dialog.IsNotNULL())
                    dialog.Remove();
            };
            dialog = UIDialogModal.Instantiate(UIDialogFriendListInvite.ID, new UISize(840f, 600f), delegate(Rect _DialogRect) {
                return UIWindowFrame.Create(null, "window_invite", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                    UIFriendListInvite _FriendListInvite = UIFriendListInvite.Create(_Frame, "frame_invite", _FrameRect, _FriendList, delegate(List<SocialFriend> _SelectedFriends) {
                        Print.Log("UIDialogFriendListInvite fiends selected " + _SelectedFriends.Count);
                        // The picker closes before the invite request, and a second spinner stays
                        // up until that request resolves.
                        close();
                        UIProcessing.Instantiate();

                        var p = _FriendProvider.InviteFriends(_Redeem, _SelectedFriends);
                        p.OnResolved(UIProcessing.DestroyInstance);
                        // Only failure gives feedback; on success the spinner is simply destroyed.
                        p.OnFail(delegate() {
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("FRIENDS_INVITE_FAILED"));
                            StatisticManager.LogErrorMessage("FRIENDS_INVITE_FAILED");
                        });
                    }, _FriendProvider.InviteLimit);
                    return _FriendListInvite.Rect;
                }, close);
            });
        });
    }
    #endregion
}
