using System;
using UnityEngine;

/// <summary>
/// The content of a notification dialog, built from the top down: a coloured banner with the title,
/// the inner content (an icon frame or the subclass's own), the texts, and the buttons. Subclasses
/// give the parts through the Create*Node properties; each part gets the rect left under the
/// previous one and answers the rect it took.
/// </summary>
[AddComponentMenu("UI/Dialog Notification Content")]
public class UIDialogNotificationContent : UINode
{
	// -------------------------------------------------------------------------
	#region Types
	// -------------------------------------------------------------------------

	/// <summary>The colours of the banner.</summary>
	public enum BannerColor
	{
		Red,
		Magenta,
		Yellow,
		Blue,
		Orange
	}

	/// <summary>The height of the banner.</summary>
	public const float BANNER_HEIGHT = 90f;
	/// <summary>The space between the parts.</summary>
	public const float SPACING = 10f;
	/// <summary>The height of the buttons.</summary>
	public const float BUTTON_HEIGHT = 64f;
	/// <summary>The width of a button.</summary>
	public const float BUTTON_WIDTH = 252f;
	/// <summary>The size of the icon frame.</summary>
	public static readonly UISize ICON_SIZE = new UISize(160f, 160f);

	#endregion
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	/// <summary>Closes the dialog.</summary>
	protected Action m_Close = null;

	#endregion
	// -------------------------------------------------------------------------
	#region Create
	// -------------------------------------------------------------------------

	/// <summary>Makes a content of that type and builds it in the rect.</summary>
	public static T Create<T>(UINode _Group, string _ID, Rect _Rect, Action _Close) where T : UIDialogNotificationContent
	{
		T content = UITools.CreateObject<T>(_Group, _ID);
		content.Create(_Rect, _Close);
		return content;
	}

	/// <summary>Builds the parts from the top of the rect; the rect becomes what they took.</summary>
	public virtual void Create(Rect _Rect, Action _Close)
	{
		m_Close = _Close;
		base.Create(_Rect);
		_Rect = RectInLCS;
		RectOffset offset = ContentOffset ?? new RectOffset();
		Rect inner = offset.Remove(_Rect);
		float y = inner.y;

		if (CreateBannerNode != null)
		{
			CreateBannerNode(new Rect(_Rect.x, y, _Rect.width, BANNER_HEIGHT));
			y += BANNER_HEIGHT + SPACING;
		}
		y = Part(CreateInnerContentNode, inner, y);
		y = Part(CreateTextsNode, inner, y);
		y = Part(CreateButtonsNode, inner, y);

		RectInLCS = new Rect(_Rect.x, _Rect.y, _Rect.width, Mathf.Max(y - _Rect.y + offset.bottom, 0f));
	}

