using System;
using System.Xml.Linq;

/// <summary>
/// The state of the account's card collections changed (pushed as C N="COLLECTION_STATE"; M@INSTANT 1 when the sender delivers the collection itself).
/// </summary>
public class CollectionStateUpdatedEventArgs : EventArgs
{
	public CollectionStateUpdatedEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.Instant = data.GetBoolAttr("INSTANT", false);
	}

	public bool Instant { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeCollectionStateUpdated(this);
	}
}
