// Stand-in for UnityEngine.TrailRenderer (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
	}
}
