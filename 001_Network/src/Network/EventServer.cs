using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// Parses the user events the server pushes while the client is online: one or more EVENT
	/// elements under /R/P, in the same format as the GETUSEREVENTS reply's /R/P/EVENTS/EVENT
	/// (see NetUtils), e.g.
	/// <code>&lt;R&gt;&lt;P&gt;&lt;EVENT ID="77" TYPE="BOUGHT_GOLD" DATE="1700000000" AMOUNT="50" REASON="PURCHASE"/&gt;&lt;/P&gt;&lt;/R&gt;</code>
	/// The events are parsed now and raised, in order, by the returned action.
	/// </summary>
	public class EventServer : NetEvent
	{
		public const string EVENT_PATH = "/R/P/EVENT";

		public override System.Action ParseEvent(long _Tick, XContainer _Packet)
		{
			if (IsReply(_Packet))
			{
				return null;
			}
			List<ServerEventArgs> events = new List<ServerEventArgs>();
			bool any = false;
			foreach (XElement node in _Packet.SelectElements(EVENT_PATH))
			{
				any = true;
				try
				{
					ServerEventArgs args = NetUtils.ParseEvent(false, node);
					if (args != null)
					{
						events.Add(args);
					}
				}
				catch (Exception e)
				{
					// One bad node does not stop the others.
					Print.LogError("[EventServer] Can't parse user event: " + node);
					Print.LogException(e);
				}
			}
			if (!any)
			{
				return null;
			}
			// A document of EVENT elements is this parser's even when none of them is known, so
			// an empty action is returned and no one else parses it.
			ServerEventArgs[] parsed = events.ToArray();
			return delegate
			{
				foreach (ServerEventArgs args in parsed)
				{
					NetUtils.RaiseEvent(args);
				}
			};
		}
	}
}
