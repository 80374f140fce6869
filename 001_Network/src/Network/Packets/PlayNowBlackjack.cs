/*
 * Asks for a blackjack seat at any table, with no table id sent, and on an OK reply parses the
 * DESK element into a TableInfo for the success callback. The typed callback is wrapped because
 * the base takes a plain Action.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class PlayNowBlackjack : Packet
    {
        /// <summary>
        /// Set only when an OK reply is parsed.
        /// </summary>
        private TableInfo m_TableInfo;

        public PlayNowBlackjack(Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel) :
            base("BLACKJACK_PLAYNOW", null, _Failed, _Cancel, true)
        {
            // Reads m_TableInfo at call time, so it is null unless a parse succeeded before the
            // call.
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
                // If /R/R is missing, the method returns with nothing set.
                var _PacketR = _Packet.SelectSingleElement("/R/R");
                if (_PacketR != null)
                {
                    var _CodeAttr = _PacketR.Attribute("CODE");
                    if (_CodeAttr != null)
                    {
                        // A CODE value other than ERROR or OK leaves everything unchanged.
                        if (_CodeAttr.Value == "ERROR")
                        {
                            ErrorMSG = _PacketR.GetStrAttr("MSG");
                        }
                        else
                        if (_CodeAttr.Value == "OK")
                        {
                            // Parse runs before IsOK is set, so a parse failure never marks the
                            // packet OK.
                            m_TableInfo = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in BJ_PLAYNOW response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including the missing-CODE one, is logged, and the error message
                // becomes the localized generic text.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
