using System;
using UnityEngine;

/// <summary>
/// The content of a text dialog: a title, the message wrapped to the width, and a row of buttons
/// (UIContentButton). A button runs its delegate and then closes the dialog, unless it keeps it
/// open. The page's height follows its text.
/// </summary>
[AddComponentMenu("UI/Text Page")]
public class UITextPage : UINode
{
	private const float BUTTON_HEIGHT = 54f;
	private const float BUTTON_WIDTH = 252f;
	private const float SPACING = 15f;

	private UIText m_Title = null;
	private UIText m_Message = null;

	/// <summary>A text page; without _Close the buttons only run their delegates (the caller closes the dialog).</summary>
	public static UITextPage Create(UINode _Group, string _ID, Rect _Rect, UIContentStyle _Style, string _Title, string _Message, UIContentButton[] _Buttons, Action _Close = null)
	{
		UITextPage page = UITools.CreateObject<UITextPage>(_Group, _ID);
		page.Create(_Rect, _Style, _Title, _Message, _Buttons, _Close);
		return page;
	}

	/// <summary>Lays the title, message and buttons out from the top of the rect.</summary>
	public void Create(Rect _Rect, UIContentStyle _Style, string _Title, string _Message, UIContentButton[] _Buttons, Action _Close)
	{
		base.Create(_Rect);
		_Rect = RectInLCS;
		float y = _Rect.y;
		float width = _Rect.width;

		if (!string.IsNullOrEmpty(_Title))
		{
			UIStyle titleStyle = UIRender.GetStyle(_Style == UIContentStyle.Modal ? "dialog_title" : "notification_title");
			float h = Mathf.Max(titleStyle.CalcHeight(_Title, width, true), titleStyle.LineHeight);
			m_Title = UIText.Create(this, "title", new Rect(_Rect.x, y, width, h), _Title, titleStyle);
			y += h + SPACING;
		}

		if (!string.IsNullOrEmpty(_Message))
		{
			UIStyle messageStyle = new UIStyle(UIRender.GetStyle(_Style == UIContentStyle.Modal ? "dialog_message" : "notification_message"));
			messageStyle.WrapStyle = UIStyle.WrapStyles.Wrap;
			float h = Mathf.Max(messageStyle.CalcHeight(_Message, width, true), messageStyle.LineHeight);
			m_Message = UIText.Create(this, "message", new Rect(_Rect.x, y, width, h), _Message, messageStyle);
			y += h + SPACING;
		}

		if (_Buttons != null && _Buttons.Length > 0)
		{
			float bw = Mathf.Min(BUTTON_WIDTH, (width - SPACING * (_Buttons.Length - 1)) / _Buttons.Length);
			float total = bw * _Buttons.Length + SPACING * (_Buttons.Length - 1);
			float x = _Rect.x + (width - total) * 0.5f;
			for (int i = 0; i < _Buttons.Length; i++)
			{
				UIContentButton content = _Buttons[i];
				UIButton button = UIButton.Create(this, "button_" + i, new Rect(x, y, bw, BUTTON_HEIGHT), true, false, false, content.Text, content.Type.ToStyle() ?? UIStyle.none, delegate
				{
					if (content.Delegate != null) content.Delegate();
					if (!content.DontCloseOnPress && _Close != null) _Close();
				});
				button.HotKey = content.HotKey;
				x += bw + SPACING;
			}
			y += BUTTON_HEIGHT;
		}
		else if (y > _Rect.y)
		{
			y -= SPACING;
		}

		RectInLCS = new Rect(_Rect.x, _Rect.y, width, Mathf.Max(y - _Rect.y, _Rect.height));
	}

	/// <summary>The title text node (null without a title).</summary>
	public UIText Title { get { return m_Title; } }

	/// <summary>The message text node (null without a message).</summary>
	public UIText Message { get { return m_Message; } }
}
