// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
