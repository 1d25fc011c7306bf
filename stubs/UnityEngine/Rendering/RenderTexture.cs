// Stand-in for UnityEngine.RenderTexture (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
	}
}
