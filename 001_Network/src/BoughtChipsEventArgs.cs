using System;
using System.Xml.Serialization;

/// <summary>
/// Chips credited by a store purchase (user event TYPE="BOUGHT_CHIPS", AMOUNT, COMMENT, REASON).
/// MetricsManager reports it; it has no view of its own.
/// </summary>
public class BoughtChipsEventArgs : ServerEventArgs
{
	public BoughtChipsEventArgs()
	{
	}

	public BoughtChipsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason)
		: base(_Offline, _Date, _EventID)
	{
		this.Amount = _Amount;
		this.Comment = _Comment;
		this.Reason = _Reason;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Chips; }
	}

	public long Amount { get; set; }

	public string Comment { get; set; }

	public TranscationReason Reason { get; set; }

	public override bool HasValidView(UIContentStyle _Style)
	{
		return false;
	}
}
