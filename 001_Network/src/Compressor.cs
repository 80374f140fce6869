using System.IO;
using System.IO.Compression;

/// <summary>
/// Unpacks a server frame sent compressed (plain text starting with "Z0"): the rest is a zlib
/// stream.
/// </summary>
public static class Compressor
{
	public static byte[] Decompress(byte[] _Source, int _Offset, int _Count)
	{
		using (MemoryStream input = new MemoryStream(_Source, _Offset, _Count))
		using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream()) {
			zlib.CopyTo(output);
			return output.ToArray();
		}
	}
}
