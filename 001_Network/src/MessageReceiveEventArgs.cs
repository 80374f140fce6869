using System;
using System.Xml.Serialization;

/// <summary>
/// A private message from another player (user event TYPE="MESSAGE" with a MSG child, read by the
/// model's Message(XElement)). Messages are shown by the messages screen, not as notifications.
/// </summary>
public class MessageReceiveEventArgs : ServerEventArgs
{
	public MessageReceiveEventArgs()
	{
	}

	public MessageReceiveEventArgs(bool _Offline, DateTime _Date, ulong _EventID, Message _Message)
		: base(_Offline, _Date, _EventID)
	{
		this.Message = _Message;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get { return ServerEventType.Message; }
	}

	public Message Message { get; set; }

	public override bool HasValidView(UIContentStyle _Style)
	{
		return false;
	}
}
