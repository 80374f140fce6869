using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
    /// <summary>
	/// A packet for using a lottery ticket of current player.
	/// </summary>
	public class UseLotteryTicket : Packet
    {
        private int m_TicketNum;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_Success">An action to invoke after success response</param>
        /// <param name="_Failed">An action to invoke after failed response</param>
        public UseLotteryTicket(System.Action<int> _Success, System.Action _Failed) : base("USELOTTERYTICKET", null, _Failed, _Failed)
        {
            // The base constructor gets null for success; this wrapper reports the ticket count
            // that ResponseParser stores, so the parse has to run before Success is invoked.
            Success = () =>
            {
                if (_Success != null)
                {
                    _Success(m_TicketNum);
                }
            };
        }

        public override void ResponseParser(System.Xml.Linq.XContainer _Packet)
        {
            try
            {
                // A missing R node neither sets IsOK nor fills ErrorMSG, so the packet stays not
                // OK with no message.
                XElement r = _Packet.SelectSingleElement("/R/R");
                if (r != null)
                {
                    XAttribute code = r.Attribute("CODE");
                    if (code != null)
                    {
                        // Any CODE other than ERROR or OK is ignored and leaves IsOK false.
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = r.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            //responce format: P -> PLAYER -> LOTTERY_TICKETS
                            XElement p = _Packet.SelectSingleElement("/R/P/PLAYER");
                            // A missing PLAYER node throws here, which the catch reports as an
                            // invalid response format before IsOK is set.
                            m_TicketNum = p.GetIntAttr("LOTTERY_TICKETS");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Only problem with response format can cause it.
                        throw new System.Exception("Error in USELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Parse failures of any kind are turned into the localized format error and never
                // rethrown.
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