	private static float Part(Func<Rect, Rect> _Create, Rect _Inner, float _Y)
	{
		if (_Create == null) return _Y;
		Rect taken = _Create(new Rect(_Inner.x, _Y, _Inner.width, Mathf.Max(_Inner.yMax - _Y, 0f)));
		return Mathf.Max(_Y, taken.yMax) + SPACING;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Parts (overridden)
	// -------------------------------------------------------------------------

	/// <summary>Makes the banner in the rect (null: no banner).</summary>
	protected virtual Action<Rect> CreateBannerNode { get { return null; } }

	/// <summary>Makes the inner content; answers the rect taken (null: none).</summary>
	protected virtual Func<Rect, Rect> CreateInnerContentNode { get { return null; } }

	/// <summary>Makes the texts; answers the rect taken (null: none).</summary>
	protected virtual Func<Rect, Rect> CreateTextsNode { get { return null; } }

	/// <summary>Makes the buttons; answers the rect taken (null: none).</summary>
	protected virtual Func<Rect, Rect> CreateButtonsNode { get { return null; } }

	/// <summary>The margins of the parts inside the content.</summary>
	protected virtual RectOffset ContentOffset { get { return new RectOffset(20, 20, 0, 20); } }

	#endregion
	// -------------------------------------------------------------------------
	#region Builders
	// -------------------------------------------------------------------------

	/// <summary>The banner: a ribbon of that colour with the title (and a subtitle under it).</summary>
	public static UINode CreateBanner(UINode _Group, Rect _Rect, BannerColor _Color, string _Title, string _Subtitle = null)
	{
		UINode banner = UINode.Create(_Group, "banner", _Rect);
		UIFrame.Create(banner, "ribbon", banner.RectInLCS, UIRender.GetStyle("notification_banner_" + _Color.ToString().ToLowerInvariant()));
		bool sub = !string.IsNullOrEmpty(_Subtitle);
		float titleHeight = sub ? _Rect.height * 0.6f : _Rect.height;
		UIText.Create(banner, "title", new Rect(0f, 0f, _Rect.width, titleHeight), _Title ?? string.Empty, UIRender.GetStyle("notification_banner_title"));
		if (sub) UIText.Create(banner, "subtitle", new Rect(0f, titleHeight, _Rect.width, _Rect.height - titleHeight), _Subtitle, UIRender.GetStyle("notification_banner_subtitle"));
		return banner;
	}

	/// <summary>A row of buttons centred in the rect; a button runs its delegate, then closes unless it keeps the dialog.</summary>
	public Rect CreateButtons(UINode _Group, Rect _Rect, UIContentButton[] _Buttons)
	{
		return CreateButtonsRow(_Group, _Rect, _Buttons, m_Close);
	}

	/// <summary>A row of buttons centred in the rect, closing with the close action.</summary>
	public static Rect CreateButtonsRow(UINode _Group, Rect _Rect, UIContentButton[] _Buttons, Action _Close)
	{
		if (_Buttons == null || _Buttons.Length == 0) return new Rect(_Rect.x, _Rect.y, _Rect.width, 0f);
		float bw = Mathf.Min(BUTTON_WIDTH, (_Rect.width - SPACING * (_Buttons.Length - 1)) / _Buttons.Length);
		float total = bw * _Buttons.Length + SPACING * (_Buttons.Length - 1);
		float x = _Rect.x + (_Rect.width - total) * 0.5f;
		for (int i = 0; i < _Buttons.Length; i++)
		{
			UIContentButton content = _Buttons[i];
			UIButton button = UIButton.Create(_Group, "button_" + i, new Rect(x, _Rect.y, bw, BUTTON_HEIGHT), true, false, false, content.Text, content.Type.ToStyle() ?? UIStyle.none, delegate
			{
				if (content.Delegate != null) content.Delegate();
				if (!content.DontCloseOnPress && _Close != null) _Close();
			});
			button.HotKey = content.HotKey;
			x += bw + SPACING;
		}
		return new Rect(_Rect.x, _Rect.y, _Rect.width, BUTTON_HEIGHT);
	}

	/// <summary>
	/// A maker of the icon frame: a frame of the icon's size (or the given one) centred at the top
	/// of the rect, holding the icon (or what the callback makes); answers the rect taken.
	/// </summary>
	public static Func<UINode, Rect, Action, Rect> CreateInnerFrame(UIStyle _Icon, bool _Wide = false, UISize? _Size = null, Action<UINode, Rect> _CreateIcon = null)
	{
		return delegate(UINode _Group, Rect _Rect, Action _Close)
		{
			UISize size = _Size ?? (_Icon != null && (_Icon.SpriteSize.width > 0f || _Icon.SpriteSize.height > 0f) ? _Icon.SpriteSize : ICON_SIZE);
			float width = _Wide ? _Rect.width : size.width;
			Rect frameRect = new Rect(_Rect.x + (_Rect.width - width) * 0.5f, _Rect.y, width, size.height);
			UINode frame = UIUtils.CreateInnerFrame(_Group, frameRect, null, true);
			Rect iconRect = new Rect((frameRect.width - size.width) * 0.5f, 0f, size.width, size.height);
			if (_CreateIcon != null) _CreateIcon(frame, iconRect);
			else if (_Icon != null) UIFrame.Create(frame, "icon", iconRect, _Icon);
			return frameRect;
		};
	}

	/// <summary>A maker of the texts: a title and a text wrapped under it; answers the rect taken.</summary>
	public static Func<UINode, Rect, Rect> CreateTexts(string _Title, string _Text, bool _Highlight = false)
	{
		return delegate(UINode _Group, Rect _Rect)
		{
			float y = _Rect.y;
			if (!string.IsNullOrEmpty(_Title))
			{
				UIStyle titleStyle = UIRender.GetStyle(_Highlight ? "notification_title_highlight" : "notification_title");
				float h = Mathf.Max(titleStyle.CalcHeight(_Title, _Rect.width), titleStyle.LineHeight);
				UIText.Create(_Group, "title", new Rect(_Rect.x, y, _Rect.width, h), _Title, titleStyle);
				y += h;
			}
			if (!string.IsNullOrEmpty(_Text))
			{
				UIStyle textStyle = new UIStyle(UIRender.GetStyle("notification_text"));
				textStyle.WrapStyle = UIStyle.WrapStyles.Wrap;
				float h = Mathf.Max(textStyle.CalcHeight(_Text, _Rect.width), textStyle.LineHeight);
				UIText.Create(_Group, "text", new Rect(_Rect.x, y, _Rect.width, h), _Text, textStyle);
				y += h;
			}
			return new Rect(_Rect.x, _Rect.y, _Rect.width, y - _Rect.y);
		};
	}

	#endregion
}
