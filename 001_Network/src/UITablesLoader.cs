using System;
using UnityEngine;

/// <summary>
/// The HD lobby's loading indicator over the table list (MenuMainHD): shown while the lobby
/// controller refreshes its tables (IUITablesLoader.CreateLoader / RemoveLoader), with the list
/// area hidden meanwhile. It also tells the lobby when the controller switches between the normal
/// and the pro category (_ChangeCategoryType), so the lobby can change its look.
/// </summary>
public class UITablesLoader : UINode, IUITablesLoader
{
	#region Fields

	private UINode m_TableList;
	private UILobbyController m_Controller;
	private Action<bool> m_ChangeCategoryType;
	private UILoader m_Loader;
	private bool? m_IsPro;

	#endregion

	#region Properties

	/// <summary>True while the indicator shows.</summary>
	public bool IsLoading { get { return m_Loader.IsNotNULL(); } }

	#endregion

	#region Create

	public static UITablesLoader Create(UINode _Group, string _ID, Rect _Rect, UINode _TableList, UILobbyController _Controller, Action<bool> _ChangeCategoryType)
	{
		UITablesLoader loader = UITools.CreateObject<UITablesLoader>(_Group, _ID);
		loader.Create(_Rect, _TableList, _Controller, _ChangeCategoryType);
		return loader;
	}

	private void Create(Rect _Rect, UINode _TableList, UILobbyController _Controller, Action<bool> _ChangeCategoryType)
	{
		base.Create(_Rect);
		m_TableList = _TableList;
		m_Controller = _Controller;
		m_ChangeCategoryType = _ChangeCategoryType;
	}

	/// <summary>Registers with the controller and applies its current category.</summary>
	public void Initialize()
	{
		if (m_Controller != null && m_Controller.TablesLoaders != null)
		{
			m_Controller.TablesLoaders.Add(this);
		}
		CheckCategory(true);
	}

	protected override void DoDestroy()
	{
		if (m_Controller != null && m_Controller.TablesLoaders != null)
		{
			m_Controller.TablesLoaders.Remove(this);
		}
		base.DoDestroy();
	}

	#endregion

	#region IUITablesLoader

	public void CreateLoader()
	{
		if (this.IsNULL())
			return;
		if (m_Loader.IsNULL())
		{
			Rect area = m_TableList.IsNotNULL() ? m_TableList.Rect : RectInLCS;
			m_Loader = UILoader.Create(this, "tables_loader", area, Language.Get("LOBBY_LOADING_TABLES", false, string.Empty));
		}
	}

	public void RemoveLoader()
	{
		if (m_Loader.IsNotNULL())
		{
			m_Loader.Remove();
		}
		m_Loader = null;
	}

	#endregion

	#region Update

	protected override void DoUpdate()
	{
		base.DoUpdate();
		CheckCategory(false);
	}

	/// <summary>Tells the lobby when the controller's pro flag changed.</summary>
	private void CheckCategory(bool _Force)
	{
		if (m_Controller == null)
			return;
		bool isPro = m_Controller.IsPro;
		if (_Force || m_IsPro == null || m_IsPro.Value != isPro)
		{
			m_IsPro = isPro;
			if (m_ChangeCategoryType != null)
				m_ChangeCategoryType(isPro);
		}
	}

	#endregion
}
