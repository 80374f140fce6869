using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the loaders that bring the account to a table of one game (TableManager keeps one per
/// game): play now, join, observe, create, ask for a table's info and leave. The poker loader
/// opens the table as a view; the scene loaders load the table's scene.
/// </summary>
public abstract class TableLoader : MonoBehaviour
{
	#region Abstract members

	/// <summary>Asks the server for any table with a free seat and joins it.</summary>
	public abstract void PlayNow(Action _Return);

	/// <summary>Joins a table at the first free seat (observes it when none is free).</summary>
	public abstract void Play(TableInfo _Join, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false);

	/// <summary>Joins a table at that seat.</summary>
	public abstract void Play(TableInfo _Join, int _Place, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false);

	/// <summary>Opens a table as a spectator.</summary>
	public abstract void Observe(TableInfo _Join, Action _Return);

	/// <summary>Creates a private table and joins it.</summary>
	public abstract void Create(TableInfo _Create, Action _Return);

	/// <summary>Asks the server for the current info of a table.</summary>
	public abstract void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed);

	/// <summary>Tells the server the account leaves the table.</summary>
	public abstract void Leave(TableInfo _Table, Action _Success);

	#endregion

	#region Helpers

	/// <summary>
	/// Makes sure the account is connected to the server that hosts the table: when the table
	/// names another server than the connected one, the client moves there (the requests sent next
	/// are sent again once connected).
	/// </summary>
	protected void CheckServerIDIsValid(string _ServerID)
	{
		if (string.IsNullOrEmpty(_ServerID) || GameClient.instance == null)
			return;

		string connected = GameClient.instance.ConnectedServerID;
		if (string.IsNullOrEmpty(connected) || connected == _ServerID)
			return;

		Print.LogWarning(string.Format("The table is on server {0}, connected to {1}: changing server", _ServerID, connected));
		GameClient.instance.ChangeServer(_ServerID, true, true);
	}

	/// <summary>Tells the account that the table could not be created.</summary>
	protected void InstantiateCreateTableError()
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_CREATETABLE"), true);
		StatisticManager.LogErrorMessage("ERROR_PACKET_CREATETABLE");
	}

	/// <summary>Frees what the menus left loaded before a table is built.</summary>
	protected void FreeResources()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	#endregion
}
