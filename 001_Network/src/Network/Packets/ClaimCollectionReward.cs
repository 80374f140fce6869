/*
 * Claims a collection reward and passes the Collection parsed from /R/P/COLLECTION to the success
 * callback. The failure callback gets ErrorMSG.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ClaimCollectionReward : Packet
	{
		Collection m_Collection;
		
		public ClaimCollectionReward (Action<Collection> _Success, Action<string> _Failed)
		: base("CLAIMCOLLECTIONREWARD", null, _Failed, null, true)
		{
			// The lambda reads m_Collection when it is invoked, so it sees what ResponseParser
			// stored.
			Success = () => { if (_Success != null) _Success(m_Collection); };
		}

		public override void ResponseParser (XContainer _Packet) {
			try
			{
				var _R = _Packet.SelectSingleElement("/R/R");
				if (_R != null)
				{
					var att = _R.Attribute("CODE");
					if (att != null)
					{
						if (att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if (att.Value == "OK") {
							// The Collection is built before IsOK is set, so a throw during
							// construction leaves the packet failed with a generic error.
							m_Collection = new Collection(_Packet.SelectSingleElement("/R/P/COLLECTION"));
							IsOK = true;
						}
					}
					else
					{
						throw new Exception("Error in CLAIMCOLLECTIONREWARD response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception ex)
			{
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

	}
}
