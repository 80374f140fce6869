// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): textures hold their size, settings and raw bytes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	/// <summary>Unity's numbering, since the scripts keep formats in cache file headers.</summary>
	public enum TextureFormat {
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		RGBA4444 = 13,
		BGRA32 = 14,
	}

	public enum RenderTextureFormat {
		ARGB32 = 0,
		Default = 7,
	}

	public enum FilterMode {
		Point = 0,
		Bilinear = 1,
		Trilinear = 2,
	}

	public class Texture : Object {
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture {
		byte[] m_Data;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipmap) {
			m_Width = width;
			m_Height = height;
			format = textureFormat;
			m_Data = new byte[Math.Max(0, width) * Math.Max(0, height) * BytesPerPixel(textureFormat)];
		}

		public TextureFormat format { get; private set; }

		/// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		/// <summary>Nothing is rendered, so there are no pixels to read: the texture keeps its bytes.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		/// <summary>Keeps a copy of the bytes as they are (compressed formats included).</summary>
		public void LoadRawTextureData(byte[] data) {
			if (data == null) throw new ArgumentNullException("data");
			m_Data = (byte[])data.Clone();
		}

		/// <summary>A copy of the bytes last loaded (zeros for a new texture).</summary>
		public byte[] GetRawTextureData() { return (byte[])m_Data.Clone(); }

		/// <summary>A valid baseline JPEG of the texture's size. Nothing is rendered, so the image is plain mid-grey.</summary>
		public byte[] EncodeToJPG(int quality) { return GreyJpeg(Math.Max(1, m_Width), Math.Max(1, m_Height)); }

		static int BytesPerPixel(TextureFormat f) {
			switch (f) {
				case TextureFormat.Alpha8: return 1;
				case TextureFormat.ARGB4444: case TextureFormat.RGB565: case TextureFormat.RGBA4444: return 2;
				case TextureFormat.RGB24: return 3;
				default: return 4;
			}
		}

		/// <summary>One grey component, every 8x8 block a zero DC difference and an end-of-block, each coded as the
		/// single one-bit code of a one-symbol Huffman table.</summary>
		static byte[] GreyJpeg(int w, int h) {
			MemoryStream s = new MemoryStream();
			s.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
			byte[] dqt = new byte[69];
			dqt[0] = 0xFF; dqt[1] = 0xDB; dqt[2] = 0; dqt[3] = 67; dqt[4] = 0;
			for (int i = 5; i < 69; i++) dqt[i] = 1;
			s.Write(dqt, 0, dqt.Length);
			s.Write(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0 }, 0, 13);
			byte[] dht = new byte[40];
			dht[0] = 0xFF; dht[1] = 0xC4; dht[2] = 0; dht[3] = 38;
			dht[4] = 0x00; dht[5] = 1; dht[21] = 0;
			dht[22] = 0x10; dht[23] = 1; dht[39] = 0;
			s.Write(dht, 0, dht.Length);
			s.Write(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0x00, 0, 63, 0 }, 0, 10);
			long bits = 2L * ((w + 7) / 8) * ((h + 7) / 8);
			long bytes = bits / 8;
			for (long i = 0; i < bytes; i++) s.WriteByte(0);
			int rest = (int)(bits % 8);
			if (rest != 0) s.WriteByte((byte)(0xFF >> rest));
			s.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
			return s.ToArray();
		}
	}

	public class RenderTexture : Texture {
		static readonly List<RenderTexture> s_Free = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		/// <summary>The render target that ReadPixels reads from (null for the screen).</summary>
		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public bool Create() { return true; }

		/// <summary>A texture of that size, depth and format: a released one when there is one, else a new one.</summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
			lock (s_Free) {
				for (int i = 0; i < s_Free.Count; i++) {
					RenderTexture t = s_Free[i];
					if (t.m_Width == width && t.m_Height == height && t.depth == depthBuffer && t.format == format) {
						s_Free.RemoveAt(i);
						return t;
					}
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) {
			if (temp == null) return;
			lock (s_Free) { if (!s_Free.Contains(temp)) s_Free.Add(temp); }
		}
	}
}
