using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// Reading of the inbox, settings and lottery payloads shared by several packets.
	/// </summary>
	public static partial class NetUtils
	{
		#region Social

		/// <summary>
		/// One MSGTHREAD node (GETMESSAGETHREADS, GETMESSAGETHREAD); null stays null.
		/// </summary>
		public static MessageThread ParseMessageThread(XElement _Thread)
		{
			if (_Thread == null)
				return null;
			return new MessageThread(_Thread);
		}

		/// <summary>
		/// One MSG node (a message of a thread or of the MESSAGE user event); null stays null.
		/// </summary>
		public static Message ParseMessage(XElement _Message)
		{
			if (_Message == null)
				return null;
			return new Message(_Message);
		}

		#endregion

		#region Settings

		/// <summary>
		/// The PUSHES node of GETSETTINGS / UPDATESETTINGS; a missing node means everything on.
		/// </summary>
		public static PushSettings ParsePushSettings(XElement _Pushes)
		{
			return new PushSettings(_Pushes);
		}

		#endregion

		#region Lottery

		/// <summary>
		/// The LOTTERY node of SEELOTTERYTICKET; null stays null (no ticket).
		/// </summary>
		public static LotteryDesc ParseLottery(XElement _Lottery)
		{
			if (_Lottery == null)
				return null;
			return new LotteryDesc(_Lottery);
		}

		#endregion
	}
}
