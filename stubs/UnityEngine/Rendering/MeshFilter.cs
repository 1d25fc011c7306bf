// Stand-in for UnityEngine.MeshFilter (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
	}
}
