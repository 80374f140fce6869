/*
 * One attached-screenshot row of the support form: a background, a label built from
 * POKER_SUPPORT_DETACH and the current date in the short date pattern, an icon and a full-size
 * delete button. Pressing delete raises AttachDeleted with Title, the attachment name given at
 * creation.
 */
using System;
using UnityEngine;

public class UISupportAttach : UINode
{

    public event Action<string> AttachDeleted;

	public static UISupportAttach Create(UINode _Parent, string _ID, Rect _Rect, string _Name, Action<string> _DeleteScreenshot)
	{
		UISupportAttach result = UITools.CreateObject<UISupportAttach>(_Parent, _ID);
		result.Create(_Rect, _Name, _DeleteScreenshot);
		return result;
	}

    public string Title { get; private set; }

	public void Create(Rect _Rect, string _Name, Action<string> _DeleteScreenshot)
	{
		base.Create(_Rect);
        Title = _Name;
        // Plain assignment replaces any handlers already subscribed, leaving only
        // _DeleteScreenshot.
        AttachDeleted = _DeleteScreenshot;
        UIImage.Create(this, "attach_button_back", RectInLCS, UIRender.GetStyle("support_attach_back"));
        // The label is inset 50 units from each side; the date is taken when the row is built.
        UIText.Create(this, "label", new Rect(50f, RectInLCS.y,
            RectInLCS.width - 100, RectInLCS.height), Utility.StringFormat(Language.Get("POKER_SUPPORT_DETACH"), DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern)), style: UIRender.GetStyle("support_item_label"));
        UIImage.Create(this, "attach_button", RectInLCS, UIRender.GetStyle("support_attach_img"));
        UIButton.Create(this, "delete_button", RectInLCS, string.Empty, UIRender.GetStyle("support_delete_attach"), DeleteScreenshot);
	}

    private void DeleteScreenshot()
    {
        if (AttachDeleted != null)
        {
            AttachDeleted(Title);
        }
    }
}
