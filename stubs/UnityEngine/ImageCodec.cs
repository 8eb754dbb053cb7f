// Stands in for the Unity engine: the image coding behind Texture2D.EncodeToPNG and LoadImage (PNG both ways; a JPEG gives its size only).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	internal static class ImageCodec
	{
		static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] s_CrcTable;

		// Pixels are bottom row first, as textures hold them; a PNG is top row first.
		internal static byte[] EncodePng(Color32[] pixels, int width, int height)
		{
			byte[] raw = new byte[height * (width * 4 + 1)];
			int nAt = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				raw[nAt++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[nAt++] = c.r;
					raw[nAt++] = c.g;
					raw[nAt++] = c.b;
					raw[nAt++] = c.a;
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				zlib.Write(raw, 0, raw.Length);
			}

			MemoryStream png = new MemoryStream();
			png.Write(s_PngSignature, 0, s_PngSignature.Length);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads a PNG (8 bits a channel, grey, grey-alpha, RGB, RGBA or palette, not interlaced) into pixels, bottom row first.
		internal static bool TryDecodePng(byte[] data, out Color32[] pixels, out int width, out int height)
		{
			pixels = null;
			width = 0;
			height = 0;
			if (!IsPng(data))
			{
				return false;
			}
			try
			{
				int nColorType = 0;
				int nBitDepth = 0;
				int nInterlace = 0;
				byte[] palette = null;
				byte[] paletteAlpha = null;
				MemoryStream idat = new MemoryStream();
				int nAt = 8;
				while (nAt + 8 <= data.Length)
				{
					int nLength = (int)ReadBigEndian(data, nAt);
					string strType = System.Text.Encoding.ASCII.GetString(data, nAt + 4, 4);
					int nStart = nAt + 8;
					if (nLength < 0 || nStart + nLength > data.Length)
					{
						return false;
					}
					if (strType == "IHDR")
					{
						width = (int)ReadBigEndian(data, nStart);
						height = (int)ReadBigEndian(data, nStart + 4);
						nBitDepth = data[nStart + 8];
						nColorType = data[nStart + 9];
						nInterlace = data[nStart + 12];
					}
					else if (strType == "PLTE")
					{
						palette = new byte[nLength];
						Array.Copy(data, nStart, palette, 0, nLength);
					}
					else if (strType == "tRNS")
					{
						paletteAlpha = new byte[nLength];
						Array.Copy(data, nStart, paletteAlpha, 0, nLength);
					}
					else if (strType == "IDAT")
					{
						idat.Write(data, nStart, nLength);
					}
					else if (strType == "IEND")
					{
						break;
					}
					nAt = nStart + nLength + 4;
				}
				int nChannels = Channels(nColorType);
				// Any other bit depth, or an interlaced image, makes decoding fail here, although
				// Unity's Texture2D.LoadImage also reads such PNGs.
				if (width <= 0 || height <= 0 || nBitDepth != 8 || nInterlace != 0 || nChannels == 0 || (nColorType == 3 && palette == null))
				{
					return false;
				}

				int nStride = width * nChannels;
				byte[] raw = new byte[height * (nStride + 1)];
				idat.Position = 0;
				using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
				{
					int nRead = 0;
					while (nRead < raw.Length)
					{
						int n = zlib.Read(raw, nRead, raw.Length - nRead);
						if (n <= 0)
						{
							return false;
						}
						nRead += n;
					}
				}

				byte[] previous = new byte[nStride];
				byte[] line = new byte[nStride];
				pixels = new Color32[width * height];
				for (int y = 0; y < height; y++)
				{
					int nRow = y * (nStride + 1);
					Unfilter(raw[nRow], raw, nRow + 1, line, previous, nChannels);
					int nDest = (height - 1 - y) * width;
					for (int x = 0; x < width; x++)
					{
						pixels[nDest + x] = Pixel(line, x * nChannels, nColorType, palette, paletteAlpha);
					}
					byte[] swap = previous;
					previous = line;
					line = swap;
				}
				return true;
			}
			catch (InvalidDataException)
			{
				pixels = null;
				return false;
			}
		}

		// The size a JPEG gives in its frame header, without decoding it.
		internal static bool TryReadJpegSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
			{
				return false;
			}
			int nAt = 2;
			while (nAt + 9 < data.Length)
			{
				if (data[nAt] != 0xFF)
				{
					return false;
				}
				byte marker = data[nAt + 1];
				int nLength = (data[nAt + 2] << 8) | data[nAt + 3];
				bool bFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (bFrame)
				{
					height = (data[nAt + 5] << 8) | data[nAt + 6];
					width = (data[nAt + 7] << 8) | data[nAt + 8];
					return width > 0 && height > 0;
				}
				nAt += 2 + nLength;
			}
			return false;
		}

		static bool IsPng(byte[] data)
		{
			if (data == null || data.Length < s_PngSignature.Length)
			{
				return false;
			}
			for (int i = 0; i < s_PngSignature.Length; i++)
			{
				if (data[i] != s_PngSignature[i])
				{
					return false;
				}
			}
			return true;
		}

		static int Channels(int nColorType)
		{
			switch (nColorType)
			{
				case 0:
					return 1;
				case 2:
					return 3;
				case 3:
					return 1;
				case 4:
					return 2;
				case 6:
					return 4;
				default:
					return 0;
			}
		}

		static Color32 Pixel(byte[] line, int i, int nColorType, byte[] palette, byte[] paletteAlpha)
		{
			switch (nColorType)
			{
				case 0:
					return new Color32(line[i], line[i], line[i], 255);
				case 2:
					return new Color32(line[i], line[i + 1], line[i + 2], 255);
				case 3:
					int p = line[i];
					if (p * 3 + 2 >= palette.Length)
					{
						return new Color32(0, 0, 0, 255);
					}
					byte a = paletteAlpha != null && p < paletteAlpha.Length ? paletteAlpha[p] : (byte)255;
					return new Color32(palette[p * 3], palette[p * 3 + 1], palette[p * 3 + 2], a);
				case 4:
					return new Color32(line[i], line[i], line[i], line[i + 1]);
				default:
					return new Color32(line[i], line[i + 1], line[i + 2], line[i + 3]);
			}
		}

		static void Unfilter(byte filter, byte[] raw, int nStart, byte[] line, byte[] previous, int bpp)
		{
			for (int i = 0; i < line.Length; i++)
			{
				int x = raw[nStart + i];
				int left = i >= bpp ? line[i - bpp] : 0;
				int up = previous[i];
				int upLeft = i >= bpp ? previous[i - bpp] : 0;
				switch (filter)
				{
					case 1:
						x += left;
						break;
					case 2:
						x += up;
						break;
					case 3:
						x += (left + up) / 2;
						break;
					case 4:
						x += Paeth(left, up, upLeft);
						break;
				}
				line[i] = (byte)x;
			}
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
			{
				return a;
			}
			return pb <= pc ? b : c;
		}

		static void WriteChunk(Stream stream, string strType, byte[] data)
		{
			byte[] length = new byte[4];
			WriteBigEndian(length, 0, (uint)data.Length);
			stream.Write(length, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(strType, 0, 4, typeAndData, 0);
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			stream.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			WriteBigEndian(crc, 0, Crc32(typeAndData));
			stream.Write(crc, 0, 4);
		}

		static uint Crc32(byte[] data)
		{
			if (s_CrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				s_CrcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data)
			{
				crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		static void WriteBigEndian(byte[] buffer, int nAt, uint value)
		{
			buffer[nAt] = (byte)(value >> 24);
			buffer[nAt + 1] = (byte)(value >> 16);
			buffer[nAt + 2] = (byte)(value >> 8);
			buffer[nAt + 3] = (byte)value;
		}

		static uint ReadBigEndian(byte[] buffer, int nAt)
		{
			return ((uint)buffer[nAt] << 24) | ((uint)buffer[nAt + 1] << 16) | ((uint)buffer[nAt + 2] << 8) | buffer[nAt + 3];
		}
	}
}
