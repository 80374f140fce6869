using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gift shop of the login reply (SHOP/GROUP/GIFT, parsed into ShopClass): the groups the shop
/// screens list, the item of a gift type, and the price coefficient a gift sells back at
/// (SELL_COEFF). Gifts the player buys are remembered as popular, most recent first, per player.
/// </summary>
public class ShopManager : MonoBehaviour
{
	#region Constants
	private const string POPULAR_KEY = "ShopPopular_{0}";
	private const int POPULAR_MAX = 10;
	#endregion

	#region Properties
	public static ShopManager instance { get; private set; }

	/// <summary>
	/// The shop groups in the server's order; empty until the first login.
	/// </summary>
	public List<ShopClass> Groups
	{
		get { return m_Groups; }
	}

	/// <summary>
	/// The share of an item's cost that selling it back gives.
	/// </summary>
	public float SellCoeff
	{
		get { return m_SellCoeff; }
	}
	#endregion

	#region Fields
	private List<ShopClass> m_Groups = new List<ShopClass>();
	private Dictionary<string, ShopItem> m_ItemsByType = new Dictionary<string, ShopItem>();
	private float m_SellCoeff = 1f;
	private List<string> m_Popular = new List<string>();
	#endregion

	static ShopManager()
	{
		PluginUtility.CreateSinglton<ShopManager>();
	}

	private void Awake()
	{
		instance = this;
	}

	#region Public methods
	/// <summary>
	/// Replaces the shop with the one of the login reply (each login and reconnect sends it).
	/// </summary>
	public void Init(ShopClass[] _Groups, float _SellCoeff)
	{
		m_Groups = _Groups != null ? new List<ShopClass>(_Groups) : new List<ShopClass>();
		m_SellCoeff = _SellCoeff;
		m_ItemsByType.Clear();
		foreach (ShopClass group in m_Groups)
		{
			if (group == null)
				continue;
			if (group.Items != null)
			{
				foreach (ShopItem item in group.Items)
					AddItem(item);
			}
			AddItem(group.PlatinumItem);
		}
		LoadPopular();
	}

	/// <summary>
	/// The shop item of a gift type, or null when the shop has none (or the type is empty).
	/// </summary>
	public ShopItem GetItemByTypeID(string _TypeID)
	{
		if (string.IsNullOrEmpty(_TypeID))
			return null;
		ShopItem item;
		m_ItemsByType.TryGetValue(_TypeID, out item);
		return item;
	}

	/// <summary>
	/// Moves a bought gift type to the front of the player's popular gifts.
	/// </summary>
	public void AddToPopular(string _TypeID)
	{
		if (string.IsNullOrEmpty(_TypeID))
			return;
		m_Popular.Remove(_TypeID);
		m_Popular.Insert(0, _TypeID);
		if (m_Popular.Count > POPULAR_MAX)
			m_Popular.RemoveRange(POPULAR_MAX, m_Popular.Count - POPULAR_MAX);
		SavePopular();
	}
	#endregion

	#region Private methods
	private void AddItem(ShopItem _Item)
	{
		// The first item of a type wins, so a platinum copy does not hide the ordinary item.
		if (_Item != null && !string.IsNullOrEmpty(_Item.TypeID) && !m_ItemsByType.ContainsKey(_Item.TypeID))
			m_ItemsByType[_Item.TypeID] = _Item;
	}

	private string PopularKey
	{
		get { return string.Format(POPULAR_KEY, Account.instance != null ? Account.instance.ID : 0UL); }
	}

	private void LoadPopular()
	{
		m_Popular.Clear();
		string saved = PlayerPrefsController.GetString(PopularKey, string.Empty);
		foreach (string typeID in saved.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			if (!m_Popular.Contains(typeID))
				m_Popular.Add(typeID);
		}
	}

	private void SavePopular()
	{
		PlayerPrefsController.SetString(PopularKey, string.Join(",", m_Popular.ToArray()));
	}
	#endregion
}
