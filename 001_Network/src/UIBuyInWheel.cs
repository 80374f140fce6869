using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swipeable stakes wheel: a horizontal strip of labels (UIBuyinView) in a UIDraggable that
/// snaps the nearest label to the centre. Subclasses build the labels in CreateLabels and follow
/// the movement in OnMoveUpdate; a plain wheel shows a list of texts. When a movement ends on a
/// new label, SelectionChanged reports its index.
/// </summary>
public class UIBuyInWheel : UINode
{
	#region Fields

	/// <summary>True for the HD look.</summary>
	protected bool m_IsHD;

	private UIDraggable m_Draggable;
	private string[] m_Values;
	private bool[] m_Locked;
	private int m_SelectedIndex = -1;
	private bool m_Silent;

	#endregion

	#region Properties

	/// <summary>The draggable strip; its Movable holds the labels, one a category.</summary>
	public UIDraggable Draggable
	{
		get { return m_Draggable; }
	}

	/// <summary>The index of the label at the centre after the last movement (-1: none).</summary>
	public int SelectedIndex
	{
		get { return m_SelectedIndex; }
	}

	/// <summary>The number of labels.</summary>
	public int Count
	{
		get { return m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL() ? m_Draggable.Movable.GetChilds().Count : 0; }
	}

	/// <summary>Told the index of the centred label when a movement ends on a new one (not while Select runs).</summary>
	public event Action<int, bool> SelectionChanged;

	#endregion

	#region Create

	/// <summary>A plain wheel of _Values (a locked value shows dimmed), centred on _Selected.</summary>
	public static UIBuyInWheel Create(UINode _Group, string _ID, Rect _Rect, string[] _Values, bool[] _Locked, int _Selected, Action<int, bool> _Changed, bool _IsHD)
	{
		UIBuyInWheel wheel = UITools.CreateObject<UIBuyInWheel>(_Group, _ID);
		wheel.m_Values = _Values ?? new string[0];
		wheel.m_Locked = _Locked;
		wheel.Create(_Rect, _IsHD);
		wheel.Select(_Selected, true);
		if (_Changed != null)
			wheel.SelectionChanged += _Changed;
		return wheel;
	}

	/// <summary>
	/// Builds the background, the strip with the labels (CreateLabels) and the centre marker.
	/// </summary>
	public void Create(Rect _Rect, bool _IsHD)
	{
		base.Create(_Rect);
		m_IsHD = _IsHD;

		Rect local = new Rect(0f, 0f, _Rect.width, _Rect.height);
		UIImage.Create(this, "background", local, UIRender.GetStyle(_IsHD ? "lobby_wheel_background_hd" : "lobby_wheel_background"));

		// The strip scrolls horizontally only and recentres the nearest label when released.
		m_Draggable = UIDraggable.Create(this, "draggable", local, new Vector2(1f, 0f), true);
		// With recentring on, the strip keeps the box of label centres around its own centre, so
		// the first and the last label can both reach the middle.
		CreateLabels();
		m_Draggable.Movable.ApplyBoundChildRectToSelf();

		m_Draggable.OnUpdate += OnMoveUpdate;
		m_Draggable.OnFinish += OnMoveFinish;

		UIStyle markerStyle = UIRender.GetStyle(_IsHD ? "lobby_wheel_selector_hd" : "lobby_wheel_selector");
		UIImage.Create(this, "selector", new Rect((local.width - UIBuyinView.Width) * 0.5f, 0f, UIBuyinView.Width, local.height), markerStyle);
	}

	#endregion

	#region Public

	/// <summary>Centres the label of that index (clamped) without telling SelectionChanged.</summary>
	public void Select(int _Index, bool _Instant)
	{
		List<UINode> labels = m_Draggable.IsNotNULL() ? m_Draggable.Movable.GetChilds() : null;
		if (labels == null || labels.Count == 0)
			return;

		int index = Mathf.Clamp(_Index, 0, labels.Count - 1);
		m_Silent = true;
		try
		{
			m_Draggable.Recenter(labels[index], _Instant);
		}
		finally
		{
			m_Silent = false;
		}
		m_SelectedIndex = index;
		UpdateLabels(labels[index]);
	}

	/// <summary>The index of a label of the strip (-1 when it is none of them).</summary>
	public int IndexOf(UINode _Label)
	{
		List<UINode> labels = m_Draggable.Movable.GetChilds();
		for (int i = 0; i < labels.Count; i++)
		{
			if (labels[i].IsEqual(_Label))
				return i;
		}
		return -1;
	}

	#endregion

	#region Protected

	/// <summary>Builds one label a value under Draggable.Movable (the plain wheel: its texts).</summary>
	protected virtual void CreateLabels()
	{
		if (m_Values == null)
			return;

		for (int i = 0; i < m_Values.Length; i++)
		{
			bool locked = m_Locked != null && i < m_Locked.Length && m_Locked[i];
			UIBuyinView.Create(m_Draggable.Movable, "value." + i, new Rect(UIBuyinView.Width * i, 0f, UIBuyinView.Width, m_Draggable.RectInLCS.height), this, m_Values[i], i, locked, m_IsHD);
		}
	}

	/// <summary>The strip moved: the label nearest the centre is drawn as the chosen one.</summary>
	protected virtual void OnMoveUpdate(bool _Instant)
	{
		if (m_Draggable.IsNULL())
			return;
		UpdateLabels(m_Draggable.GetClosestChild());
	}

	/// <summary>The strip stopped: a new centred label is reported.</summary>
	protected virtual void OnMoveFinish(bool _Instant)
	{
		if (m_Draggable.IsNULL() || m_Silent)
			return;

		UINode closest = m_Draggable.GetClosestChild();
		int index = closest.IsNotNULL() ? IndexOf(closest) : -1;
		UpdateLabels(closest);
		if (index < 0 || index == m_SelectedIndex)
			return;

		m_SelectedIndex = index;
		if (SelectionChanged != null)
			SelectionChanged(index, _Instant);
	}

	protected override void DoDestroy()
	{
		if (m_Draggable.IsNotNULL())
		{
			m_Draggable.OnUpdate -= OnMoveUpdate;
			m_Draggable.OnFinish -= OnMoveFinish;
		}
		SelectionChanged = null;
		base.DoDestroy();
	}

	#endregion

	#region Private

	private void UpdateLabels(UINode _Closest)
	{
		foreach (UINode node in m_Draggable.Movable.GetChilds())
		{
			UIBuyinView view = node as UIBuyinView;
			if (view != null)
				view.Selected = node.IsEqual(_Closest);
		}
	}

	#endregion
}
