using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 digests for cache keys and for hashing personal data in statistics.
/// </summary>
public static class MD5Utility
{
	public class MD5
	{
		private readonly System.Security.Cryptography.MD5 m_Algorithm = System.Security.Cryptography.MD5.Create();

		public static MD5 Create()
		{
			return new MD5();
		}

		public byte[] ComputeHash(byte[] _Data)
		{
			return m_Algorithm.ComputeHash(_Data);
		}

		/// <summary>
		/// The digest of the text's UTF-8 bytes as 32 lower-case hex digits; empty for null.
		/// </summary>
		public static string GetMD5String(string _Text)
		{
			if (_Text == null)
				return string.Empty;
			StringBuilder hex = new StringBuilder(32);
			foreach (byte b in Create().ComputeHash(Encoding.UTF8.GetBytes(_Text)))
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}
	}
}
