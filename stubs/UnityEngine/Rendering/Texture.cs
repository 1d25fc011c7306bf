// Stand-in for UnityEngine.Texture (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
