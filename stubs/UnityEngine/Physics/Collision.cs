// Stand-in for UnityEngine.Collision (Unity engine replacement, physics).
namespace UnityEngine
{
	public class Collision
	{
	}
}
