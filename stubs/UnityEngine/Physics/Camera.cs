// Stand-in for UnityEngine.Camera (Unity engine replacement, physics).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}
}
