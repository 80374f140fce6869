using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that steps through a list of values: it shows its title and the current value, each
/// tap selects the next value (after the last, the first) and reports its index. Setting
/// CurrentState from code changes the value shown without reporting it.
/// </summary>
public class UISelectButton : UIButton
{
	#region Fields

	private string m_Title = string.Empty;
	private List<string> m_Values = new List<string>();
	private int m_CurrentState = 0;
	private Action<int> m_OnStateChanged;

	#endregion

	#region Create

	public static UISelectButton Create(UINode _Group, string _ID, Rect _Rect, string _Title, List<string> _Values, int _State, UIStyle _Style, Action<int> _OnStateChanged, UIButtonHoverModificator _Hover = null)
	{
		UISelectButton button = UITools.CreateObject<UISelectButton>(_Group, _ID);
		button.Create(_Rect, _Title, _Values, _State, _Style, _OnStateChanged, _Hover);
		return button;
	}

	/// <summary>Sets the button up with its title, values, first value, style, change callback and hover effect.</summary>
	public void Create(Rect _Rect, string _Title, List<string> _Values, int _State, UIStyle _Style, Action<int> _OnStateChanged, UIButtonHoverModificator _Hover)
	{
		m_Title = _Title ?? string.Empty;
		m_Values = _Values != null ? new List<string>(_Values) : new List<string>();
		m_CurrentState = ClampState(_State);
		m_OnStateChanged = _OnStateChanged;
		Create(_Rect, null, Caption, null, UIStyleStateType.Normal, true, _Style, SelectNext, KeyCode.None, _Hover);
	}

	#endregion

	#region Properties

	/// <summary>The index of the value shown; setting it does not report a change.</summary>
	public int CurrentState
	{
		get { return m_CurrentState; }
		set
		{
			m_CurrentState = ClampState(value);
			Text = Caption;
		}
	}

	/// <summary>The value shown.</summary>
	public string CurrentValue { get { return m_CurrentState < m_Values.Count ? m_Values[m_CurrentState] : string.Empty; } }

	/// <summary>The title.</summary>
	public string Title
	{
		get { return m_Title; }
		set { m_Title = value ?? string.Empty; Text = Caption; }
	}

	/// <summary>The values stepped through.</summary>
	public IList<string> Values { get { return m_Values.AsReadOnly(); } }

	/// <summary>The caption: the title over the current value.</summary>
	protected virtual string Caption
	{
		get
		{
			if (string.IsNullOrEmpty(m_Title)) return CurrentValue;
			return m_Title + "\n" + CurrentValue;
		}
	}

	#endregion

	#region Selection

	/// <summary>Selects the next value (the first after the last) and reports it.</summary>
	public void SelectNext()
	{
		if (m_Values.Count == 0)
			return;
		m_CurrentState = (m_CurrentState + 1) % m_Values.Count;
		Text = Caption;
		if (m_OnStateChanged != null)
			m_OnStateChanged(m_CurrentState);
	}

	private int ClampState(int _State)
	{
		if (m_Values.Count == 0) return 0;
		return Mathf.Clamp(_State, 0, m_Values.Count - 1);
	}

	#endregion
}
