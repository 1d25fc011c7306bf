// Stand-in for UnityEngine.Rigidbody (Unity engine replacement, physics).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
