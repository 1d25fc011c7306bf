// Stand-in for UnityEngine.PhysicMaterial (Unity engine replacement, physics).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}
}
