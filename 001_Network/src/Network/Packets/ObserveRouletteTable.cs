/*
 * Asks to observe a roulette table by id and, on an OK reply, parses the TABLE element into a
 * TableInfo for the success callback. The structure matches the blackjack observer, but it uses
 * the ROULETTE_OBSERVE command and reads /R/P/TABLE instead of /R/P/DESK.
 */
using Network.Packets;
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ObserveRouletteTable : Packet
    {
        /// <summary>
        /// Filled only by a parse of an OK reply, and read later by the success delegate.
        /// </summary>
        private TableInfo m_TableInfo;

        public ObserveRouletteTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("ROULETTE_OBSERVE -d{0}", _TableID), null, _Failed, _Cancel, true)
        {
            // The wrapper defers the read of m_TableInfo until the callback actually fires.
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
                // If there is no /R/R node, none of the result fields is touched.
                var _PacketR = _Packet.SelectSingleElement("/R/R");
                if (_PacketR != null)
                {
                    var _CodeAttr = _PacketR.Attribute("CODE");
                    if (_CodeAttr != null)
                    {
                        // Any CODE value other than ERROR or OK sets nothing.
                        if (_CodeAttr.Value == "ERROR")
                        {
                            ErrorMSG = _PacketR.GetStrAttr("MSG");
                        }
                        else
                        if (_CodeAttr.Value == "OK")
                        {
                            // IsOK follows the parse, so an exception thrown by Parse skips it.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception and exposes only a localized generic message through
                // ErrorMSG.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
