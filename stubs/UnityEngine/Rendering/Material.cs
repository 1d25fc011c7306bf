// Stand-in for UnityEngine.Material (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Material : Object
	{
	}
}
