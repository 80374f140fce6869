/*
 * Shows the controller's tables as a scrolling grid of tiles. Create adds a UIDraggable as
 * TablesView. CreateTables removes the old tiles and places new ones row by row, three to a row.
 * It then fits the movable node to its children and re-highlights the controller's current table.
 * SelectTable highlights by table ID and scrolls the tile into view when it is off screen. Find
 * and Highlight both match tiles by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HD lobby's centre dock (MenuMainHD): the controller's tables as a grid of tiles
/// (UITableGridItem), three a row, scrolling down; the tile of the selected table is highlighted
/// and scrolled into view. A tap selects a table, so the table strip above follows.
/// </summary>
public class UITableGridTabs : UITableCollection
{
	#region Constants

	private const int COLUMNS = 3;
	private const float TILE_HEIGHT = 80f;
	private const float SPACE = 8f;

	#endregion

	#region Fields

	private bool m_ShowFriends;

	#endregion

	#region Properties

	/// <summary>
	/// Only stored; the grid itself never reads it.
	/// </summary>
	public override Boolean ShowFriends
	{
		get { return m_ShowFriends; }
		set { m_ShowFriends = value; }
	}

	private float TileWidth
	{
		// Three columns with four gaps: a 560-wide grid gives (560 - 32) / 3 = 176. The width
		// never goes below 10.
		get { return Mathf.Max(10f, (RectInLCS.width - SPACE * (COLUMNS + 1)) / COLUMNS); }
	}

	#endregion

	#region Create

	public static UITableGridTabs Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
	{
		UITableGridTabs grid = UITools.CreateObject<UITableGridTabs>(_Group, _ID);
		grid.Create(_Rect, _Controller);
		return grid;
	}

	public override void Create(Rect _Rect, UILobbyController _Controller)
	{
		base.Create(_Rect, _Controller);
		TablesView = UIDraggable.Create(this, "grid", new Rect(0f, 0f, _Rect.width, _Rect.height), new Vector2(0f, 1f), false);
	}

	#endregion

	#region UITableCollection

	protected override void CreateTables(List<TableInfo> _Tables, Boolean _Reload)
	{
		if (TablesView.IsNULL())
			return;

		RemoveTables();

		float width = TileWidth;
		for (int i = 0; i < _Tables.Count; ++i)
		{
			TableInfo table = _Tables[i];
			if (table == null)
				continue;
			// Row-major placement: with 176-wide tiles, i = 4 is column 1, row 1, at x 8 + 184 =
			// 192, y 8 + 88 = 96. A null entry keeps its index, leaving a gap.
			Rect rect = new Rect(SPACE + (i % COLUMNS) * (width + SPACE), SPACE + (i / COLUMNS) * (TILE_HEIGHT + SPACE), width, TILE_HEIGHT);
			UITableGridItem item = UITableGridItem.Create(TablesView.Movable, "tile_" + table.ID, rect, Controller, table);
			// Each tile carries the grid's current RequestID.
			item.RequestID = RequestID;
		}
		// The movable node is resized to its tiles so scrolling reaches the last row.
		TablesView.Movable.ApplyBoundChildRectToSelf();
		Highlight(Controller != null ? Controller.CurrentTable : null);
	}

	public override void RemoveTables()
	{
		if (TablesView.IsNULL())
			return;
		foreach (UINode node in TablesView.Movable.GetChilds())
		{
			// Only table items are removed. Other children of the movable node stay.
			if (node is UITableItem)
				node.Remove();
		}
	}

	public override void SelectTable(TableInfo _Table, Boolean _Immediate)
	{
		Highlight(_Table);
		UITableGridItem item = Find(_Table);
		// Scrolls only when the tile is not already visible.
		if (item.IsNotNULL() && TablesView.IsNotNULL() && !TablesView.IsVisible(item))
		{
			TablesView.MoveTo(item, _Immediate);
		}
	}

	#endregion

	#region Private

	private UITableGridItem Find(TableInfo _Table)
	{
		if (_Table == null || TablesView.IsNULL())
			return null;
		foreach (UINode node in TablesView.Movable.GetChilds())
		{
			UITableGridItem item = node as UITableGridItem;
			// Tiles being destroyed are skipped, since removed tiles can still be among the
			// children.
			if (item.IsNotNULL() && !item.Destroying && item.TableInfo != null && item.TableInfo.ID == _Table.ID)
				return item;
		}
		return null;
	}

	private void Highlight(TableInfo _Table)
	{
		if (TablesView.IsNULL())
			return;
		foreach (UINode node in TablesView.Movable.GetChilds())
		{
			UITableGridItem item = node as UITableGridItem;
			if (item.IsNotNULL())
				item.Selected = _Table != null && item.TableInfo != null && item.TableInfo.ID == _Table.ID;
		}
	}

	#endregion
}
