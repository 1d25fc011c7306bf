// Stand-in for UnityEngine.Texture (Unity engine replacement, rendering): size, filter and wrap modes of a texture,
// and the texture enums.
namespace UnityEngine
{
	/// <summary>
	/// Texture enums and a base class whose size comes from internal fields a subclass sets; filter
	/// and wrap modes are just stored.
	/// </summary>
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
		RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
		ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;
		FilterMode m_FilterMode = FilterMode.Bilinear;
		TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

		protected Texture()
		{
		}

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}

		public FilterMode filterMode
		{
			get { return m_FilterMode; }
			set { m_FilterMode = value; }
		}

		public TextureWrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}
	}
}
