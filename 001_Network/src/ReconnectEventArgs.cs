using System;
using System.Xml.Linq;

/// <summary>
/// The server asks the client to move to another server (pushed as C N="RECONNECT"; M@SERVER_ID is the server to connect to).
/// </summary>
public class ReconnectEventArgs : EventArgs
{
	public ReconnectEventArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.ServerID = data.GetStrAttr("SERVER_ID", string.Empty);
	}

	public string ServerID { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeReconnect(this);
	}
}
