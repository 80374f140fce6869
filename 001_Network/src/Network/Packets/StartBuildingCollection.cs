/*
 * Starts building a collection on the server and returns it. The Collection constructor builds it
 * from /R/P/COLLECTION in an OK reply. The success closure reads m_Collection when called. An
 * ERROR reply copies MSG into ErrorMSG. A missing CODE or a constructor exception is logged and
 * sets the invalid-format text.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class StartBuildingCollection : Packet
	{
		private Collection m_Collection;

		public StartBuildingCollection(Action<Collection> _Success, Action<string> _Failed) : base(string.Format("STARTBUILDINGCOLLECTION"), null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Collection);
			};
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement rElement = _Packet.SelectSingleElement("/R/R");
				if (rElement != null)
				{
					XAttribute codeAttribute = rElement.Attribute("CODE");
					if (codeAttribute != null)
					{
						if (codeAttribute.Value == "ERROR")
						{
							ErrorMSG = rElement.GetStrAttr("MSG");
						}
						else if (codeAttribute.Value == "OK")
						{
							m_Collection = new Collection(_Packet.SelectSingleElement("/R/P/COLLECTION"));
							// Follows the Collection construction, so a throw there leaves IsOK
							// false.
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in STARTBUILDINGCOLLECTION response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				Print.LogException(_E);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
