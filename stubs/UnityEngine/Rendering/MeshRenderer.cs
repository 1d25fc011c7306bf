// Stand-in for UnityEngine.MeshRenderer (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
