// The game server's plain stand-in: the wire of Network/NetState.cs (AES-128 ECB PKCS7 with the connection secret, and its frames).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Encrypts and frames one connection's traffic the way NetState.cs does. The key is the first
	/// 16 bytes of the UTF-8 secret, zero-padded ("CONNECTION_SECRET_PLACEHOLDER" gives
	/// "CONNECTION_SECRE"); ECB ignores the IV. Nothing is ever compressed.
	/// Client to server: 1 byte length L (L &lt;= 240) + ciphertext, or 0xFF + 4-byte big-endian length
	/// + ciphertext. Server to client: 4-byte big-endian length + ciphertext.
	/// </summary>
	public sealed class Wire : IDisposable
	{
		public const int SHORT_FRAME_MAX = 240;
		public const int LONG_FRAME_MARK = 255;
		/// <summary>
		/// Larger client frames are taken for garbage and end the connection.
		/// </summary>
		public const int MAX_FRAME = 16 * 1024 * 1024;

		private readonly Aes m_Aes;
		private readonly object m_Lock = new object();

		public Wire(string _Secret)
		{
			m_Aes = Aes.Create();
			m_Aes.Key = MakeKey(_Secret);
		}

		public static byte[] MakeKey(string _Secret)
		{
			byte[] secret = Encoding.UTF8.GetBytes(_Secret ?? string.Empty);
			byte[] key = new byte[16];
			Array.Copy(secret, key, Math.Min(secret.Length, key.Length));
			return key;
		}

		public byte[] Encrypt(string _Text)
		{
			byte[] plain = Encoding.UTF8.GetBytes(_Text);
			lock (m_Lock)
				return m_Aes.EncryptEcb(plain, PaddingMode.PKCS7);
		}

		public string Decrypt(byte[] _Cipher)
		{
			byte[] plain;
			lock (m_Lock)
				plain = m_Aes.DecryptEcb(_Cipher, PaddingMode.PKCS7);
			return Encoding.UTF8.GetString(plain);
		}

		/// <summary>
		/// A server frame, to be written in one send: NetState reads the 4-byte header even when
		/// fewer bytes have arrived.
		/// </summary>
		public byte[] ServerFrame(string _Xml)
		{
			byte[] cipher = Encrypt(_Xml);
			byte[] frame = new byte[cipher.Length + 4];
			frame[0] = (byte)(cipher.Length >> 24);
			frame[1] = (byte)(cipher.Length >> 16);
			frame[2] = (byte)(cipher.Length >> 8);
			frame[3] = (byte)cipher.Length;
			Buffer.BlockCopy(cipher, 0, frame, 4, cipher.Length);
			return frame;
		}

		/// <summary>
		/// A client frame, as NetState.Send builds it (for test clients).
		/// </summary>
		public byte[] ClientFrame(string _Command)
		{
			byte[] cipher = Encrypt(_Command);
			int head = cipher.Length <= SHORT_FRAME_MAX ? 1 : 5;
			byte[] frame = new byte[cipher.Length + head];
			if (head == 1)
				frame[0] = (byte)cipher.Length;
			else
			{
				frame[0] = LONG_FRAME_MARK;
				frame[1] = (byte)(cipher.Length >> 24);
				frame[2] = (byte)(cipher.Length >> 16);
				frame[3] = (byte)(cipher.Length >> 8);
				frame[4] = (byte)cipher.Length;
			}
			Buffer.BlockCopy(cipher, 0, frame, head, cipher.Length);
			return frame;
		}

		/// <summary>
		/// Reads one client frame's ciphertext; null when the stream ends between frames.
		/// </summary>
		public static async Task<byte[]> ReadClientFrame(Stream _Stream, CancellationToken _Cancel)
		{
			byte[] head = new byte[4];
			if (await _Stream.ReadAtLeastAsync(head.AsMemory(0, 1), 1, false, _Cancel).ConfigureAwait(false) == 0)
				return null;
			int length = head[0];
			if (length == LONG_FRAME_MARK)
			{
				await _Stream.ReadExactlyAsync(head, 0, 4, _Cancel).ConfigureAwait(false);
				length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
			}
			else if (length > SHORT_FRAME_MAX)
				throw new InvalidDataException("bad frame length byte " + length);
			if (length <= 0 || length > MAX_FRAME)
				throw new InvalidDataException("bad frame length " + length);
			byte[] cipher = new byte[length];
			await _Stream.ReadExactlyAsync(cipher, 0, length, _Cancel).ConfigureAwait(false);
			return cipher;
		}

		public void Dispose()
		{
			m_Aes.Dispose();
		}
	}
}
