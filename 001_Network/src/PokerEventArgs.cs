using System;
using System.Xml.Linq;

/// <summary>
/// Base of the poker table events. They are built from the whole pushed document
/// &lt;R&gt;&lt;P&gt;&lt;C N="NAME" DESK="table" ID="event"&gt;&lt;M .../&gt;&lt;/C&gt;&lt;/P&gt;&lt;/R&gt;:
/// the table comes from C@DESK, the event ID from C@ID, and each event reads its own data from
/// the M element.
/// </summary>
public abstract class PokerEventArgs : GameEventArgs
{
	public const string COMMAND_PATH = "/R/P/C";
	public const string DATA_PATH = "/R/P/C/M";

	/// <summary>
	/// An event made on the client (e.g. by the tutorial), with no table.
	/// </summary>
	protected PokerEventArgs() : base(0UL)
	{
		this.Timestamp = DateTime.UtcNow;
	}

	protected PokerEventArgs(XContainer _Node) : base(ReadTableID(_Node))
	{
		this.Id = Command(_Node).GetULongAttr("ID", 0UL);
		this.Timestamp = DateTime.UtcNow;
	}

	protected PokerEventArgs(PokerEventArgs _Original) : base(_Original)
	{
		this.Timestamp = _Original.Timestamp;
	}

	/// <summary>
	/// When the event was received, in UTC.
	/// </summary>
	public DateTime Timestamp { get; set; }

	/// <summary>
	/// The command element C of a pushed document, or null.
	/// </summary>
	protected static XElement Command(XContainer _Node)
	{
		return _Node.SelectSingleElement(COMMAND_PATH);
	}

	/// <summary>
	/// The data element M of a pushed document, or null.
	/// </summary>
	protected static XElement Data(XContainer _Node)
	{
		return _Node.SelectSingleElement(DATA_PATH);
	}

	private static ulong ReadTableID(XContainer _Node)
	{
		return _Node == null ? 0UL : Command(_Node).GetULongAttr("DESK", 0UL);
	}
}
