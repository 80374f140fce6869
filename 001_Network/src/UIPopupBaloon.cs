/*
 * A popup balloon of text buttons placed above a screen point, with an arrow pointing down to it.
 * It registers itself as a popup render group and removes itself on a touch-down outside its body.
 * Each button runs its action and then removes the balloon.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// UIPopupBaloon class
/// </summary>
public class UIPopupBaloon : UINode
{
	/// <summary>
	/// Balloon body in local coordinates, used both for layout and for the outside-touch test.
	/// </summary>
	private Rect m_Rect;
	private List<UIButton> m_Buttons = new List<UIButton>();

	public static UIPopupBaloon Instantiate(Vector2 _Point, List<PopupButton> _Buttons)
	{
		UIPopupBaloon _Node = UITools.CreateObject<UIPopupBaloon>(null, "baloon");
		_Node.Create(_Point, _Buttons);
		
		return _Node;
	}

	/// <summary>
	/// Adding TouchDown lets this node receive the touch-downs that OnProcessEvent checks against
	/// the body.
	/// </summary>
	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchDown; } }

	protected override void DoAwake()
	{
		base.DoAwake();
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Popup);
	}
	
	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 p = _Event.GetLocalPosition(transform);
		// remove popup if touched outside baloon
		if (_Event.Type == UIEventType.TouchDown && !m_Rect.Contains(p))
		{
			Remove();
		}
		else
		{
			base.OnProcessEvent(_Event);
		}
	}

	private void Create(Vector2 _Point, List<PopupButton> _Buttons)
	{
		UIStyle _CaptionStyle = UIRender.GetStyle("message_baloon_text");
		// Width is 20 plus, for each button, 20 plus its caption width. For example, captions of
		// 40 and 60 give 20 + 60 + 80 = 160.
		float _BaloonWidth = 20f;
		foreach (var b in _Buttons)
		{
			_BaloonWidth += 20 + _CaptionStyle.CalcWidth(b.Caption);
		}

		var _DividerStyle = AppConfig.IS_HD ? UIRender.GetStyle("message_baloon_divider_hd") : UIRender.GetStyle("message_baloon_divider");
		var _ArrowStyle = AppConfig.IS_HD ? UIRender.GetStyle("message_baloon_arrow_hd") : UIRender.GetStyle("message_baloon_arrow");
		var _BackgroundStyle = AppConfig.IS_HD ? UIRender.GetStyle("message_baloon_background_hd") : UIRender.GetStyle("message_baloon_background");

		// The body is centered on the point unless it would come within 4 units of a screen edge;
		// then it is pinned 4 units inside that edge. Its bottom sits one arrow height above the
		// point.
		if (_Point.x + _BaloonWidth / 2f > UICamera.width - 4)
		{
			m_Rect = new Rect(UICamera.width - 4f - _BaloonWidth, _Point.y - 50f - _ArrowStyle.SpriteSize.height, _BaloonWidth, 50f);
		}
		else if (_Point.x - _BaloonWidth / 2f < 4)
		{
			m_Rect = new Rect(4, _Point.y - 50f - _ArrowStyle.SpriteSize.height, _BaloonWidth, 50f);
		}
		else
		{
			m_Rect = new Rect(_Point.x - _BaloonWidth / 2f, _Point.y - 50f - _ArrowStyle.SpriteSize.height, _BaloonWidth, 50f);
		}

		UIImage.Create(this, "baloon", m_Rect, _BackgroundStyle, false);
		// The arrow stays centered on the point even when the edge clamp shifts the body.
		UIImage.Create(this, "arrow", 
						new Rect(_Point.x - _ArrowStyle.SpriteSize.width / 2f, m_Rect.yMax, 
									_ArrowStyle.SpriteSize.width,
									_ArrowStyle.SpriteSize.height),
						_ArrowStyle, false);

		// rect tracks the previous button. Starting at zero width, the first button begins 20
		// units in from the body's left edge, and each later one begins 20 units after the
		// previous one.
		Rect rect = new Rect(m_Rect.x, m_Rect.y, 0, m_Rect.height);
		for (int i = 0; i < _Buttons.Count; ++ i)
		{
			if (i > 0)
			{
				UIImage.Create(this, "divider", new Rect(rect.xMax + 10f - _DividerStyle.SpriteSize.width / 2f, // 20 space between buttons => 10 offset to the edge
																 m_Rect.yMin + (m_Rect.height - _DividerStyle.SpriteSize.height) / 2f,
																 _DividerStyle.SpriteSize.width,
																 _DividerStyle.SpriteSize.height),
							   _DividerStyle, false);
			}

			// Copying into a loop-local gives each lambda its own button's action instead of
			// reading the shared index later.
			System.Action ButtonAction = _Buttons[i].Action;
			m_Buttons.Add(UIButton.Create(this,
											"copy",
											rect = new Rect(rect.xMax + 20f, m_Rect.y, _CaptionStyle.CalcWidth(_Buttons[i].Caption), m_Rect.height),
											_Buttons[i].Caption,
											_CaptionStyle,
											() =>
											{
													if (ButtonAction != null) { ButtonAction(); }
													Remove();
											}));
		}
	}
}
