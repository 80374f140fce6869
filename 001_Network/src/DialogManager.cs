using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the open dialogs, so that all of them can be hidden at once (e.g. while a chip is dragged
/// or a view switches) and shown again. The resolvers decide, by a dialog's behaviour type, which
/// dialogs hide and which show again.
/// </summary>
public class DialogManager
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static DialogManager s_Instance;

	private readonly List<UIDialog> m_Dialogs = new List<UIDialog>();
	private readonly Dictionary<UIDialog, UIDialog.BehaviourType> m_Behaviours = new Dictionary<UIDialog, UIDialog.BehaviourType>();
	private readonly List<UIDialog> m_Hidden = new List<UIDialog>();

	/// <summary>Decides whether a dialog of that behaviour shows again on Show.</summary>
	public Func<UIDialog.BehaviourType, bool> OnStartResolver = StartResolver;

	/// <summary>Decides whether a dialog of that behaviour hides on Hide.</summary>
	public Func<UIDialog.BehaviourType, bool> OnHideResolver = HideResolver;

	#endregion
	// -------------------------------------------------------------------------
	#region Statics
	// -------------------------------------------------------------------------

	/// <summary>The manager (made on first use).</summary>
	public static DialogManager instance
	{
		get
		{
			if (s_Instance == null) s_Instance = new DialogManager();
			return s_Instance;
		}
	}

	/// <summary>The default start resolver: every hidden dialog shows again.</summary>
	public static bool StartResolver(UIDialog.BehaviourType _Type) { return true; }

	/// <summary>The default hide resolver: every dialog but those of behaviour Nothing hides.</summary>
	public static bool HideResolver(UIDialog.BehaviourType _Type) { return _Type != UIDialog.BehaviourType.Nothing; }

	#endregion
	// -------------------------------------------------------------------------
	#region Dialogs
	// -------------------------------------------------------------------------

	/// <summary>Adds an open dialog (behaviour HideIfHidden).</summary>
	public void Add(UIDialog _Dialog) { Add(_Dialog, UIDialog.BehaviourType.HideIfHidden); }

	/// <summary>Adds an open dialog with its behaviour.</summary>
	public void Add(UIDialog _Dialog, UIDialog.BehaviourType _Behaviour)
	{
		if (_Dialog == null) return;
		if (!m_Dialogs.Contains(_Dialog)) m_Dialogs.Add(_Dialog);
		m_Behaviours[_Dialog] = _Behaviour;
	}

	/// <summary>Takes a dialog out (closed).</summary>
	public void Remove(UIDialog _Dialog)
	{
		m_Dialogs.Remove(_Dialog);
		m_Hidden.Remove(_Dialog);
		m_Behaviours.Remove(_Dialog);
	}

	/// <summary>The open dialogs (live ones).</summary>
	public List<UIDialog> Dialogs
	{
		get
		{
			Prune();
			return new List<UIDialog>(m_Dialogs);
		}
	}

	/// <summary>Some open dialog is shown.</summary>
	public bool IsAnyDialogActive
	{
		get
		{
			Prune();
			foreach (UIDialog d in m_Dialogs) if (d.gameObject.activeInHierarchy) return true;
			return false;
		}
	}

	/// <summary>The open dialog of that id, or null.</summary>
	public UIDialog Find(string _ID)
	{
		Prune();
		foreach (UIDialog d in m_Dialogs) if (d.ID == _ID) return d;
		return null;
	}

	/// <summary>Hides the shown dialogs the hide resolver picks.</summary>
	public void Hide()
	{
		Prune();
		foreach (UIDialog d in m_Dialogs.ToArray())
		{
			if (!d.gameObject.activeSelf || m_Hidden.Contains(d)) continue;
			UIDialog.BehaviourType type = BehaviourOf(d);
			if (OnHideResolver == null || OnHideResolver(type))
			{
				m_Hidden.Add(d);
				d.Hide();
			}
		}
	}

	/// <summary>Shows again the hidden dialogs the start resolver picks.</summary>
	public void Show()
	{
		Prune();
		foreach (UIDialog d in m_Hidden.ToArray())
		{
			UIDialog.BehaviourType type = BehaviourOf(d);
			if (OnStartResolver == null || OnStartResolver(type))
			{
				m_Hidden.Remove(d);
				d.Show();
			}
		}
	}

	private UIDialog.BehaviourType BehaviourOf(UIDialog _Dialog)
	{
		UIDialog.BehaviourType type;
		return m_Behaviours.TryGetValue(_Dialog, out type) ? type : UIDialog.BehaviourType.HideIfHidden;
	}

	private void Prune()
	{
		m_Dialogs.RemoveAll(d => d.IsNULL());
		m_Hidden.RemoveAll(d => d.IsNULL());
	}

	#endregion
}
