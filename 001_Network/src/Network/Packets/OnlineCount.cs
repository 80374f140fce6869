/*
 * Asks the server how many players are online and passes that count to the success callback. It
 * takes no failure or cancel callback. ResponseParser requires an ONLINECOUNT node on OK and turns
 * any format problem into the localized invalid-response message.
 */
using UnityEngine;
using System.Xml.Linq;
using System;

namespace Network.Packets
{
    public class OnlineCount : Packet
    {
        /// <summary>
        /// Holds the parsed count, and stays 0 until an OK reply has been parsed.
        /// </summary>
        private int m_Count;

        public OnlineCount(Action<int> _Success)
            : base("GETONLINECOUNT", true, true)
        {
            // The delegate reads m_Count when it is invoked, so it hands over the value from the
            // latest parse.
            Success = delegate
            {
                if (_Success != null)
                {
                    _Success(m_Count);
                }
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // If /R/R is absent, nothing changes and IsOK is not set.
                var _PacketR = _Packet.SelectSingleElement("/R/R");
                if (_PacketR != null)
                {
                    var _CodeAttr = _PacketR.Attribute("CODE");
                    if (_CodeAttr != null)
                    {
                        if (_CodeAttr.Value == "ERROR")
                        {
                            ErrorMSG = _PacketR.GetStrAttr("MSG");
                        }
                        else
                        if (_CodeAttr.Value == "OK")
                        {
                            // OK alone is not enough: the count node must also exist, or the reply
                            // is treated as malformed.
                            var _OnlineCountNode = _Packet.SelectSingleElement("/R/P/ONLINECOUNT");
                            if (_OnlineCountNode == null)
                            {
                                throw new Exception("Error in GETONLINECOUNT response format: Cant find 'ONLINECOUNT' node");
                            }
                            // Reads the count from the VALUE attribute of that node.
                            m_Count = _OnlineCountNode.GetIntAttr("VALUE", 0);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // A missing CODE attribute is raised as an exception so that it goes
                        // through the same catch as other format errors.
                        throw new Exception("Error in GETONLINECOUNT response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception and replaces the error message with the localized generic
                // format error.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
