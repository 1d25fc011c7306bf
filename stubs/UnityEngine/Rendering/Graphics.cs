// Stand-in for UnityEngine.Graphics (Unity engine replacement, rendering): draw calls that draw nothing; setting a
// render target makes it RenderTexture.active.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
		{
		}

		public static void SetRenderTarget(RenderTexture rt)
		{
			RenderTexture.active = rt;
		}

		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
		{
			RenderTexture.active = colorBuffer.texture;
		}
	}
}
