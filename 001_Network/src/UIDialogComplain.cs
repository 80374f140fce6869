/*
 * Shows a complaint dialog about another player, with their profile summary above four complaint
 * buttons for avatar, status, behaviour and trading. The dialog and the player are kept in static
 * fields. Instantiate sets them, and DrawContent and CloseDialog read them, so a second call
 * replaces the state of the first. Every complaint goes through ComplaintManager with CloseDialog
 * as its completion callback.
 */
using UnityEngine;

using Network;
using Network.Packets;

public class UIDialogComplain
{
  /// <summary>
  /// Shared across calls, so only the most recent dialog can be closed through CloseDialog.
  /// </summary>
  static private UIDialogModal m_Dialog;
  static private PlayerInfo m_PlayerInfo;
  static private UIStyle ActiveStyle
  {
    get
    {
      return UIRender.GetStyle("complain_button");
    }
  }
  static private UIStyle InactiveStyle
  {
    get
    {
      return UIRender.GetStyle("complain_button_inactive");
    }
  }
  static public void Instantiate(PlayerInfo _PlayerInfo)
  {
    m_PlayerInfo = _PlayerInfo;

    System.Action close = () =>
    {
      if (m_Dialog.IsNotNULL())
      {
        m_Dialog.Remove();
      }
    };

    m_Dialog = UIDialogModal.Instantiate("DialogComplain", new UISize(530f, 440f),
      (Rect _DialogRect) =>
      {
        // DrawContent reads m_PlayerInfo, which has already been set above.
        return UIWindowFrame.Create(null, "window", _DialogRect, DrawContent, close);
      },
      true, isPriority: UIPriority.Dialog);
  }

  static private Rect DrawContent(UINode _Frame, Rect _FrameRect)
  {
    UIImage.Create(_Frame, "exclamation_sign", new Rect(40f, 20f, 40f, 34f), UIRender.GetStyle("error_icon_complain"));

    UIText.Create(_Frame, "title",
        new Rect(_FrameRect.x + 50.0f, _FrameRect.y, _FrameRect.width - 100.0f, 50.0f),
        Language.Get("POKER_COMPLAIN_TITLE"), UIRender.GetStyle("complain_title")
    );

    // The 2 by 2 button grid is placed from this area: columns at x−5 and x+235, rows at y+160 and
    // y+230, and each button is 230 by 70.
    Rect buttonAreaRect = new Rect(_FrameRect.x + 20.0f, _FrameRect.y + 60.0f, _FrameRect.width - 40.0f, 150.0f);
    UIUtils.CreateInnerFrame(_Frame, buttonAreaRect, null, Account.instance.EnableMultiview);

    UIPlayerProfileLite.Create(_Frame, "player_avatar", new Rect(buttonAreaRect.x + 10.0f, buttonAreaRect.y + 10.0f, 460.0f, 130.0f),
        m_PlayerInfo, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Location);

    // An empty avatar gives the inactive style, and the click then does nothing; the status button
    // below works the same way.
    UIButton.Create(_Frame, "complain_button", new Rect(buttonAreaRect.x - 5f, buttonAreaRect.y + 160f, 230f, 70f),
        Language.Get("POKER_COMPLAIN_AVATAR"), string.IsNullOrEmpty(m_PlayerInfo.Avatar) ? InactiveStyle : ActiveStyle, () =>
    {
      if (!string.IsNullOrEmpty(m_PlayerInfo.Avatar))
      {
        ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Avatar, CloseDialog);
      }
    });
    UIButton.Create(_Frame, "complain_button", new Rect(buttonAreaRect.x + 235f, buttonAreaRect.y + 160f, 230f, 70f),
        Language.Get("POKER_COMPLAIN_STATUS"), string.IsNullOrEmpty(m_PlayerInfo.Status) ? InactiveStyle : ActiveStyle, () =>
    {
      if (!string.IsNullOrEmpty(m_PlayerInfo.Status))
      {
        ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Status, CloseDialog);
      }
    });
    // Behaviour and trading complaints are always available, whatever the profile holds.
    UIButton.Create(_Frame, "complain_button", new Rect(buttonAreaRect.x - 5f, buttonAreaRect.y + 230f, 230f, 70f),
        Language.Get("POKER_COMPLAIN_BEHAVE"), ActiveStyle, () => { ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Behave, CloseDialog); });
    UIButton.Create(_Frame, "complain_button", new Rect(buttonAreaRect.x + 235f, buttonAreaRect.y + 230f, 230f, 70f),
        Language.Get("POKER_COMPLAIN_TRADING"), ActiveStyle, () => { ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Trading, CloseDialog); });

    return _FrameRect;
  }
  /// <summary>
  /// Passed to each complaint call; does nothing when the dialog is already gone.
  /// </summary>
  private static void CloseDialog()
  {
    if (m_Dialog.IsNotNULL())
    {
      m_Dialog.Remove();
    }
  }
}
