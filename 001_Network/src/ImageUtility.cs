using System;
using UnityEngine;

/// <summary>
/// Decodes the image bytes the resource manager gets (bundled atlas assets and web downloads) into
/// textures. Raw texture files (RawFileHeader followed by the pixel bytes) are loaded as they are.
/// PNG and JPEG files are read for their size and kind: nothing is drawn in this build, so they
/// become a blank texture of the image's size (RGBA32 when the image has alpha, RGB24 when it is
/// opaque), as the engine's Texture2D.LoadImage would size them.
/// </summary>
public static class ImageUtility
{
	#region Kinds

	/// <summary>The kinds of image bytes told apart.</summary>
	public enum ImageKind
	{
		Unknown,
		Raw,
		Png,
		Jpeg
	}

	private static readonly byte[] PNG_SIGNATURE = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

	/// <summary>The kind of the bytes, from their first bytes.</summary>
	public static ImageKind GetKind(byte[] _Bytes)
	{
		if (_Bytes == null || _Bytes.Length < 4)
			return ImageKind.Unknown;
		if (RawFileHeader.IsRawFile(_Bytes))
			return ImageKind.Raw;
		if (StartsWith(_Bytes, PNG_SIGNATURE))
			return ImageKind.Png;
		if (_Bytes[0] == 0xFF && _Bytes[1] == 0xD8 && _Bytes[2] == 0xFF)
			return ImageKind.Jpeg;
		return ImageKind.Unknown;
	}

	#endregion

	#region Decode

	/// <summary>
	/// Decodes _Bytes into a texture; false (and a null texture) when the bytes are no image of a
	/// known kind or are cut short. _MakeNoLongerReadable frees the CPU copy after the upload, as
	/// Texture2D.Apply does.
	/// </summary>
	public static bool Decode(byte[] _Bytes, bool _MakeNoLongerReadable, out ResourceManager.TexturePtr _Texture)
	{
		_Texture = null;
		try
		{
			int width, height;
			TextureFormat format;
			switch (GetKind(_Bytes))
			{
				case ImageKind.Raw:
					{
						RawFileHeader header = RawFileHeader.FromBytes(_Bytes, 0, _Bytes.Length);
						if (header == null || header.Width == 0 || header.Height == 0)
							return false;
						byte[] data = new byte[_Bytes.Length - RawFileHeader.SIZE];
						if (data.Length == 0)
							return false;
						Buffer.BlockCopy(_Bytes, RawFileHeader.SIZE, data, 0, data.Length);
						Texture2D texture = new Texture2D(header.Width, header.Height, header.Format, false);
						texture.LoadRawTextureData(data);
						texture.Apply(false, _MakeNoLongerReadable);
						_Texture = new ResourceManager.TexturePtr(texture, header.TargetFormat, ResourceManager.TexturePtr.DestroyCallback);
						return true;
					}
				case ImageKind.Png:
					if (!ReadPngInfo(_Bytes, out width, out height, out format))
						return false;
					break;
				case ImageKind.Jpeg:
					if (!ReadJpegInfo(_Bytes, out width, out height))
						return false;
					format = TextureFormat.RGB24;
					break;
				default:
					return false;
			}
			Texture2D blank = new Texture2D(width, height, format, false);
			blank.Apply(false, _MakeNoLongerReadable);
			_Texture = new ResourceManager.TexturePtr(blank, format, ResourceManager.TexturePtr.DestroyCallback);
			return true;
		}
		catch (Exception e)
		{
			Print.LogError("[ImageUtility] Decode failed: " + e.Message);
			_Texture = null;
			return false;
		}
	}

	/// <summary>The size of a PNG or JPEG image, false for other bytes.</summary>
	public static bool GetSize(byte[] _Bytes, out int _Width, out int _Height)
	{
		TextureFormat format;
		switch (GetKind(_Bytes))
		{
			case ImageKind.Png:
				return ReadPngInfo(_Bytes, out _Width, out _Height, out format);
			case ImageKind.Jpeg:
				return ReadJpegInfo(_Bytes, out _Width, out _Height);
			case ImageKind.Raw:
				RawFileHeader header = RawFileHeader.FromBytes(_Bytes, 0, _Bytes.Length);
				_Width = header.Width;
				_Height = header.Height;
				return true;
		}
		_Width = 0;
		_Height = 0;
		return false;
	}

