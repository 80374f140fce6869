/*
 * Asks to observe a blackjack table by id and, on an OK reply, parses the DESK element into a
 * TableInfo that the success callback receives. The base gets a null success action and the
 * constructor installs its own delegate, so the typed callback can receive the value
 * ResponseParser stored.
 */
using Network.Packets;
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ObserveBlackjackTable : Packet
    {
        /// <summary>
        /// Set only by ResponseParser on an OK reply; otherwise it stays null.
        /// </summary>
        private TableInfo m_TableInfo;

        public ObserveBlackjackTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("BLACKJACK_OBSERVE -d{0}", _TableID), null, _Failed, _Cancel, true)
        {
            // Reads m_TableInfo when the delegate runs, not when it is built, so it passes on
            // whatever the parse stored.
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
                // If there is no /R/R element, nothing is set, and IsOK and ErrorMSG keep their
                // previous values.
                var _PacketR = _Packet.SelectSingleElement("/R/R");
                if (_PacketR != null)
                {
                    var _CodeAttr = _PacketR.Attribute("CODE");
                    if (_CodeAttr != null)
                    {
                        // A CODE value other than ERROR or OK falls through with no change.
                        if (_CodeAttr.Value == "ERROR")
                        {
                            ErrorMSG = _PacketR.GetStrAttr("MSG");
                        }
                        else
                        if (_CodeAttr.Value == "OK")
                        {
                            // IsOK is set only after parsing returns, so an exception from Parse
                            // leaves it unset and the catch fills in the error.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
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
                // Every failure ends here, including the thrown missing-CODE error: it is logged,
                // and the error message becomes the localized generic text.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
