using System;
using UnityEngine;

/// <summary>
/// A check box: a button that flips Toggled on each tap and reports the new value.
/// </summary>
[AddComponentMenu("UI/Toggle")]
public class UIToggle : UIButton
{
	private bool m_Toggled = false;
	private Action<bool> m_OnToggle = null;

	public static UIToggle Create(UINode _Group, string _ID, Rect _Rect, bool _Toggled, string _Text, UIStyle _Style, Action<bool> _OnToggle = null, UIButtonHoverModificator _Hover = null)
	{
		return Create(_Group, _ID, _Rect, _Toggled, _Text, true, _Style, _OnToggle, _Hover);
	}

	public static UIToggle Create(UINode _Group, string _ID, Rect _Rect, bool _Toggled, string _Text, bool _Condition, UIStyle _Style, Action<bool> _OnToggle = null, UIButtonHoverModificator _Hover = null)
	{
		UIToggle toggle = UITools.CreateObject<UIToggle>(_Group, _ID);
		toggle.Create(_Rect, _Toggled, _Text, _Condition, _Style, _OnToggle, _Hover);
		return toggle;
	}

	/// <summary>Sets the toggle up.</summary>
	public void Create(Rect _Rect, bool _Toggled, string _Text, bool _Condition, UIStyle _Style, Action<bool> _OnToggle, UIButtonHoverModificator _Hover)
	{
		Create(_Rect, null, _Text, null, UIStyleStateType.Normal, _Condition, _Style, null, KeyCode.None, _Hover);
		m_OnToggle = _OnToggle;
		Action = Flip;
		Toggled = _Toggled;
	}

	/// <summary>Whether the box is checked (setting it does not report).</summary>
	public bool Toggled
	{
		get { return m_Toggled; }
		set
		{
			m_Toggled = value;
			State = value ? UIStyleStateType.Active : UIStyleStateType.Normal;
		}
	}

	/// <summary>The rect of the caption and box.</summary>
	public Rect Bounding { get { return Label.IsNotNULL() ? Label.Bounding : RectInLCS; } }

	private void Flip()
	{
		Toggled = !m_Toggled;
		if (m_OnToggle != null) m_OnToggle(m_Toggled);
	}

	public override string DisplayText { get { return (m_Toggled ? "[x] " : "[ ] ") + base.DisplayText; } }
}
