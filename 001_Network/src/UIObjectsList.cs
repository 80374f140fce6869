using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of items found by a query: the find callback answers (at once or later) with
/// the items, the create callback makes one row (UIObjectsListItem) per item, and the rows are
/// placed one under the other inside a draggable area. A tap on a row goes to the selector.
/// </summary>
[AddComponentMenu("UI/Objects List")]
public class UIObjectsList : UINode
{
	// -------------------------------------------------------------------------
	#region Types
	// -------------------------------------------------------------------------

	/// <summary>Gives the items found for the query (the query id and reset flag as asked).</summary>
	public delegate void ResponseDelegate(ArrayList _Items, int _QueryID, bool _Reset);

	/// <summary>Finds the items for the query and answers through the response.</summary>
	public delegate void FindItemsDelegate(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response);

	/// <summary>Makes the row of an item.</summary>
	public delegate UIObjectsListItem CreateViewDelegate(UINode _Group, string _ObjectStyle, object _Item, int _Index);

	/// <summary>Told when a row is tapped.</summary>
	public interface ISelector
	{
		void SelectItem(UIObjectsListItem _View, object _Item);
	}

	/// <summary>A selector that keeps one row selected and tells the handler the item.</summary>
	public class SingleSelector : ISelector
	{
		private readonly bool m_EnableDeselect;
		private readonly Action<object> m_Handler;
		private UIObjectsListItem m_Selected;

		public SingleSelector(bool _EnableDeselect, Action<object> _Handler)
		{
			m_EnableDeselect = _EnableDeselect;
			m_Handler = _Handler;
		}

		public void SelectItem(UIObjectsListItem _View, object _Item)
		{
			if (m_Selected.IsNotNULL() && ReferenceEquals(m_Selected, _View))
			{
				if (!m_EnableDeselect) return;
				m_Selected.Selected = false;
				m_Selected = null;
				if (m_Handler != null) m_Handler(null);
				return;
			}
			if (m_Selected.IsNotNULL()) m_Selected.Selected = false;
			m_Selected = _View;
			if (m_Selected.IsNotNULL()) m_Selected.Selected = true;
			if (m_Handler != null) m_Handler(_Item);
		}
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private FindItemsDelegate m_FindItems;
	private CreateViewDelegate m_CreateView;
	private ISelector m_Selector;
	private string m_ObjectStyle;
	private string m_BorderStyle;
	private UIDraggable m_Draggable;
	private string m_LastQuery = string.Empty;
	private int m_QueryID = 0;
	private ArrayList m_Items = new ArrayList();
	private readonly List<UIObjectsListItem> m_Views = new List<UIObjectsListItem>();
	private UIObjectsListItem m_PressedView = null;

	/// <summary>Told true when a query starts and false when its answer is shown.</summary>
	public event Action<bool> OnStartRequest;

	#endregion
	// -------------------------------------------------------------------------
	#region Create
	// -------------------------------------------------------------------------

	public static UIObjectsList Create(UINode _Group, string _ID, Rect _Rect, FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector = null, string _ObjectStyle = "table_cell_toggle", string _BorderStyle = "table_cell_empty", bool _SearchNow = false)
	{
		UIObjectsList list = UITools.CreateObject<UIObjectsList>(_Group, _ID);
		list.Create(_Rect, _FindItems, _CreateView, _Selector, _ObjectStyle, _BorderStyle, _SearchNow);
		return list;
	}

