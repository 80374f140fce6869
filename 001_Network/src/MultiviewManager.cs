using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the views of the four slots (menus and tables) and which slot is shown. Each slot has a
/// root group node covering the screen; only the shown slot's group is active, so its view is what
/// the tree print and the taps see. With multiview off everything lives in TopLeft.
/// </summary>
[AddComponentMenu("UI/Multiview Manager")]
public class MultiviewManager : MonoBehaviour
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static MultiviewManager s_Instance;

	private readonly Dictionary<MultiviewSlot, UINode> m_Buckets = new Dictionary<MultiviewSlot, UINode>();
	private readonly Dictionary<MultiviewSlot, MultiviewNode> m_Views = new Dictionary<MultiviewSlot, MultiviewNode>();
	private MultiviewSlot m_CurrentSlot = MultiviewSlot.TopLeft;
	private MultiviewSlot? m_WarningViewSlot = null;

	/// <summary>Called with the slot shown after a switch.</summary>
	public event Action<MultiviewSlot> OnMultiviewChanged;

	/// <summary>Called with the slot that needs the player's attention.</summary>
	public event Action<MultiviewSlot> OnMultiviewWarning;

	/// <summary>The lock button of the multiview screen (null when there is none).</summary>
	public UIMultiScreenLockButton LockButton { get; set; }

	/// <summary>The multiview screen is locked to the current view.</summary>
	public bool Locked { get; set; }

	#endregion
	// -------------------------------------------------------------------------
	#region Instance
	// -------------------------------------------------------------------------

	/// <summary>The manager, made on first use (kept across scenes).</summary>
	public static MultiviewManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("MultiviewManager");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<MultiviewManager>();
			}
			return s_Instance;
		}
	}

	private void Awake()
	{
		if (s_Instance == null) s_Instance = this;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Slots
	// -------------------------------------------------------------------------

	/// <summary>The slot shown.</summary>
	public MultiviewSlot CurrentSlot { get { return m_CurrentSlot; } }

	/// <summary>The view of the slot shown (null when none).</summary>
	public MultiviewNode CurrentView { get { return GetViewInSlot(m_CurrentSlot); } }

	/// <summary>The view asks for the player's attention (e.g. its turn came): Warn on its slot.</summary>
	public void WarningViewSlot(MultiviewNode _View)
	{
		if (_View.IsNotNULL())
			Warn(_View.Slot);
	}

	/// <summary>The attached views.</summary>
	public List<MultiviewNode> Views
	{
		get
		{
			List<MultiviewNode> list = new List<MultiviewNode>();
			foreach (MultiviewNode view in m_Views.Values) if (view.IsNotNULL()) list.Add(view);
			return list;
		}
	}

	/// <summary>The whole screen rect of the views.</summary>
	public Rect Rect { get { return UICamera.viewPort; } }

	/// <summary>The rect of a view's slot (the whole screen: slots are shown one at a time).</summary>
	public Rect GetBucketRect(MultiviewNode _View) { return UICamera.viewPort; }

	/// <summary>The view attached to the slot, or null.</summary>
	public MultiviewNode GetViewInSlot(MultiviewSlot _Slot)
	{
		MultiviewNode view;
		if (m_Views.TryGetValue(_Slot, out view) && view.IsNotNULL()) return view;
		return null;
	}

	/// <summary>The slot the view is attached to, or null.</summary>
	public MultiviewSlot? GetSlotByView(MultiviewNode _View)
	{
		foreach (KeyValuePair<MultiviewSlot, MultiviewNode> pair in m_Views)
		{
			if (pair.Value.IsNotNULL() && ReferenceEquals(pair.Value, _View)) return pair.Key;
		}
		return null;
	}

	/// <summary>The root group node of the slot (made on first use).</summary>
	public UINode GetBucket(MultiviewSlot _Slot)
	{
		UINode bucket;
		if (m_Buckets.TryGetValue(_Slot, out bucket) && bucket.IsNotNULL()) return bucket;
		bucket = UINode.Create(null, "View" + _Slot, UICamera.viewPort);
		DontDestroyOnLoad(bucket.gameObject);
		UIRender.RegisterGroup(bucket, UICamera.viewPort, UIPriority.Normal);
		bucket.gameObject.SetActive(_Slot == m_CurrentSlot);
		m_Buckets[_Slot] = bucket;
		return bucket;
	}

	/// <summary>Attaches the view to the slot (the slot's old view is detached and removed).</summary>
	public void AttachViewToSlot(MultiviewSlot _Slot, MultiviewNode _View)
	{
		if (_View.IsNULL()) return;
		MultiviewSlot? old = GetSlotByView(_View);
		if (old.HasValue) m_Views.Remove(old.Value);
		MultiviewNode previous = GetViewInSlot(_Slot);
		if (previous.IsNotNULL() && !ReferenceEquals(previous, _View))
		{
			DetachViewFromSlot(_Slot);
			previous.Remove();
		}
		UINode bucket = GetBucket(_Slot);
		bucket.LinkChild(_View);
		m_Views[_Slot] = _View;
		_View.OnAttachView(_Slot, bucket);
		_View.SetViewEnabled(_Slot == m_CurrentSlot);
	}

	/// <summary>Detaches the slot's view (it stays alive, as a root).</summary>
	public MultiviewNode DetachViewFromSlot(MultiviewSlot _Slot)
	{
		MultiviewNode view = GetViewInSlot(_Slot);
		m_Views.Remove(_Slot);
		if (m_WarningViewSlot == _Slot) m_WarningViewSlot = null;
		if (view.IsNotNULL())
		{
			view.SetViewEnabled(false);
			view.OnDetachView();
		}
		return view;
	}

	/// <summary>Shows the slot: its group becomes active, the others inactive; a warning of the slot is seen.</summary>
	public void SwitchToView(MultiviewSlot _Slot)
	{
		m_CurrentSlot = _Slot;
		if (m_WarningViewSlot == _Slot) m_WarningViewSlot = null;
		foreach (KeyValuePair<MultiviewSlot, UINode> pair in m_Buckets)
		{
			if (pair.Value.IsNotNULL()) pair.Value.gameObject.SetActive(pair.Key == _Slot);
		}
		foreach (KeyValuePair<MultiviewSlot, MultiviewNode> pair in new List<KeyValuePair<MultiviewSlot, MultiviewNode>>(m_Views))
		{
			if (pair.Value.IsNotNULL()) pair.Value.SetViewEnabled(pair.Key == _Slot);
		}
		MultiviewNode current = CurrentView;
		if (current.IsNotNULL()) current.OnShow();
		if (OnMultiviewChanged != null) OnMultiviewChanged(_Slot);
	}

	/// <summary>Shows the slot that asked for attention, else TopLeft.</summary>
	public void SwitchToWarningOrAllView()
	{
		SwitchToView(m_WarningViewSlot ?? MultiviewSlot.TopLeft);
	}

	/// <summary>A slot not shown asks for the player's attention.</summary>
	public void Warn(MultiviewSlot _Slot)
	{
		if (_Slot == m_CurrentSlot) return;
		m_WarningViewSlot = _Slot;
		if (OnMultiviewWarning != null) OnMultiviewWarning(_Slot);
	}

	/// <summary>Puts the lock button back to its start state.</summary>
	public void ResetLockButton()
	{
		Locked = false;
	}

	#endregion
}
