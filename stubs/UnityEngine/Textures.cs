// Stands in for the Unity engine: Texture, Texture2D (a real pixel buffer) and RenderTexture (its size and settings; nothing is rendered into it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Default = 7
	}

	public class Texture : Object
	{
		FilterMode m_FilterMode = FilterMode.Bilinear;
		float m_fMipMapBias;

		public virtual int width
		{
			get { return 0; }
		}

		public virtual int height
		{
			get { return 0; }
		}

		public FilterMode filterMode
		{
			get { return m_FilterMode; }
			set { m_FilterMode = value; }
		}

		public float mipMapBias
		{
			get { return m_fMipMapBias; }
			set { m_fMipMapBias = value; }
		}
	}

	public sealed class Texture2D : Texture
	{
		// The colour of a texture's pixels before anything is written to them.
		static readonly Color32 s_NewPixel = new Color32(205, 205, 205, 205);

		int m_nWidth;
		int m_nHeight;
		TextureFormat m_Format;
		// Bottom row first, as the engine holds them. Never changed in place (each write makes a new buffer),
		// so a copy made by Instantiate can share it safely.
		Color32[] m_Pixels;

		// For the engine's loaders: a texture whose art is not here.
		internal Texture2D() : this(64, 64)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Format = format;
			SetSize(width, height);
		}

		public override int width
		{
			get { return m_nWidth; }
		}

		public override int height
		{
			get { return m_nHeight; }
		}

		public Color GetPixelBilinear(float u, float v)
		{
			if (m_nWidth == 0 || m_nHeight == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			float fx = Repeat(u, 1f) * m_nWidth - 0.5f;
			float fy = Repeat(v, 1f) * m_nHeight - 0.5f;
			int x0 = (int)Math.Floor(fx);
			int y0 = (int)Math.Floor(fy);
			float tx = fx - x0;
			float ty = fy - y0;
			Color c00 = Texel(x0, y0);
			Color c10 = Texel(x0 + 1, y0);
			Color c01 = Texel(x0, y0 + 1);
			Color c11 = Texel(x0 + 1, y0 + 1);
			return Color.Lerp(Color.Lerp(c00, c10, tx), Color.Lerp(c01, c11, tx), ty);
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])m_Pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length)
			{
				Debug.LogError("SetPixels32 called with invalid number of pixels in the array");
				return;
			}
			Color32[] pixels = new Color32[colors.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Stored(colors[i]);
			}
			m_Pixels = pixels;
		}

		// The pixels are kept on the CPU side only: there is nothing to upload.
		public void Apply()
		{
		}

		// Nothing was rendered: what is read is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Color32[] pixels = (Color32[])m_Pixels.Clone();
			int nWidth = (int)source.width;
			int nHeight = (int)source.height;
			for (int y = Math.Max(0, destY); y < Math.Min(m_nHeight, destY + nHeight); y++)
			{
				for (int x = Math.Max(0, destX); x < Math.Min(m_nWidth, destX + nWidth); x++)
				{
					pixels[y * m_nWidth + x] = new Color32(0, 0, 0, 255);
				}
			}
			m_Pixels = pixels;
		}

		// Takes the size and pixels of a PNG; a JPEG gives its size (its pixels are left blank, it is not decoded here).
		// Other data is refused and leaves the engine's 8x8 placeholder, as the engine does.
		public bool LoadImage(byte[] data)
		{
			Color32[] pixels;
			int nWidth;
			int nHeight;
			if (ImageCodec.TryDecodePng(data, out pixels, out nWidth, out nHeight))
			{
				m_nWidth = nWidth;
				m_nHeight = nHeight;
				m_Pixels = pixels;
				return true;
			}
			if (ImageCodec.TryReadJpegSize(data, out nWidth, out nHeight))
			{
				SetSize(nWidth, nHeight);
				return true;
			}
			SetSize(8, 8);
			return false;
		}

		// The bytes in the texture's format, bottom row first.
		public void LoadRawTextureData(byte[] data)
		{
			int nBytes = m_Format == TextureFormat.RGB24 ? 3 : 4;
			if (data == null || data.Length < m_Pixels.Length * nBytes)
			{
				throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
			}
			Color32[] pixels = new Color32[m_Pixels.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				int n = i * nBytes;
				switch (m_Format)
				{
					case TextureFormat.RGB24:
						pixels[i] = new Color32(data[n], data[n + 1], data[n + 2], 255);
						break;
					case TextureFormat.ARGB32:
						pixels[i] = new Color32(data[n + 1], data[n + 2], data[n + 3], data[n]);
						break;
					default:
						pixels[i] = new Color32(data[n], data[n + 1], data[n + 2], data[n + 3]);
						break;
				}
			}
			m_Pixels = pixels;
		}

		public byte[] EncodeToPNG()
		{
			return ImageCodec.EncodePng(m_Pixels, m_nWidth, m_nHeight);
		}

		void SetSize(int nWidth, int nHeight)
		{
			m_nWidth = Math.Max(0, nWidth);
			m_nHeight = Math.Max(0, nHeight);
			m_Pixels = new Color32[m_nWidth * m_nHeight];
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = s_NewPixel;
			}
		}

		// A format without alpha keeps none.
		Color32 Stored(Color32 c)
		{
			if (m_Format == TextureFormat.RGB24)
			{
				c.a = 255;
			}
			return c;
		}

		Color Texel(int x, int y)
		{
			x = ((x % m_nWidth) + m_nWidth) % m_nWidth;
			y = ((y % m_nHeight) + m_nHeight) % m_nHeight;
			return m_Pixels[y * m_nWidth + x];
		}

		static float Repeat(float t, float length)
		{
			return t - (float)Math.Floor(t / length) * length;
		}
	}

	public sealed class RenderTexture : Texture
	{
		static RenderTexture s_Active;
		static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

		int m_nWidth;
		int m_nHeight;
		int m_nDepth;
		RenderTextureFormat m_Format;
		bool m_bPowerOfTwo;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_nWidth = width;
			m_nHeight = height;
			m_nDepth = depth;
			m_Format = format;
		}

		public static RenderTexture active
		{
			get { return s_Active; }
			set { s_Active = value; }
		}

		public override int width
		{
			get { return m_nWidth; }
		}

		public override int height
		{
			get { return m_nHeight; }
		}

		public bool isPowerOfTwo
		{
			get { return m_bPowerOfTwo; }
			set { m_bPowerOfTwo = value; }
		}

		// Nothing is allocated on the stand-in: creating always succeeds.
		public bool Create()
		{
			return true;
		}

		public void DiscardContents()
		{
		}

		public static RenderTexture GetTemporary(int width, int height)
		{
			return GetTemporary(width, height, 0, RenderTextureFormat.Default);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
		}

		// A released temporary of the same description is handed out again, as the engine does.
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			for (int i = 0; i < s_FreeTemporaries.Count; i++)
			{
				RenderTexture free = s_FreeTemporaries[i];
				if (free != null && free.m_nWidth == width && free.m_nHeight == height && free.m_nDepth == depthBuffer && free.m_Format == format)
				{
					s_FreeTemporaries.RemoveAt(i);
					return free;
				}
			}
			RenderTexture texture = new RenderTexture(width, height, depthBuffer, format);
			texture.name = "TempBuffer";
			texture.Create();
			return texture;
		}

		internal static void Reset()
		{
			s_Active = null;
			s_FreeTemporaries.Clear();
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !s_FreeTemporaries.Contains(temp))
			{
				s_FreeTemporaries.Add(temp);
			}
		}
	}
}
