// Stand-in for UnityEngine.Renderer (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Renderer : Component
	{
	}
}