	/// <summary>Sets the list up; with _SearchNow the items are asked for the empty query at once.</summary>
	public void Create(Rect _Rect, FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector, string _ObjectStyle, string _BorderStyle, bool _SearchNow)
	{
		base.Create(_Rect);
		m_FindItems = _FindItems;
		m_CreateView = _CreateView;
		m_Selector = _Selector;
		m_ObjectStyle = _ObjectStyle;
		m_BorderStyle = _BorderStyle;
		m_Draggable = UIDraggable.Create(this, "draggable", RectInLCS, new Vector2(0f, 1f), false);
		// The rows take the width of the content they are made in.
		Layout();
		if (_SearchNow) SearchAgainUsingLastQuery(true);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	/// <summary>The items shown.</summary>
	public ArrayList Items { get { return m_Items; } }

	/// <summary>The rows shown.</summary>
	public List<UIObjectsListItem> Views { get { return new List<UIObjectsListItem>(m_Views); } }

	/// <summary>The draggable area holding the rows.</summary>
	public UIDraggable Draggable { get { return m_Draggable; } }

	/// <summary>The query last asked.</summary>
	public string LastQuery { get { return m_LastQuery; } }

	#endregion
	// -------------------------------------------------------------------------
	#region Queries
	// -------------------------------------------------------------------------

	/// <summary>Asks the items for the last query again.</summary>
	public void SearchAgainUsingLastQuery(bool _Reset = true)
	{
		Search(m_LastQuery, _Reset);
	}

	/// <summary>Asks the items for a query typed by the user.</summary>
	public void SearchManual(string _Query, bool _Reset)
	{
		Search(_Query ?? string.Empty, _Reset);
	}

	private void Search(string _Query, bool _Reset)
	{
		m_LastQuery = _Query;
		int id = ++m_QueryID;
		if (OnStartRequest != null) OnStartRequest(true);
		if (m_FindItems != null) m_FindItems(_Query, id, _Reset, OnResponse);
		else OnResponse(new ArrayList(), id, _Reset);
	}

	private void OnResponse(ArrayList _Items, int _QueryID, bool _Reset)
	{
		if (this.IsNULL() || _QueryID != m_QueryID) return;
		if (_Reset) Clear();
		if (_Items != null)
		{
			foreach (object item in _Items) AddView(item);
		}
		Layout();
		if (OnStartRequest != null) OnStartRequest(false);
	}

	private void Clear()
	{
		foreach (UIObjectsListItem view in m_Views) if (view.IsNotNULL()) view.Remove();
		m_Views.Clear();
		m_Items = new ArrayList();
		if (m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL()) m_Draggable.Movable.Offset = Vector2.zero;
	}

	private void AddView(object _Item)
	{
		int index = m_Items.Count;
		m_Items.Add(_Item);
		UINode holder = m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL() ? m_Draggable.Movable : (UINode)this;
		UIObjectsListItem view = m_CreateView != null ? m_CreateView(holder, m_ObjectStyle, _Item, index) : null;
		if (view.IsNULL()) return;
		view.Item = _Item;
		view.Index = index;
		if (!ReferenceEquals(view.Parent, holder)) holder.LinkChild(view);
		m_Views.Add(view);
	}

	/// <summary>Places the rows one under the other and sizes the draggable content.</summary>
	private void Layout()
	{
		float y = 0f;
		float width = RectInLCS.width;
		foreach (UIObjectsListItem view in m_Views)
		{
			if (view.IsNULL() || !view.gameObject.activeSelf) continue;
			Rect r = view.Rect;
			view.Rect = new Rect(r.x, RectInLCS.y + y, r.width, r.height);
			y += r.height;
			width = Mathf.Max(width, r.width);
		}
		if (m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL())
		{
			m_Draggable.Movable.RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, width, y);
		}
	}

	/// <summary>Moves the rows by the delta.</summary>
	public void UpdateOffset(Vector2 _Delta)
	{
		if (m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL()) m_Draggable.Movable.Offset += _Delta;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Events
	// -------------------------------------------------------------------------

	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp; } }

	/// <summary>The rows get the event first; a tap (down and up on the same row) that they leave selects the row.</summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL()) return;
		base.OnProcessEvent(_Event);
		if (_Event.Type == UIEventType.TouchDown)
		{
			m_PressedView = HitView(_Event.Position);
		}
		else if (_Event.Type == UIEventType.TouchUp)
		{
			UIObjectsListItem view = HitView(_Event.Position);
			if (view.IsNotNULL() && ReferenceEquals(view, m_PressedView))
			{
				UseEvent(_Event);
				if (m_Selector != null) m_Selector.SelectItem(view, view.Item);
			}
			m_PressedView = null;
		}
	}

	private UIObjectsListItem HitView(Vector2 _Position)
	{
		if (!HitTest(_Position)) return null;
		for (int i = m_Views.Count - 1; i >= 0; i--)
		{
			UIObjectsListItem view = m_Views[i];
			if (view.IsNotNULL() && view.gameObject.activeInHierarchy && view.HitTest(_Position)) return view;
		}
		return null;
	}

	#endregion
}
