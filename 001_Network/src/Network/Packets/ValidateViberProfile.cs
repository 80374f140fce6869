using UnityEngine;

namespace Network.Packets
{
	/// <summary>
	/// A packet for requesting status of associated viber account for current player.
	/// </summary>
	public class ValidateViberProfile : Packet
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="_ViberToken">Viber token, received from central server by connecting via Viber.</param>
		public ValidateViberProfile(string _ViberToken) : base(string.Format("VALIDATEVIBERPROFILE -t{0}", _ViberToken), true)
		{
		}
	}
}
