// Stands in for the Unity engine's Texture2D: an image held as pixels in memory. Pixels are set
// and read back, read from the active render texture (which nothing has drawn on: black), and
// written out as PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		int m_width;
		int m_height;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
			filterMode = FilterMode.Bilinear;
			anisoLevel = 1;
		}

		public override int width
		{
			get { return m_width; }
			set { }
		}

		public override int height
		{
			get { return m_height; }
			set { }
		}

		/// <summary>New size with undefined (here: cleared) pixels, as the engine does.</summary>
		public bool Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
			return true;
		}

		int Index(int x, int y)
		{
			x = Math.Max(0, Math.Min(m_width - 1, x));
			y = Math.Max(0, Math.Min(m_height - 1, y));
			return y * m_width + x;
		}

		/// <summary>The pixel at (x, y), counted from the bottom left; outside, the nearest edge pixel.</summary>
		public Color GetPixel(int x, int y)
		{
			if (m_pixels.Length == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			return m_pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height)
			{
				return;
			}
			m_pixels[y * m_width + x] = color;
		}

		public Color[] GetPixels()
		{
			return (Color[])m_pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return block;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		/// <summary>Sends the pixels to the graphics card: there is none here.</summary>
		public void Apply()
		{
		}

		/// <summary>Copies a block of the active render target to (destX, destY). Nothing has been
		/// drawn on any target here, so the block is opaque black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++)
				{
					SetPixel(destX + i, destY + j, new Color(0f, 0f, 0f, 1f));
				}
			}
		}

		/// <summary>The image as a PNG file (8-bit RGBA, top row first).</summary>
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[m_height * (1 + m_width * 4)];
			int p = 0;
			for (int y = m_height - 1; y >= 0; y--)
			{
				raw[p++] = 0;
				for (int x = 0; x < m_width; x++)
				{
					Color32 c = m_pixels[y * m_width + x];
					raw[p++] = c.r;
					raw[p++] = c.g;
					raw[p++] = c.b;
					raw[p++] = c.a;
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				z.Write(raw, 0, raw.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)m_width);
			WriteBigEndian(header, 4, (uint)m_height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] buffer = new byte[12 + data.Length];
			WriteBigEndian(buffer, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				buffer[4 + i] = (byte)type[i];
			}
			Array.Copy(data, 0, buffer, 8, data.Length);
			WriteBigEndian(buffer, 8 + data.Length, Crc(buffer, 4, 4 + data.Length));
			png.Write(buffer, 0, buffer.Length);
		}

		static uint Crc(byte[] buffer, int offset, int count)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= buffer[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
