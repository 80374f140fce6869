/*
 * Asks to observe a poker desk and, on an OK reply, builds a PokerTableState from the whole /R/P
 * element together with the desk id. The typed success callback is wrapped in a delegate that
 * hands over the state stored by ResponseParser.
 */
using Network.Packets;
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ObservePokerTable : Packet
    {
        private PokerTableState m_PokerTableState;
        /// <summary>
        /// Kept from the constructor because the reply is parsed later and PokerTableState needs to
        /// know which desk it describes.
        /// </summary>
        private ulong m_DeskId;

        public ObservePokerTable(ulong _DeskId, Action<PokerTableState> _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("OBSERVE -d{0}", _DeskId), null, _Failed, _Cancel, true)
        {
            // The state is read when the delegate runs, so it is null unless an OK reply has been
            // parsed first.
            Success = delegate
            {
                if (_Success != null)
                {
                    _Success(m_PokerTableState);
                }
            };
            m_DeskId = _DeskId;
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // If /R/R is missing, the method leaves IsOK, ErrorMSG and the state untouched.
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
                            // Unlike the table observers, this passes /R/P itself rather than a
                            // child element. IsOK becomes true only if the constructor returns
                            // without throwing.
                            m_PokerTableState = new PokerTableState(_Packet.SelectSingleElement("/R/P"), m_DeskId);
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
                // A missing CODE attribute or any parse exception is logged, and the error message
                // is replaced with the localized invalid-format text.
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
