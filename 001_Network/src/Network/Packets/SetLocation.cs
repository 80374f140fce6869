/*
 * Sends the device position as UPDATELOCATION. The invariant culture keeps the decimal point a
 * dot, so 55.5 is always sent as "55.5".
 */
using System;
using System.Globalization;

namespace Network.Packets
{
	public class SetLocation : Packet
	{
		public SetLocation(float _Latitude, float _Longitude, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format(CultureInfo.InvariantCulture, "UPDATELOCATION -a{0} -b{1}", _Latitude, _Longitude), _Success, _Failed, _Cancel)
		{

		}
	}
}
