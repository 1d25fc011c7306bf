// Stand-in for UnityEngine.SphereCollider (Unity engine replacement, physics).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
	}
}
