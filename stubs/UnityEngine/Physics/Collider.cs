// Stand-in for UnityEngine.Collider (Unity engine replacement, physics).
namespace UnityEngine
{
	public class Collider : Component
	{
	}
}
