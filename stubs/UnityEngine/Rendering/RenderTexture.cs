// Stand-in for UnityEngine.RenderTexture (Unity engine replacement, rendering): a render target's settings and
// created state, its colour and depth buffers, and the active render target; nothing is rendered into it.
using System;

namespace UnityEngine
{
	// A handle to the colour or depth buffer of a render texture.
	public struct RenderBuffer
	{
		internal RenderTexture texture;
		internal bool isDepth;

		internal RenderBuffer(RenderTexture texture, bool isDepth)
		{
			this.texture = texture;
			this.isDepth = isDepth;
		}
	}

	public class RenderTexture : Texture
	{
		int m_Depth;
		RenderTextureFormat m_Format;
		bool m_UseMipMap;
		bool m_AutoGenerateMips = true;
		[NonSerialized] bool created;

		static RenderTexture()
		{
			Engine.Resetting += () => active = null;
		}

		RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
			m_Format = format;
		}

		// The render target in use (null: the screen).
		public static RenderTexture active { get; set; }

		public int depth
		{
			get { return m_Depth; }
		}

		public RenderTextureFormat format
		{
			get { return m_Format; }
		}

		public bool useMipMap
		{
			get { return m_UseMipMap; }
			set { m_UseMipMap = value; }
		}

		public bool autoGenerateMips
		{
			get { return m_AutoGenerateMips; }
			set { m_AutoGenerateMips = value; }
		}

		public RenderBuffer colorBuffer
		{
			get { return new RenderBuffer(this, false); }
		}

		public RenderBuffer depthBuffer
		{
			get { return new RenderBuffer(this, true); }
		}

		public bool Create()
		{
			created = true;
			return true;
		}

		public void Release()
		{
			created = false;
		}

		internal override void DestroyNow()
		{
			created = false;
			if (active == this)
			{
				active = null;
			}
			base.DestroyNow();
		}
	}
}
