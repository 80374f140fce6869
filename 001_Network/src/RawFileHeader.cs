using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The header of a raw texture file: the image cache (ResourceManager) writes it before the
/// texture's raw bytes, and ImageUtility decodes files that start with it. Layout, little-endian:
/// the magic "RAWT", a version byte, width, height, format and target format as Int32, and the
/// suffix set the texture was found with as one byte (22 bytes).
/// </summary>
public class RawFileHeader
{
	#region Fields

	/// <summary>The first four bytes of a raw texture file.</summary>
	public static readonly byte[] MAGIC = new byte[] { (byte)'R', (byte)'A', (byte)'W', (byte)'T' };
	/// <summary>The layout version written.</summary>
	public const byte VERSION = 1;
	/// <summary>The size of the header in bytes.</summary>
	public const int SIZE = 22;

	private int m_Width;
	private int m_Height;
	private TextureFormat m_Format;
	private TextureFormat m_TargetFormat;
	private UISuffix m_Suffix;

	#endregion

	#region Construction

	/// <summary>The header of _Texture's raw data (its size and format), with the format it is
	/// to be used as and the suffix set it was found with.</summary>
	public RawFileHeader(Texture2D _Texture, TextureFormat _TargetFormat, UISuffixSet _SuffixSet)
		: this(_Texture != null ? _Texture.width : 0, _Texture != null ? _Texture.height : 0, _Texture != null ? _Texture.format : _TargetFormat, _TargetFormat, _SuffixSet)
	{
	}

	public RawFileHeader(int _Width, int _Height, TextureFormat _Format, TextureFormat _TargetFormat, UISuffixSet _SuffixSet)
	{
		m_Width = _Width;
		m_Height = _Height;
		m_Format = _Format;
		m_TargetFormat = _TargetFormat;
		m_Suffix = _SuffixSet != null ? _SuffixSet.Set : UISuffix.None;
	}

	#endregion

	#region Properties

	/// <summary>The width in pixels.</summary>
	public int Width { get { return m_Width; } }
	/// <summary>The height in pixels.</summary>
	public int Height { get { return m_Height; } }
	/// <summary>The format of the raw data that follows.</summary>
	public TextureFormat Format { get { return m_Format; } }
	/// <summary>The format the texture is used as (e.g. RGB24 marks an opaque image).</summary>
	public TextureFormat TargetFormat { get { return m_TargetFormat; } }

	/// <summary>The suffix set the texture was found with.</summary>
	public UISuffixSet GetSuffixSet()
	{
		return m_Suffix == UISuffix.None ? UISuffixSet.None : new UISuffixSet(m_Suffix);
	}

	#endregion

	#region Reading and writing

	/// <summary>The header's SIZE bytes.</summary>
	public byte[] GetBytes()
	{
		using (MemoryStream stream = new MemoryStream(SIZE))
		{
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				writer.Write(MAGIC);
				writer.Write(VERSION);
				writer.Write(m_Width);
				writer.Write(m_Height);
				writer.Write((int)m_Format);
				writer.Write((int)m_TargetFormat);
				writer.Write((byte)m_Suffix);
			}
			return stream.ToArray();
		}
	}

	/// <summary>Reads a header at the stream's position; _HeaderSize is the number of bytes read.
	/// Throws InvalidDataException when the bytes are no raw texture header.</summary>
	public static RawFileHeader ReadFromStream(Stream _Stream, out int _HeaderSize)
	{
		byte[] bytes = new byte[SIZE];
		int read = 0;
		while (read < SIZE)
		{
			int n = _Stream.Read(bytes, read, SIZE - read);
			if (n <= 0)
				break;
			read += n;
		}
		_HeaderSize = read;
		RawFileHeader header = FromBytes(bytes, 0, read);
		if (header == null)
			throw new InvalidDataException("Not a raw texture header");
		return header;
	}

	/// <summary>The bytes start with a raw texture header.</summary>
	public static bool IsRawFile(byte[] _Bytes)
	{
		if (_Bytes == null || _Bytes.Length < SIZE)
			return false;
		for (int i = 0; i < MAGIC.Length; i++)
		{
			if (_Bytes[i] != MAGIC[i])
				return false;
		}
		return true;
	}

	/// <summary>The header in _Count bytes from _Offset, or null when they hold none.</summary>
	public static RawFileHeader FromBytes(byte[] _Bytes, int _Offset, int _Count)
	{
		if (_Bytes == null || _Count < SIZE || _Offset < 0 || _Offset + SIZE > _Bytes.Length)
			return null;
		for (int i = 0; i < MAGIC.Length; i++)
		{
			if (_Bytes[_Offset + i] != MAGIC[i])
				return null;
		}
		if (_Bytes[_Offset + 4] > VERSION)
			return null;
		int width = BitConverter.ToInt32(_Bytes, _Offset + 5);
		int height = BitConverter.ToInt32(_Bytes, _Offset + 9);
		if (width < 0 || height < 0)
			return null;
		TextureFormat format = (TextureFormat)BitConverter.ToInt32(_Bytes, _Offset + 13);
		TextureFormat target = (TextureFormat)BitConverter.ToInt32(_Bytes, _Offset + 17);
		UISuffix suffix = (UISuffix)_Bytes[_Offset + 21];
		return new RawFileHeader(width, height, format, target, new UISuffixSet(suffix));
	}

	#endregion
}
