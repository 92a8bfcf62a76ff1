// Stand-in for Unity's Texture2D (UnityEngine): real RGBA8 pixels, row by row from the bottom-left; formats
// without alpha (RGB24) keep alpha at 255. ReadPixels copies from the active RenderTexture, which is blank
// (transparent black) since nothing renders. EncodeToPNG writes a real PNG (8-bit RGBA, zlib, CRC32).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Holds pixels in one Color32 array indexed row * width + column; SetPixels32 and ReadPixels
	/// write through Store, which keeps formats without alpha opaque, and EncodeToPNG emits rows in
	/// reverse order and wraps the compressed data in checksummed chunks.
	/// </summary>
	public class Texture2D : Texture
	{
		TextureFormat _format;
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipmap is ignored here, so no mip levels are kept, whereas Unity allocates a mip chain
		/// when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipmap)
		{
			w = width;
			h = height;
			_format = textureFormat;
			pixels = new Color32[width * height];
			if (!HasAlpha()) for (int i = 0; i < pixels.Length; i++) pixels[i].a = 255;
		}

		bool HasAlpha() { return _format != TextureFormat.RGB24; }

		Color32 Store(Color32 c)
		{
			if (!HasAlpha()) c.a = 255;
			return c;
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
		}

		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Texture2D.SetPixels32: block out of range");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
		}

		// Reads the active RenderTexture's (blank) pixels in rect into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int rw = (int)source.width, rh = (int)source.height;
			for (int j = 0; j < rh; j++)
				for (int i = 0; i < rw; i++) {
					int x = destX + i, y = destY + j;
					if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = Store(new Color32(0, 0, 0, 0));
				}
		}

		/// <summary>
		/// Does nothing in this stub; Unity uploads the changed pixels to the GPU here.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[h * (1 + w * 4)];
			int k = 0;
			for (int row = h - 1; row >= 0; row--) {   // PNG rows go top to bottom
				raw[k++] = 0;
				for (int x = 0; x < w; x++) {
					Color32 c = pixels[row * w + x];
					raw[k++] = c.r;
					raw[k++] = c.g;
					raw[k++] = c.b;
					raw[k++] = c.a;
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)w);
			BigEndian(ihdr, 4, (uint)h);
			ihdr[8] = 8;   // bit depth
			ihdr[9] = 6;   // colour type RGBA
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			BigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint[] crcTable;

		static uint Crc(uint crc, byte[] buf, int offset, int count)
		{
			if (crcTable == null) {
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}
}
