using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of named styles. The art is blank: a name the skin does not hold gets a blank style of
/// that name (made once, then kept).
/// </summary>
public class UISkin : ScriptableObject
{
	[SerializeField] private List<UIStyle> m_Styles = new List<UIStyle>();
	private Dictionary<string, UIStyle> m_Index = null;

	/// <summary>The styles of the skin.</summary>
	public List<UIStyle> Styles { get { return m_Styles; } }

	/// <summary>The style of that name (a blank one when the skin has none).</summary>
	public UIStyle GetStyle(string _Name)
	{
		if (_Name == null) _Name = string.Empty;
		BuildIndex();
		UIStyle style;
		if (!m_Index.TryGetValue(_Name, out style))
		{
			style = new UIStyle(_Name);
			m_Styles.Add(style);
			m_Index[_Name] = style;
		}
		return style;
	}

	/// <summary>Whether the skin holds a style of that name.</summary>
	public bool HasStyle(string _Name)
	{
		BuildIndex();
		return _Name != null && m_Index.ContainsKey(_Name);
	}

	/// <summary>Adds or replaces a style (by its name).</summary>
	public void SetStyle(UIStyle _Style)
	{
		if (_Style == null) return;
		BuildIndex();
		UIStyle old;
		if (m_Index.TryGetValue(_Style.Name, out old)) m_Styles.Remove(old);
		m_Styles.Add(_Style);
		m_Index[_Style.Name] = _Style;
	}

	private void BuildIndex()
	{
		if (m_Index != null) return;
		m_Index = new Dictionary<string, UIStyle>();
		if (m_Styles == null) m_Styles = new List<UIStyle>();
		foreach (UIStyle s in m_Styles)
		{
			if (s != null && !m_Index.ContainsKey(s.Name)) m_Index[s.Name] = s;
		}
	}
}