	#endregion

	#region PNG

	/// <summary>
	/// Reads the IHDR chunk (the first one): width and height, and the colour type that tells
	/// whether the image has alpha (grey+alpha, RGBA, or a palette with a tRNS chunk).
	/// </summary>
	private static bool ReadPngInfo(byte[] _Bytes, out int _Width, out int _Height, out TextureFormat _Format)
	{
		_Width = 0;
		_Height = 0;
		_Format = TextureFormat.RGBA32;
		// signature (8), chunk length (4), "IHDR" (4), width (4), height (4), depth (1), colour type (1)
		if (_Bytes.Length < 26 || _Bytes[12] != 'I' || _Bytes[13] != 'H' || _Bytes[14] != 'D' || _Bytes[15] != 'R')
			return false;
		_Width = ReadInt32BE(_Bytes, 16);
		_Height = ReadInt32BE(_Bytes, 20);
		if (_Width <= 0 || _Height <= 0)
			return false;
		int colourType = _Bytes[25];
		bool alpha = colourType == 4 || colourType == 6 || HasPngChunk(_Bytes, "tRNS");
		_Format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
		return true;
	}

	/// <summary>A chunk of that type comes before the image data.</summary>
	private static bool HasPngChunk(byte[] _Bytes, string _Type)
	{
		int pos = 8;
		while (pos + 8 <= _Bytes.Length)
		{
			int length = ReadInt32BE(_Bytes, pos);
			string type = new string(new char[] { (char)_Bytes[pos + 4], (char)_Bytes[pos + 5], (char)_Bytes[pos + 6], (char)_Bytes[pos + 7] });
			if (type == _Type)
				return true;
			if (type == "IDAT" || type == "IEND" || length < 0)
				return false;
			pos += 12 + length;
		}
		return false;
	}

	#endregion

	#region JPEG

	/// <summary>Walks the markers to the first start-of-frame (SOF0-SOF15 but DHT, JPG and DAC),
	/// which holds the height and width.</summary>
	private static bool ReadJpegInfo(byte[] _Bytes, out int _Width, out int _Height)
	{
		_Width = 0;
		_Height = 0;
		int pos = 2;
		while (pos + 4 <= _Bytes.Length)
		{
			if (_Bytes[pos] != 0xFF)
				return false;
			byte marker = _Bytes[pos + 1];
			if (marker == 0xFF)
			{
				pos++;
				continue;
			}
			// markers without a length
			if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
			{
				pos += 2;
				continue;
			}
			if (marker == 0xD9 || marker == 0xDA)
				return false;
			int length = (_Bytes[pos + 2] << 8) | _Bytes[pos + 3];
			if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
			{
				if (pos + 9 > _Bytes.Length)
					return false;
				_Height = (_Bytes[pos + 5] << 8) | _Bytes[pos + 6];
				_Width = (_Bytes[pos + 7] << 8) | _Bytes[pos + 8];
				return _Width > 0 && _Height > 0;
			}
			if (length < 2)
				return false;
			pos += 2 + length;
		}
		return false;
	}

	#endregion

	#region Helpers

	private static bool StartsWith(byte[] _Bytes, byte[] _Prefix)
	{
		if (_Bytes.Length < _Prefix.Length)
			return false;
		for (int i = 0; i < _Prefix.Length; i++)
		{
			if (_Bytes[i] != _Prefix[i])
				return false;
		}
		return true;
	}

	private static int ReadInt32BE(byte[] _Bytes, int _Offset)
	{
		return (_Bytes[_Offset] << 24) | (_Bytes[_Offset + 1] << 16) | (_Bytes[_Offset + 2] << 8) | _Bytes[_Offset + 3];
	}

	#endregion
}
