// Stand-in for Mono.Security.dll's Rijndael classes that Unity projects copy in, handing the work on
// to the BCL's AES (Rijndael with a 128-bit block is AES).
using System.Security.Cryptography;

namespace Mono.Security.Cryptography
{
	public enum CipherMode { CBC = 1, ECB = 2 }

	public enum PaddingMode { None = 1, PKCS7 = 2, Zeros = 3 }

	public class RijndaelManaged
	{
		public CipherMode Mode { get; set; }
		public PaddingMode Padding { get; set; }
		public int KeySize { get; set; }
		public int BlockSize { get; set; }
		public byte[] Key { get; set; }
		public byte[] IV { get; set; }

		public ICryptoTransform CreateEncryptor()
		{
			return Create().CreateEncryptor();
		}

		public ICryptoTransform CreateDecryptor()
		{
			return Create().CreateDecryptor();
		}

		private Aes Create()
		{
			Aes aes = Aes.Create();
			aes.KeySize = KeySize;
			aes.BlockSize = BlockSize;
			aes.Mode = Mode == CipherMode.ECB ? System.Security.Cryptography.CipherMode.ECB : System.Security.Cryptography.CipherMode.CBC;
			aes.Padding = Padding == PaddingMode.PKCS7 ? System.Security.Cryptography.PaddingMode.PKCS7
				: Padding == PaddingMode.Zeros ? System.Security.Cryptography.PaddingMode.Zeros : System.Security.Cryptography.PaddingMode.None;
			aes.Key = Key;
			if (Mode != CipherMode.ECB)
				aes.IV = IV;
			return aes;
		}
	}
}
