// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System.Text;

namespace UnityEngine {
	/// <summary>A text or binary file loaded by Resources.Load.</summary>
	public class TextAsset : Object {
		readonly byte[] m_Bytes;

		/// <summary>An asset holding the text, as UTF-8.</summary>
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? string.Empty)) {
		}

		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		/// <summary>The content as UTF-8 text, without a byte-order mark.</summary>
		public string text {
			get {
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		/// <summary>The raw content.</summary>
		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}
}
