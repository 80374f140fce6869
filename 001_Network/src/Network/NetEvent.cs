using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// A parser of documents the server pushes without being asked. GameClient.ProcessEvent hands
	/// every document that answers no pending request to its parsers in turn (EventNotify, then
	/// EventServer) on the socket thread; the first to return an action wins, and GameClient runs
	/// that action on the main thread in Update.
	/// </summary>
	public abstract class NetEvent
	{
		/// <summary>
		/// Parses the document now and returns the action that raises the event, or null when the
		/// document is not this parser's kind. _Tick is when the document arrived
		/// (DateTime.Now.Ticks).
		/// </summary>
		public abstract System.Action ParseEvent(long _Tick, XContainer _Packet);

		/// <summary>
		/// Replies carry /R/R (ID and CODE); a late reply to a cancelled request is no event.
		/// </summary>
		protected static bool IsReply(XContainer _Packet)
		{
			return _Packet.SelectSingleElement("/R/R") != null;
		}

		/// <summary>
		/// One action that runs the given ones in order; null when there are none.
		/// </summary>
		protected static System.Action Combine(System.Collections.Generic.List<System.Action> _Actions)
		{
			_Actions.RemoveAll(_Action => _Action == null);
			if (_Actions.Count == 0)
			{
				return null;
			}
			if (_Actions.Count == 1)
			{
				return _Actions[0];
			}
			System.Action[] actions = _Actions.ToArray();
			return delegate
			{
				foreach (System.Action action in actions)
				{
					action();
				}
			};
		}
	}
}
