using System;

/// <summary>
/// Marks a class as the implementation for one or more games (e.g. a table loader):
/// <c>[SupportGame(GameID.POKER)]</c>. SupportedGamesPrebuild scans these attributes and maps
/// each GameID to the marked subclass of a base type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class SupportGame : Attribute
{
	#region Fields

	private readonly GameID[] m_GameIDs;

	#endregion

	#region Properties

	/// <summary>The games the marked class serves.</summary>
	public GameID[] GameIDs
	{
		get { return m_GameIDs; }
	}

	#endregion

	#region Construct

	public SupportGame(params GameID[] _GameIDs)
	{
		m_GameIDs = _GameIDs ?? new GameID[0];
	}

	#endregion
}
