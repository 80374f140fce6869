/*
 * Builds one tile of the HD lobby grid. A full-size button sits under two text nodes. The
 * TableInfo setter refreshes the stakes and seats texts. Selected is set from outside by the grid
 * and shows through the button's State. OnTap works in two steps: the first tap selects the table
 * in the controller, and a tap on the highlighted tile of the current table plays it.
 */
using System;
using UnityEngine;

/// <summary>
/// A tile of the HD lobby's table grid (UITableGridTabs): the table's stakes, buy-in and seats;
/// a tap selects the table in the lobby controller, a tap on the selected tile plays.
/// </summary>
public class UITableGridItem : UITableItem
{
	#region Fields

	private UILobbyController m_Controller;
	private UIButton m_Button;
	private UIText m_Stakes;
	private UIText m_Seats;
	private bool m_Selected;

	#endregion

	#region Properties

	public override TableInfo TableInfo
	{
		get { return base.TableInfo; }
		set
		{
			base.TableInfo = value;
			UpdateView();
		}
	}

	/// <summary>True for the tile of the controller's current table.</summary>
	public bool Selected
	{
		get { return m_Selected; }
		set
		{
			m_Selected = value;
			if (m_Button.IsNotNULL())
				m_Button.State = value ? UIStyleStateType.Active : UIStyleStateType.Normal;
		}
	}

	#endregion

	#region Create

	public static UITableGridItem Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller, TableInfo _Table)
	{
		UITableGridItem item = UITools.CreateObject<UITableGridItem>(_Group, _ID);
		item.Create(_Rect, _Controller, _Table);
		return item;
	}

	private void Create(Rect _Rect, UILobbyController _Controller, TableInfo _Table)
	{
		base.Create(_Rect);
		m_Controller = _Controller;

		m_Button = UIButton.Create(this, "tile", new Rect(0f, 0f, _Rect.width, _Rect.height), string.Empty, UIRender.GetStyle("lobby_grid_tile"), OnTap, UIButtonHoverModificator.AppearingEffect);
		// Stakes take the top 60% and seats the bottom 40%. On an 80-high tile that is 48 and 32.
		m_Stakes = UIText.Create(this, "stakes", new Rect(0f, 0f, _Rect.width, _Rect.height * 0.6f), string.Empty, UIRender.GetStyle("lobby_grid_stakes"));
		m_Seats = UIText.Create(this, "seats", new Rect(0f, _Rect.height * 0.6f, _Rect.width, _Rect.height * 0.4f), string.Empty, UIRender.GetStyle("lobby_grid_seats"));
		// Assigned last because UpdateView returns early while the text nodes are missing.
		TableInfo = _Table;
	}

	#endregion

	#region Private

	private void UpdateView()
	{
		TableInfo info = base.TableInfo;
		// A null table leaves the texts as they were.
		if (info == null || m_Stakes.IsNULL())
			return;
		m_Stakes.Text = info.BlindsToString();
		// Taken against total seats, for example "2/6".
		m_Seats.Text = string.Format("{0}/{1}", info.Players.Length, info.Places);
	}

	private void OnTap()
	{
		TableInfo info = base.TableInfo;
		if (info == null || m_Controller == null)
			return;

		// Play needs both the highlight and the controller's current table compared with ==, while
		// the grid highlights by ID.
		if (m_Selected && m_Controller.CurrentTable == info)
		{
			TableManager.instance.Play(info, m_Controller.Return, ExternalApp.Location.TABLES);
		}
		else
		{
			m_Controller.SelectTable(info, false);
		}
	}

	#endregion

	public override string DisplayText
	{
		// Follows the stakes text, so it is empty until a table has been shown.
		get { return m_Stakes.IsNotNULL() ? m_Stakes.Text : string.Empty; }
	}
}
