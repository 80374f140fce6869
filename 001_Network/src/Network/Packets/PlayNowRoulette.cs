/*
 * Asks for a roulette seat of a given RouletteType and, on an OK reply, parses the TABLE element
 * into a TableInfo for the success callback. The type goes after -t as its enum member name from
 * ToString(). Parsing and error handling follow the same pattern as the other table requests.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class PlayNowRoulette : Packet
    {
        /// <summary>
        /// Written only by a parse of an OK reply.
        /// </summary>
        private TableInfo m_TableInfo;

        public PlayNowRoulette(RouletteType _Type, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("ROULETTE_PLAYNOW -t{0}", _Type.ToString()), null, _Failed, _Cancel, true)
        {
            // The table is read when the callback fires, not when it is built.
            Success = delegate
            {
                if (_Success != null)
                {
                    _Success(m_TableInfo);
                }
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // If /R/R is missing, the method returns without setting IsOK or ErrorMSG.
                var _PacketR = _Packet.SelectSingleElement("/R/R");
                if (_PacketR != null)
                {
                    var _CodeAttr = _PacketR.Attribute("CODE");
                    if (_CodeAttr != null)
                    {
                        // An unknown CODE value leaves every field as it was.
                        if (_CodeAttr.Value == "ERROR")
                        {
                            ErrorMSG = _PacketR.GetStrAttr("MSG");
                        }
                        else
                        if (_CodeAttr.Value == "OK")
                        {
                            // IsOK comes after Parse, so a failed parse never marks the packet OK.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in ROULETTE_PLAYNOW response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception, and callers see only the localized generic format error.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
