// Stand-in for UnityEngine.Shader (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
