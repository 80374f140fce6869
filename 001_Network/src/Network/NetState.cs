/*
 * Keeps one TCP connection to a game server that exchanges length-prefixed, AES-encrypted XML
 * messages. The constructor starts the connection: a host name is resolved by DNS if needed, then
 * the socket connects, and OnConnect starts the receive loop. In that loop, OnReceive and
 * DataReceive feed bytes into ParseRecvedData, which cuts out whole frames, decrypts them,
 * optionally decompresses them, parses the XML and passes each document to GameClient. Send
 * encrypts a packet with the same key scheme and queues it asynchronously. The connection state
 * drives a clock held in static fields, so every instance shares one timeline that is paused
 * whenever a connection leaves Running.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Linq;

namespace Network
{
    public class NetState
    {
        /// <summary>
        /// Connection lifecycle. Invalid is the starting state and the state after a setup or DNS
        /// failure, CantConnect follows a failed connect, Disconnect follows Dispose(), and Running
        /// is the only state in which Send and DataReceive do any work.
        /// </summary>
        public enum Status
        {
            Invalid,
            CantConnect,
            Disconnect,
            Connecting,
            Running,
        }

        public class Data
        {
            public long Tick;
            public XDocument Document;
        }

        /// <summary>
        /// Holds incoming bytes that have not yet been parsed, starting at index 0. It starts at 64
        /// KiB and ResizeBuffer doubles it when one frame needs more room.
        /// </summary>
        private byte[] m_RecvBuffer = new byte[65536];
        /// <summary>
        /// Count of valid bytes at the front of m_RecvBuffer; the next receive writes from this
        /// index.
        /// </summary>
        private int m_RecvOffset = 0;
        private Socket m_Socket = null;
        /// <summary>
        /// Guards assigning the socket and starting each receive, so the socket and receive calls
        /// stay paired across callback threads.
        /// </summary>
        private object m_AsyncLock = new object();
        private Status m_LastStatusValue = Status.Invalid;
        private AsyncCallback m_OnReceive = null;
        private string m_Secret = null;
        /// <summary>
        /// Both timestamps are DateTime.Now.Ticks values, not values of the Time clock.
        /// </summary>
        private long m_LastSendedTime = 0;
        private long m_LastReceivedTime = 0;

        /// <summary>
        /// These are static, so every NetState shares one clock. Time is measured from
        /// m_LaunchTime, and m_PauseTime freezes it while no connection is Running. Both start
        /// equal, so Time reads 0 before the first connection.
        /// </summary>
        private static double m_LaunchTime = Utility.GetUnixTimeStamp();
        private static double m_PauseTime = m_LaunchTime;

        public NetState(DnsEndPoint _EndPoint, string _Secret)
        {
            BeginConnect(_EndPoint, _Secret);
        }

        private Status CurrentStatus
        {
            get
            {
                return m_LastStatusValue;
            }
            // The setter moves the shared clock. Leaving Running records the pause moment.
            // Entering Running moves the launch point forward by the paused span, so that span is
            // not counted. Example: launch 100, paused at 150, Running again at 170 gives a launch
            // of 120, so at 180 Time reads 60. Setting the same value twice does nothing, and
            // moving between two non-Running states leaves the clock alone.
            set
            {
                if (value != CurrentStatus)
                {
                    if (value != Status.Running && CurrentStatus == Status.Running)
                    {
                        m_PauseTime = Utility.GetUnixTimeStamp();
                    }
                    else if (value == Status.Running)
                    {
                        m_LaunchTime += Utility.GetUnixTimeStamp() - m_PauseTime;
                    }

                    m_LastStatusValue = value;
                }
            }
        }

        /// <summary>
        /// Outside Running this returns the value frozen at the last pause. In Running it advances
        /// live, in the units of Utility.GetUnixTimeStamp.
        /// </summary>
        public double Time
        {
            get
            {
                if (CurrentStatus != Status.Running)
                {
                    return m_PauseTime - m_LaunchTime;
                }
                else
                {
                    return Utility.GetUnixTimeStamp() - m_LaunchTime;
                }
            }
        }

        public Status State
        {
            get { return CurrentStatus; }
        }

        public Socket Socket
        {
            get { return m_Socket; }
        }

        public long LastSendedTime
        {
            get { return m_LastSendedTime; }
        }

        public long LastReceivedTime
        {
            get { return m_LastReceivedTime; }
        }

        /// <summary>
        /// Each check returns false without sending. Only a socket that has lost its connection is
        /// also disposed; a missing socket, a non-Running state or empty data leave the object as
        /// it is.
        /// </summary>
        public bool Send(Packet _p)
        {
            if (m_Socket == null)
            {
                Print.LogError("Send Error: m_Socket == null");
                return false;
            }

            if (CurrentStatus != Status.Running)
            {
                Print.LogError("Send Error: m_Status != Status.Running");
                return false;
            }

            if (!m_Socket.Connected)
            {
                Print.LogError("Send Error: m_Socket is not connected");
                Dispose();
                return false;
            }

            if (_p.Data == null || _p.Data.Length == 0)
            {
                Print.LogError("Send Error: packet is null or empty");
                return false;
            }

            // Stamps the packet with the shared clock before encryption.
            _p.SendTime = Time;

            Mono.Security.Cryptography.RijndaelManaged m_RijndaelManaged = new Mono.Security.Cryptography.RijndaelManaged();
            m_RijndaelManaged.Mode = Mono.Security.Cryptography.CipherMode.ECB;
            m_RijndaelManaged.Padding = Mono.Security.Cryptography.PaddingMode.PKCS7;
            m_RijndaelManaged.KeySize = 128;
            m_RijndaelManaged.BlockSize = 128;
            // The key is the UTF-8 bytes of the secret, cut off at 16 bytes or padded with zeros
            // up to 16. Example: a 5-byte secret fills key bytes 0 to 4, and bytes 5 to 15 stay 0.
            // The same 16 bytes serve as the IV, and ParseRecvedData builds the identical key to
            // decrypt.
            byte[] _key = Encoding.UTF8.GetBytes(m_Secret);
            byte[] KeyArray = new byte[16];
            int _length = _key.Length;
            if (_length > KeyArray.Length)
            {
                _length = KeyArray.Length;
            }
            Array.Copy(_key, KeyArray, _length);
            m_RijndaelManaged.Key = KeyArray;
            m_RijndaelManaged.IV = KeyArray;
            System.Security.Cryptography.ICryptoTransform cTransform = m_RijndaelManaged.CreateEncryptor();

            byte[] src = Encoding.UTF8.GetBytes(_p.Data);

            byte[] temp = cTransform.TransformFinalBlock(src, 0, src.Length);

            // Outgoing framing: a ciphertext of up to 240 bytes gets a single length byte, and a
            // longer one gets a 255 marker followed by a 4-byte big-endian length. Example: 32
            // bytes gives the prefix 32, and 300 bytes gives 255, 0, 0, 1, 44.
            byte[] dst = null;
            if (temp.Length <= 240)
            {
                dst = new byte[temp.Length + 1];
                dst[0] = (byte)temp.Length;
                Buffer.BlockCopy(temp, 0, dst, 1, temp.Length);
            }
            else
            {
                dst = new byte[temp.Length + 5];
                dst[0] = 255;
                dst[1] = (byte)(temp.Length >> 24);
                dst[2] = (byte)(temp.Length >> 16);
                dst[3] = (byte)(temp.Length >> 8);
                dst[4] = (byte)(temp.Length);
                Buffer.BlockCopy(temp, 0, dst, 5, temp.Length);
            }

            if (dst != null)
            {
                try
                {
                    // The send is queued with no callback, so a failure that happens after
                    // queueing is not reported here. Only an exception thrown while queueing leads
                    // to Dispose.
                    m_Socket.BeginSend(dst, 0, dst.Length, SocketFlags.None, null, m_Socket);
                }
                catch (Exception _e)
                {
                    Print.LogError("[NetState] Send error " + _e.Message);
                    Dispose();
                    return false;
                }
            }

            m_LastSendedTime = DateTime.Now.Ticks;

            if (Print.Enabled)
            {
                Print.Log(_p.Data);
            }

            return true;
        }

        public void Dispose()
        {
            Dispose(Status.Disconnect);
        }

        /// <summary>
        /// With no socket this returns before changing the state. That is why the failure paths
        /// that run before a socket exists set Invalid themselves. The state is set before the
        /// socket is closed, so a receive callback that arrives late finds the state is not Running
        /// and returns.
        /// </summary>
        private void Dispose(Status _Status)
        {
            if (m_Socket == null)
            {
                return;
            }

            CurrentStatus = _Status;

            try
            {
                m_Socket.Shutdown(SocketShutdown.Both);
                m_Socket.Close();
            }
            catch (Exception _e)
            {
                Print.LogError("[NetState] Dispose Exception, message  = " + _e.ToString());
            }
            m_Socket = null;
            m_OnReceive = null;
        }

        /// <summary>
        /// The port arrives as the async state that BeginConnect(DnsEndPoint, string) passed in,
        /// and only the first resolved address is tried.
        /// </summary>
        private void OnDnsResolve(IAsyncResult _Result)
        {
            try
            {
                IPAddress[] List = Dns.EndGetHostAddresses(_Result);
                int Port = (int)_Result.AsyncState;

                if (List != null && List.Length > 0)
                {
                    Print.Log("[NetState] Dns resolved: " + List[0]);
                    BeginConnect(new IPEndPoint(List[0], Port));
                }
                else
                {
                    throw new Exception("There's no ip address for this host.");
                }
            }
            catch (Exception _e)
            {
                Print.LogError("[NetState] DnsResolve:" + _e.ToString());
                CurrentStatus = Status.Invalid;
                Dispose();
            }
        }

        /// <summary>
        /// EndConnect is called only when the socket reports it is connected. Running is set before
        /// the socket is stored, and the first receive fills the buffer from index 0.
        /// </summary>
        private void OnConnect(IAsyncResult _asyncResult)
        {
            Socket Socket = (Socket)_asyncResult.AsyncState;

            try
            {
                if (Socket.Connected)
                {
                    Socket.EndConnect(_asyncResult);
                    CurrentStatus = Status.Running;

                    lock (m_AsyncLock)
                    {
                        m_Socket = Socket;
                        m_Socket.BeginReceive(m_RecvBuffer, 0, m_RecvBuffer.Length, SocketFlags.None, m_OnReceive, m_Socket);
                    }
                }
                else
                {
                    Print.LogError("[NetState] Cant connect to server");
                    Dispose(Status.CantConnect);
                }
            }
            catch (Exception _e)
            {
                Print.LogError("[NetState] OnConnect: " + _e.Message);
                Dispose(Status.CantConnect);
            }
        }

        /// <summary>
        /// A byte count of 0 means the peer closed the connection or EndReceive failed, and either
        /// way the object is disposed. After parsing, the next receive writes at m_RecvOffset, so
        /// the bytes of a partly received frame stay in front of the new data.
        /// </summary>
        private void DataReceive(Socket _s, int _byteCount)
        {
            if (CurrentStatus != Status.Running)
            {
                return;
            }

            try
            {
                if (_byteCount > 0)
                {
                    ParseRecvedData(_byteCount);

                    lock (m_AsyncLock)
                    {
                        try
                        {
                            _s.BeginReceive(m_RecvBuffer, m_RecvOffset, m_RecvBuffer.Length - m_RecvOffset, SocketFlags.None, m_OnReceive, _s);
                        }
                        catch (Exception _e)
                        {
                            Print.LogError("[NetState] " + _e.Message);
                            Dispose();
                        }
                    }
                }
                else
                {
                    Print.LogError("[NetState] byteCount <= 0");
                    Dispose();
                }

                m_LastReceivedTime = DateTime.Now.Ticks;
            }
            catch (Exception _e)
            {
                Print.LogError("[NetState] " + _e.ToString());
                Dispose();
            }
        }

        /// <summary>
        /// Exceptions from EndReceive are only logged. The byte count stays 0, so DataReceive
        /// disposes the connection.
        /// </summary>
        private void OnReceive(IAsyncResult asyncResult)
        {
            int byteCount = 0;
            Socket socket = null;
            try
            {
                socket = (Socket)asyncResult.AsyncState;
                byteCount = (socket != null) ? socket.EndReceive(asyncResult) : 0;
            }
            catch (Exception e)
            {
                Print.LogError("[NetState] OnReceive Exception, message = " + e.ToString());
            }

            DataReceive(socket, byteCount);
        }

        /// <summary>
        /// Stores the secret and the receive callback first, so they are ready before any
        /// asynchronous callback can run. It also resets both activity timestamps to now.
        /// </summary>
        private void BeginConnect(DnsEndPoint _EndPoint, string _Secret)
        {
            try
            {
                m_Secret = _Secret;
                m_OnReceive = new AsyncCallback(OnReceive);
                // Set before the connect starts: its callback (OnConnect, Running) may come at once.
                CurrentStatus = Status.Connecting;
                m_LastSendedTime = DateTime.Now.Ticks;
                m_LastReceivedTime = DateTime.Now.Ticks;

                IPAddress Address;
                // A literal IP address skips DNS. A host name is resolved asynchronously and
                // continues in OnDnsResolve.
                if (IPAddress.TryParse(_EndPoint.Host, out Address))
                {
                    this.BeginConnect(new IPEndPoint(Address, _EndPoint.Port));
                }
                else
                {
                    Dns.BeginGetHostAddresses(_EndPoint.Host, new AsyncCallback(OnDnsResolve), _EndPoint.Port);
                }
            }
            catch (Exception _e)
            {
                Print.LogError("[NetState] " + _e.ToString());
                CurrentStatus = Status.Invalid;
                Dispose();
            }
        }

        /// <summary>
        /// Creates a TCP socket for the endpoint's address family. The socket goes with the connect
        /// as its async state, so OnConnect works on the exact socket this call created.
        /// </summary>
        private void BeginConnect(IPEndPoint _EndPoint)
        {
            m_Socket = new Socket(_EndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            m_Socket.BeginConnect(_EndPoint, new AsyncCallback(OnConnect), m_Socket);
        }

        /// <summary>
        /// Doubles the size until the frame fits and keeps only the first m_RecvOffset valid bytes.
        /// Example: a 65536-byte buffer and a needed size of 100004 give 131072.
        /// </summary>
        private void ResizeBuffer(int _expectedLength)
        {
            int _length = m_RecvBuffer.Length;
            while (_length < _expectedLength)
            {
                _length <<= 1;
            }

            byte[] _newBuffer = new byte[_length];
            Array.Copy(m_RecvBuffer, _newBuffer, m_RecvOffset);
            m_RecvBuffer = _newBuffer;

            Print.LogError("[Net state] Recv buffer resized to " + _length);
        }

        /// <summary>
        /// Incoming framing is a 4-byte big-endian ciphertext length followed by the ciphertext.
        /// The loop handles every complete frame in the buffer and stops at the first incomplete
        /// one.
        /// </summary>
        private void ParseRecvedData(int _byteCount)
        {
            m_RecvOffset += _byteCount;

            while (true)
            {
                int _expectedLength = (m_RecvBuffer[0] << 24) | (m_RecvBuffer[1] << 16) | (m_RecvBuffer[2] << 8) | (m_RecvBuffer[3]);
                // The buffer grows before the completeness check, so the rest of a large frame has
                // room to arrive.
                if (_expectedLength + 4 > m_RecvBuffer.Length)
                {
                    ResizeBuffer(_expectedLength + 4);
                }

                if (m_RecvOffset < _expectedLength + 4)
                {
                    break;
                }

                try
                {
                    Mono.Security.Cryptography.RijndaelManaged m_RijndaelManaged = new Mono.Security.Cryptography.RijndaelManaged();
                    m_RijndaelManaged.Mode = Mono.Security.Cryptography.CipherMode.ECB;
                    m_RijndaelManaged.Padding = Mono.Security.Cryptography.PaddingMode.PKCS7;
                    m_RijndaelManaged.KeySize = 128;
                    m_RijndaelManaged.BlockSize = 128;
                    byte[] _key = Encoding.UTF8.GetBytes(m_Secret);
                    byte[] KeyArray = new byte[16];
                    int _length = _key.Length;
                    if (_length > KeyArray.Length)
                    {
                        _length = KeyArray.Length;
                    }
                    Array.Copy(_key, KeyArray, _length);

                    m_RijndaelManaged.Key = KeyArray;
                    m_RijndaelManaged.IV = KeyArray;
                    System.Security.Cryptography.ICryptoTransform cTransform = m_RijndaelManaged.CreateDecryptor();
                    // Only the frame's ciphertext, without its 4-byte header, is decrypted.
                    byte[] src = cTransform.TransformFinalBlock(m_RecvBuffer, 4, _expectedLength);
                    // A payload that starts with this two-byte marker is decompressed after the
                    // marker is removed. Any other payload is parsed as it is.
                    if (src[0] == 0x5A && src[1] == 0x30)
                    {
                        src = Compressor.Decompress(src, 2, src.Length - 2);
                    }

                    bool loaded = false;
                    // CheckCharacters is off, so characters that are not valid in XML do not stop
                    // parsing. A parse failure logs the decrypted text as UTF-8, along with each
                    // inner exception.
                    try
                    {
                        var settings = new XmlReaderSettings { CheckCharacters = false };
                        var reader = XmlReader.Create(new System.IO.MemoryStream(src), settings);
                        XDocument document = XDocument.Load(reader);
                        loaded = true;

                        if (Print.Enabled)
                        {
                            Print.Log(document.ToString());
                        }

                        // GameClient tries ProcessPacket first. Only when that does not return
                        // true is the document passed to ProcessEvent with the current tick count.
                        if (GameClient.instance.ProcessPacket(document) != true)
                        {
                            GameClient.instance.ProcessEvent(document, DateTime.Now.Ticks);
                        }
                    }
                    catch (Exception e)
                    {
                        Print.LogError(String.Format("Error parsing xml document: {0}", System.Text.Encoding.UTF8.GetString(src, 0, src.Length)));
                        for (var inner = e; inner != null; inner = inner.InnerException)
                        {
                            Print.LogException(inner);
                        }
                    }

                    if (!loaded)
                    {
                        Print.LogError("The document couldn't be loaded");
                    }
                }
                catch (Exception e)
                {
                    Print.LogException(e);
                }

                // The frame is removed whether or not it decrypted and parsed, so a bad frame is
                // dropped and the next one is tried. Any remaining bytes move to the front of the
                // buffer.
                m_RecvOffset -= (_expectedLength + 4);
                if (m_RecvOffset > 0)
                {
                    Array.Copy(m_RecvBuffer, _expectedLength + 4, m_RecvBuffer, 0, m_RecvOffset);
                }
            }
        }

        private byte[] ValidatePlainText(byte[] _source)
        {
            string _strValid;
            var _str = Encoding.UTF8.GetString(_source, 0, _source.Length);
            // The pattern matches unpaired high or low surrogates, control characters other than
            // tab, line feed and carriage return, and the U+FEFF, U+FFFE and U+FFFF code points.
            // Every match is removed, and the text is encoded back to UTF-8.
            Regex _regExp = new Regex("(?<![\\uD800-\\uDBFF])[\\uDC00-\\uDFFF]|[\\uD800-\\uDBFF](?![\\uDC00-\\uDFFF])|[\\x00-\\x08\\x0B\\x0C\\x0E-\\x1F\\x7F-\\x9F\\uFEFF\\uFFFE\\uFFFF]");

            if (string.IsNullOrEmpty(_str))
            {
                _strValid = string.Empty;
            }

            _strValid = _regExp.Replace(_str, string.Empty);
            return Encoding.UTF8.GetBytes(_strValid);
        }
    }
}
