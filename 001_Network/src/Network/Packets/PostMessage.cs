/*
 * Posts a message. It builds the command from an optional player id, an optional thread id and
 * optional URL-escaped text, and leaves out any part that is absent.
 */
namespace Network.Packets
{
    public class PostMessage : Packet
    {
        private MessageThread m_MessageThread;

        public PostMessage(ulong? _PlayerID, ulong? _ThreadID, string _Text) :
            base(string.Format("POSTMESSAGE {0} {1}", CreateKey(_PlayerID, _ThreadID), CreateText(_Text)), true)
        {
        }

        /// <summary>
        /// Joins the flags with no separator, so player 5 and thread 9 give -p5-t9. If both ids are
        /// null, the result is an empty string.
        /// </summary>
        private static string CreateKey(ulong? _PlayerID, ulong? _ThreadID)
        {
            string _Result = string.Empty;
            if (_PlayerID.HasValue)
            {
                _Result += string.Format("-p{0}", _PlayerID.Value);
            }
            if (_ThreadID.HasValue)
            {
                _Result += string.Format("-t{0}", _ThreadID.Value);
            }
            return _Result;
        }

        /// <summary>
        /// Null or empty text produces no -s flag at all; other text is URL-escaped so that spaces
        /// stay inside one argument.
        /// </summary>
        private static string CreateText(string _Text)
        {
            if (string.IsNullOrEmpty(_Text))
            {
                return string.Empty;
            }
            return string.Format("-s{0}", UnityEngine.WWW.EscapeURL(_Text));
        }
    }
}
