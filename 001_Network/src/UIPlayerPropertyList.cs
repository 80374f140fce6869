using System;
using UnityEngine;

/// <summary>
/// A player's property: asks the server for what he owns (GETGIFTS, Network.Packets.GetProperty)
/// and shows a tile for every property group of the shop (UIShopClassGrid). A tap on a tile
/// opens the group's items (UIDialogPropertyGroupItems), where they can be bought or sent. In a
/// dialog (_Embedded false) the grid scrolls under a title; embedded in a profile section it takes
/// the grid's height and tells HeightChanged.
/// </summary>
public class UIPlayerPropertyList : UINode
{
	#region Constants

	private const float TITLE_HEIGHT = 48f;
	private const float TILE_WIDTH = 160f;
	private const float TILE_HEIGHT = 200f;
	private const float SPACING = 10f;

	#endregion

	#region Fields

	private PlayerInfo m_Player;
	private bool m_Embedded;
	private Action m_Close;
	private Action<ShopItem> m_Bought;
	private UILoader m_Loader;
	private UINode m_Content;
	private float m_Width;
	private float m_Height;
	private int m_Request;

	#endregion

	#region Properties

	/// <summary>The player whose property is shown.</summary>
	public PlayerInfo Player { get { return m_Player; } }

	/// <summary>The properties of the last reply (null before it).</summary>
	public Property[] Properties { get; private set; }

	/// <summary>The top property of the last reply (a shop TypeID, empty for none).</summary>
	public string TopProperty { get; private set; }

	/// <summary>Told the new height after the embedded list was built.</summary>
	public Action<float> HeightChanged { get; set; }

	#endregion

	#region Create

	public static UIPlayerPropertyList Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _Embedded, Action _Close, Action<ShopItem> _Bought)
	{
		UIPlayerPropertyList list = UITools.CreateObject<UIPlayerPropertyList>(_Group, _ID);
		list.Create(_Rect, _Player, _Embedded, _Close, _Bought);
		return list;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, bool _Embedded, Action _Close, Action<ShopItem> _Bought)
	{
		base.Create(_Rect);
		m_Player = _Player;
		m_Embedded = _Embedded;
		m_Close = _Close;
		m_Bought = _Bought;
		m_Width = _Rect.width;
		m_Height = _Rect.height;
		Reload();
	}

	#endregion

	#region Public

	/// <summary>Asks the server again and builds the list anew.</summary>
	public void Reload()
	{
		RemoveAllNodes();
		m_Content = null;
		m_Loader = UILoader.Create(this, "loader", new Rect(0f, 0f, m_Width, m_Embedded ? 40f : m_Height), string.Empty);

		if (m_Player == null || GameClient.instance == null)
		{
			ShowError();
			return;
		}

		int request = ++m_Request;
		GameClient.instance.Send(new Network.Packets.GetProperty(m_Player.ID,
			delegate(string _TopProperty, Property[] _Properties)
			{
				// The reply may come after the list is gone or after a newer request.
				if (this.IsNULL() || request != m_Request)
					return;
				TopProperty = _TopProperty;
				Properties = _Properties ?? new Property[0];
				Build();
			},
			delegate(string _Error)
			{
				if (this.IsNULL() || request != m_Request)
					return;
				Print.LogError("GETGIFTS failed: " + _Error);
				ShowError();
			}));
	}

	#endregion

	#region Private

	private void Build()
	{
		RemoveLoader();

		Vector2 tileSize = new Vector2(TILE_WIDTH, TILE_HEIGHT);
		Vector2 spacing = new Vector2(SPACING, SPACING);

		if (m_Embedded)
		{
			m_Content = UIShopClassGrid.Create(this, "property_grid", new Rect(0f, 0f, m_Width, TILE_HEIGHT), m_Player, Properties, tileSize, spacing, OnGroupClick);
			float height = m_Content.RectInLCS.height;
			RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, m_Width, height);
			if (HeightChanged != null)
				HeightChanged(height);
			return;
		}

		UIText.Create(this, "title", new Rect(0f, 0f, m_Width, TITLE_HEIGHT), Language.Get("PROFILE_PROPERTY", false, "Property").ToUpperInvariant(), UIRender.GetStyle("property_dialog_title"), false);

		Rect area = new Rect(0f, TITLE_HEIGHT, m_Width, Mathf.Max(0f, m_Height - TITLE_HEIGHT));
		UIDraggable draggable = UIDraggable.Create(this, "property_scroll", new RectOffset(4, 4, 0, 0).Remove(area), new Vector2(0f, 1f), false);
		draggable.EnableAttribute(UIAttributeClipping.ID, true);
		m_Content = UIShopClassGrid.Create(draggable.Movable, "property_grid", new Rect(10f, 0f, draggable.RectInLCS.width - 20f, draggable.RectInLCS.height), m_Player, Properties, tileSize, spacing, OnGroupClick);
		draggable.Movable.ApplyBoundChildRectToSelf();
	}

	private void ShowError()
	{
		RemoveLoader();
		UIText.Create(this, "error", new Rect(0f, 0f, m_Width, m_Embedded ? 40f : m_Height), Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, "Error"), UIRender.GetStyle("dialog_message_centered"));
	}

	private void RemoveLoader()
	{
		if (m_Loader.IsNotNULL())
			m_Loader.Remove(-1f);
		m_Loader = null;
	}

	/// <summary>A group tile was tapped: its items open; a purchase there reloads the list.</summary>
	private void OnGroupClick(ShopClass _Group)
	{
		if (_Group == null || m_Player == null)
			return;

		UIDialogPropertyGroupItems.Instantiate(_Group, m_Player, delegate(ShopItem _Item)
		{
			if (this.IsNotNULL())
				Reload();
			if (m_Bought != null)
				m_Bought(_Item);
		}, m_Close);
	}

	#endregion
}
