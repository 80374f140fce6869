/*
 * Fills the notification content from parts the caller supplies. Create stores the banner data and
 * the three builder delegates before it calls the base Create with the rect and the close action,
 * so they are in place whenever the base class reads the properties. Each property wraps a stored
 * delegate and supplies this node and m_Close. A null delegate makes its property return null.
 */
using System;
using UnityEngine;

/// <summary>
/// The notification content made from parts given by the caller: banner colour and titles, the
/// inner frame and texts makers, and the buttons (made with the close action).
/// </summary>
[AddComponentMenu("UI/Dialog Notification Default")]
public class UIDialogNotificationDefault : UIDialogNotificationContent
{
	private BannerColor m_BannerColor;
	private string m_Title;
	private string m_Subtitle;
	private Func<UINode, Rect, Action, Rect> m_CreateInnerFrame;
	private Func<UINode, Rect, Rect> m_CreateTexts;
	private Func<Action, UIContentButton[]> m_Buttons;

	public static UIDialogNotificationDefault Create(UINode _Group, string _ID, Rect _Rect, Action _Close, BannerColor _BannerColor, string _Title, string _Subtitle, Func<UINode, Rect, Action, Rect> _CreateInnerFrame, Func<UINode, Rect, Rect> _CreateTexts, Func<Action, UIContentButton[]> _Buttons)
	{
		UIDialogNotificationDefault content = UITools.CreateObject<UIDialogNotificationDefault>(_Group, _ID);
		content.m_BannerColor = _BannerColor;
		content.m_Title = _Title;
		content.m_Subtitle = _Subtitle;
		content.m_CreateInnerFrame = _CreateInnerFrame;
		content.m_CreateTexts = _CreateTexts;
		content.m_Buttons = _Buttons;
		content.Create(_Rect, _Close);
		return content;
	}

	protected override Action<Rect> CreateBannerNode
	{
		// The banner has no null case: every notification gets one.
		get { return delegate(Rect _Rect) { CreateBanner(this, _Rect, m_BannerColor, m_Title, m_Subtitle); }; }
	}

	protected override Func<Rect, Rect> CreateInnerContentNode
	{
		get
		{
			if (m_CreateInnerFrame == null) return null;
			// m_Close is read when the returned delegate runs, not when the property is read.
			return delegate(Rect _Rect) { return m_CreateInnerFrame(this, _Rect, m_Close); };
		}
	}

	protected override Func<Rect, Rect> CreateTextsNode
	{
		get
		{
			if (m_CreateTexts == null) return null;
			return delegate(Rect _Rect) { return m_CreateTexts(this, _Rect); };
		}
	}

	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			if (m_Buttons == null) return null;
			// The caller's button factory runs every time this delegate runs, with the current
			// close action, so each run makes a new button array.
			return delegate(Rect _Rect) { return CreateButtons(this, _Rect, m_Buttons(m_Close)); };
		}
	}
}
