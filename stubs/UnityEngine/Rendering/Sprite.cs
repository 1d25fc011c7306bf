// Stand-in for UnityEngine.Sprite (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
