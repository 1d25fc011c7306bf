// Stand-in for UnityEngine.Texture2D (Unity engine replacement, rendering): a texture whose pixels are kept in an
// array (a new texture is white; ReadPixels fills with opaque black, as nothing is rendered).
using System;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		TextureFormat m_Format;
		Color[] m_Pixels;

		Texture2D()
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			if (width <= 0 || height <= 0)
			{
				throw new ArgumentException("Texture2D dimensions must be greater than zero (got " + width + "x" + height + ").");
			}
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_Pixels = new Color[width * height];
			Array.Fill(m_Pixels, Color.white);
		}

		public TextureFormat format
		{
			get { return m_Format; }
		}

		// Pixel coordinates outside the texture wrap or clamp by wrapMode.
		int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				return Math.Clamp(i, 0, size - 1);
			}
			i %= size;
			return i < 0 ? i + size : i;
		}

		public Color GetPixel(int x, int y)
		{
			return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
			{
				m_Pixels[y * m_Width + x] = color;
			}
		}

		// u, v in 0..1 across the texture; pixel centres are at (i + 0.5) / size.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public void Apply()
		{
		}

		// Copies the screen region into the texture at (destX, destY); the stand-in screen is opaque black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
				}
			}
		}
	}
}
