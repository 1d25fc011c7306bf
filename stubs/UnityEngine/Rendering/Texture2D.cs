// Stand-in for UnityEngine.Texture2D (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
	}
}
