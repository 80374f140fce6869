using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HD lobby's strip of table cards (MenuMainHD): one card per table of the controller's list
/// (UIPokerTableView, UIRouletteTableView or UIBlackjackTableView by the table's game), in a
/// sideways draggable list that centres the selected table. Dragging to another card selects its
/// table in the controller; the centred card's controls are on (EnableCtrls). Cards left from an
/// earlier list of the same kind are reused. The controller's private-table card stands at the
/// left edge of the strip.
/// </summary>
public class UITableList : UITableCollection
{
	#region Fields

	private float m_TableWidth;
	private float m_TableHeight;
	private float m_Spacing;
	private bool m_ShowFriends;
	private UIBasePrivateView m_PrivateView;
	private UIText m_EmptyLabel;
	private UITableItem m_Centred;

	#endregion

	#region Properties

	public override Boolean ShowFriends
	{
		get { return m_ShowFriends; }
		set { m_ShowFriends = value; }
	}

	/// <summary>Cards in the strip, left to right.</summary>
	public List<UITableItem> Items
	{
		get
		{
			List<UITableItem> items = new List<UITableItem>();
			if (TablesView.IsNULL() || TablesView.Movable.IsNULL())
				return items;
			foreach (UINode node in TablesView.Movable.GetChilds())
			{
				UITableItem item = node as UITableItem;
				if (item.IsNotNULL() && !item.Destroying)
					items.Add(item);
			}
			items.Sort((_A, _B) => _A.Rect.x.CompareTo(_B.Rect.x));
			return items;
		}
	}

	#endregion

	#region Create

	public static UITableList Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller, float _TableWidth, float _TableHeight, float _Spacing)
	{
		UITableList list = UITools.CreateObject<UITableList>(_Group, _ID);
		list.Create(_Rect, _Controller, _TableWidth, _TableHeight, _Spacing);
		return list;
	}

	public void Create(Rect _Rect, UILobbyController _Controller, float _TableWidth, float _TableHeight, float _Spacing)
	{
		m_TableWidth = _TableWidth;
		m_TableHeight = _TableHeight;
		m_Spacing = _Spacing;

		base.Create(_Rect, _Controller);

		TablesView = UIDraggable.Create(this, "tables", new Rect(0f, 0f, _Rect.width, _Rect.height), new Vector2(1f, 0f), true);
		TablesView.OnFinish += OnDragFinished;

		if (Controller != null && Controller.ShowCreatePrivateTables)
		{
			m_PrivateView = Controller.CreatePrivateTableView(TablesView);
			if (m_PrivateView.IsNotNULL())
			{
				Rect rect = m_PrivateView.Rect;
				m_PrivateView.Rect = new Rect(m_Spacing, _Rect.height - rect.height - m_Spacing * 0.5f, rect.width, rect.height);
			}
		}

		m_EmptyLabel = UIText.Create(this, "no_tables", new Rect(0f, 0f, _Rect.width, _Rect.height), Language.Get("LOBBY_NO_TABLES", false, "No tables"), UIRender.GetStyle("menu_message_label"));
		m_EmptyLabel.gameObject.SetActive(false);
	}

	#endregion

	#region UITableCollection

	protected override void CreateTables(List<TableInfo> _Tables, Boolean _Reload)
	{
		if (TablesView.IsNULL())
			return;

		List<UITableItem> cards = new List<UITableItem>();
		foreach (TableInfo table in _Tables)
		{
			if (table == null)
				continue;

			// A card of the same table first, then any card of the same kind, else a new one.
			UITableItem item = GetTableItem(RequestID, table, true);
			if (item == null && !_Reload)
				item = GetTableItem(RequestID, table, false);
			if (item == null)
				item = CreateCard(table);
			if (item == null)
				continue;

			item.RequestID = RequestID;
			if (item.TableInfo != table)
				item.TableInfo = table;
			cards.Add(item);
		}

		// Cards not used by this list go.
		foreach (UINode node in TablesView.Movable.GetChilds())
		{
			UITableItem item = node as UITableItem;
			if (item.IsNotNULL() && item.RequestID != RequestID)
				item.Remove();
		}

		// Left to right in the list's order, centred vertically.
		float x = 0f;
		foreach (UITableItem item in cards)
		{
			Rect rect = item.Rect;
			item.Rect = new Rect(x, Mathf.Max(0f, (m_TableHeight - rect.height) * 0.5f), rect.width, rect.height);
			x += rect.width + m_Spacing;
		}
		TablesView.Movable.ApplyBoundChildRectToSelf();

		m_Centred = null;
		m_EmptyLabel.gameObject.SetActive(cards.Count == 0);
		UpdateCentred(Controller != null ? Controller.CurrentTable : null);
	}

	public override void RemoveTables()
	{
		if (TablesView.IsNULL())
			return;
		foreach (UINode node in TablesView.Movable.GetChilds())
		{
			if (node is UITableItem)
				node.Remove();
		}
		m_Centred = null;
	}

	public override void SelectTable(TableInfo _Table, Boolean _Immediate)
	{
		if (_Table == null || TablesView.IsNULL() || TablesView.Movable.IsNULL())
			return;

		// Only cards of this list; a card of the same table id stands for it.
		bool found = false;
		foreach (UITableItem item in Items)
		{
			if (item.TableInfo != null && item.TableInfo.ID == _Table.ID && item.IsActiveSelf)
			{
				found = true;
				break;
			}
		}
		if (!found)
			return;

		base.SelectTable(_Table, _Immediate);
		UpdateCentred(_Table);
	}

	#endregion

	#region Private

	/// <summary>A new card for the table's game.</summary>
	private UITableItem CreateCard(TableInfo _Table)
	{
		string id = "table_" + _Table.ID;
		UILobbyController.UISettings settings = Controller != null ? Controller.Settings : null;
		switch (_Table.GameID)
		{
			case GameID.POKER:
				return UIPokerTableView.Create(TablesView.Movable, id, m_TableWidth, m_TableHeight, settings, TablesView, Controller, _Table);
			case GameID.ROULETTE:
				return UIRouletteTableView.Create(TablesView.Movable, id, m_TableWidth, m_TableHeight, settings, TablesView, Controller, _Table);
			case GameID.BLACKJACK:
				return UIBlackjackTableView.Create(TablesView.Movable, id, m_TableWidth, m_TableHeight, settings, TablesView, Controller, _Table);
		}
		return null;
	}

	/// <summary>The drag ended on a card: its table becomes the controller's selection.</summary>
	private void OnDragFinished(bool _Instant)
	{
		if (this.IsNULL() || TablesView.IsNULL() || Controller == null)
			return;

		UITableItem item = TablesView.GetClosestChild() as UITableItem;
		if (item.IsNULL() || item.TableInfo == null)
			return;

		if (Controller.CurrentTable == null || Controller.CurrentTable.ID != item.TableInfo.ID)
		{
			Controller.SelectTable(item.TableInfo, false);
		}
		UpdateCentred(item.TableInfo);
	}

	/// <summary>Turns on the controls of the card of _Table and off the others'.</summary>
	private void UpdateCentred(TableInfo _Table)
	{
		foreach (UITableItem item in Items)
		{
			bool centred = _Table != null && item.TableInfo != null && item.TableInfo.ID == _Table.ID;
			UIBaseTableView view = item as UIBaseTableView;
			if (view != null)
			{
				if (centred && !view.Enabled)
					view.EnableCtrls(true);
				else if (!centred && view.Enabled)
					view.EnableCtrls(false);
			}
			if (centred)
				m_Centred = item;
		}
	}

	#endregion
}
