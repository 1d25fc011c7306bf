// Stand-in for UnityEngine.CombineInstance (Unity engine replacement, rendering).
namespace UnityEngine
{
	public struct CombineInstance
	{
	}
}
