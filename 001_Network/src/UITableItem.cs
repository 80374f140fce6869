using System;
using UnityEngine;

/// <summary>
/// One table card in a lobby table list (UITableCollection): the table it shows and the number of
/// the list update that made or last reused it, so that cards left from an older update can be
/// told apart and reused or removed.
/// </summary>
public abstract class UITableItem : UINode
{
	#region Fields

	private TableInfo m_TableInfo;

	#endregion

	#region Properties

	/// <summary>The table the card shows.</summary>
	public virtual TableInfo TableInfo
	{
		get { return m_TableInfo; }
		set { m_TableInfo = value; }
	}

	/// <summary>The UITableCollection update (RequestID) that made or last reused the card.</summary>
	public Int64 RequestID { get; set; }

	public override string DisplayText
	{
		get { return m_TableInfo != null ? string.Format("table {0}", m_TableInfo.ID) : string.Empty; }
	}

	#endregion
}
