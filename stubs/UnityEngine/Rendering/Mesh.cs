// Stand-in for UnityEngine.Mesh (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Mesh : Object
	{
	}
}
