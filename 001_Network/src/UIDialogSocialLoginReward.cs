/*
 * Asks the server for the social login bonus while a processing indicator is shown, and both reply
 * paths remove the indicator. Only when the bonus is positive does it mark the reward as shown and
 * open a 724x450 modal offering it. The modal tracks whether login was clicked, so removing it
 * logs a close statistic only when the user leaves without clicking login.
 */
using System;
using Network.Packets;
using UnityEngine;

public class UIDialogSocialLoginReward
{
    public static string ID
    {
        get
        {
            return "UIDialogSocialLoginReward";
        }
    }

    public static void Instantiate()
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new SeeFacebookRegBonus(
            (bonus) =>
            {
                UIProcessing.DestroyInstance();
                
                // A zero or negative bonus shows nothing, and the reward is not marked as shown.
                if (bonus <= 0)
                    return;
                
                UIDialogModal dialog = null;
                bool loginClicked = false;
                Account.instance.SocialLoginRewardInfo.Shown();
                Action closeAction = delegate()
                {
                    if(dialog.IsNotNULL())
                        dialog.Remove(false);
                };
                Action loginClickedAction = delegate()
                {
                    StatisticManager.LogSocialLoginRewardLoginClicked();
                    // Set before closing so the removal handler below sees that login was clicked
                    // and skips the close statistic.
                    loginClicked = true;
                    closeAction();
                };
                
                dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(724f, 450f),
                    delegate(Rect _DialogRect)
                    {
                        return UIWindowFrame.Create(null, "window_frame", _DialogRect,
                            delegate(UINode _Frame, Rect _FrameRect)
                            {
                                UISocialLoginRewardContent content = UISocialLoginRewardContent.Create(_Frame,
                                    "social_login_reward_content", _FrameRect, loginClickedAction, bonus);
                                return content.Rect;
                            },
                            closeAction, UIRender.GetStyle("dialog_login_reward_bg"));
                    });
                // Runs on every removal, whether from the frame's close action or after login was
                // clicked.
                dialog.OnRemove += delegate(UINode obj)
                {
                    if (!loginClicked)
                    {
                        StatisticManager.LogSocialLoginRewardCloseClicked();
                    }
                };
            }, 
            () => 
            {
                UIProcessing.DestroyInstance();
            }));
    }

}
