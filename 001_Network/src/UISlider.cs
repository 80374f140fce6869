using System;
using UnityEngine;

/// <summary>
/// A slider: a bar with a thumb (the Control) that a touch drags along the bar; the value goes from
/// the minimum to the maximum. Each change is reported, and the release reports OnChangeCompleted.
/// </summary>
[AddComponentMenu("UI/Slider")]
public class UISlider : UINode
{
	private double m_Value;
	private double m_Min;
	private double m_Max = 1.0;
	private SliderLayout m_Layout = SliderLayout.Horizontal;
	private UIStyle m_ThumbStyle = UIStyle.none;
	private UIFrame m_Bar = null;
	private UIFrame m_Control = null;
	private Action<double> m_OnChange = null;
	private bool m_Pressed = false;

	/// <summary>Called with the value when a drag ends.</summary>
	public Action<double> OnChangeCompleted;

	public static UISlider Create(UINode _Group, string _ID, Rect _Rect, double _Value, double _Min, double _Max, UIStyle _BarStyle, UIStyle _ThumbStyle, Action<double> _OnChange, SliderLayout _Layout = SliderLayout.Horizontal)
	{
		UISlider slider = UITools.CreateObject<UISlider>(_Group, _ID);
		slider.Create(_Rect, _Value, _Min, _Max, _BarStyle, _ThumbStyle, _OnChange, _Layout);
		return slider;
	}

	/// <summary>Sets the slider up.</summary>
	public void Create(Rect _Rect, double _Value, double _Min, double _Max, UIStyle _BarStyle, UIStyle _ThumbStyle, Action<double> _OnChange, SliderLayout _Layout)
	{
		base.Create(_Rect);
		m_Min = _Min;
		m_Max = _Max > _Min ? _Max : _Min + 1.0;
		m_Layout = _Layout;
		m_OnChange = _OnChange;
		m_ThumbStyle = _ThumbStyle ?? UIStyle.none;
		m_Bar = UIFrame.Create(this, "bar", RectInLCS, _BarStyle ?? UIStyle.none);
		m_Control = UIFrame.Create(this, "thumb", RectInLCS, m_ThumbStyle);
		SetValueForced(_Value);
	}

	/// <summary>The value (setting it moves the thumb, without reporting).</summary>
	public double Value
	{
		get { return m_Value; }
		set { SetValueForced(value); }
	}

	/// <summary>A touch holds the thumb.</summary>
	public bool Pressed
	{
		get { return m_Pressed; }
		set { m_Pressed = value; }
	}

	/// <summary>The thumb node.</summary>
	public UINode Control { get { return m_Control; } }

	/// <summary>Sets the value (clamped) and moves the thumb, without reporting.</summary>
	public void SetValueForced(double _Value)
	{
		m_Value = Math.Max(m_Min, Math.Min(m_Max, _Value));
		PlaceControl();
	}

	/// <summary>Makes the thumb the hot control, as if a touch held it.</summary>
	public void UseControl()
	{
		m_Pressed = true;
		SetHotControlAndFocusControl();
	}

	/// <summary>Gives the slider a new rect (the bar follows, the thumb keeps the value).</summary>
	public void ResizeControl(Rect _Rect)
	{
		Rect = _Rect;
		if (m_Bar.IsNotNULL()) m_Bar.RectInLCS = RectInLCS;
		PlaceControl();
	}

	/// <summary>Where the thumb's centre is for the value.</summary>
	public Vector2 CenterForValue(double _Value)
	{
		float share = (float)((Math.Max(m_Min, Math.Min(m_Max, _Value)) - m_Min) / (m_Max - m_Min));
		Rect r = RectInLCS;
		return m_Layout == SliderLayout.Vertical
			? new Vector2(r.center.x, r.yMax - share * r.height)
			: new Vector2(r.x + share * r.width, r.center.y);
	}

	private void PlaceControl()
	{
		if (m_Control.IsNULL()) return;
		UISize size = m_ThumbStyle.GetSpriteSize();
		float w = size.width > 0f ? size.width : (m_Layout == SliderLayout.Vertical ? RectInLCS.width : RectInLCS.height);
		float h = size.height > 0f ? size.height : w;
		Vector2 c = CenterForValue(m_Value);
		m_Control.RectInLCS = new Rect(c.x - w * 0.5f, c.y - h * 0.5f, w, h);
	}

	private double ValueAt(Vector2 _Local)
	{
		Rect r = RectInLCS;
		float share = m_Layout == SliderLayout.Vertical
			? (r.height <= 0f ? 0f : (r.yMax - _Local.y) / r.height)
			: (r.width <= 0f ? 0f : (_Local.x - r.x) / r.width);
		return m_Min + Mathf.Clamp01(share) * (m_Max - m_Min);
	}

	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp; } }

	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL()) return;
		base.OnProcessEvent(_Event);
		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
				if (HitTest(_Event.Position) || (m_Control.IsNotNULL() && m_Control.HitTest(_Event.Position)))
				{
					UseControl();
					Drag(_Event);
					UseEvent(_Event);
				}
				break;
			case UIEventType.TouchMove:
				if (m_Pressed)
				{
					Drag(_Event);
					UseEvent(_Event);
				}
				break;
			case UIEventType.TouchUp:
				if (m_Pressed)
				{
					m_Pressed = false;
					if (UIRender.HotControl == UniqueID) UIRender.HotControl = 0;
					UseEvent(_Event);
					if (OnChangeCompleted != null) OnChangeCompleted(m_Value);
				}
				break;
		}
	}

	private void Drag(UIEvent _Event)
	{
		double value = ValueAt(_Event.GetLocalPosition(transform));
		if (value == m_Value) return;
		SetValueForced(value);
		if (m_OnChange != null) m_OnChange(m_Value);
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		m_Pressed = false;
	}
}
