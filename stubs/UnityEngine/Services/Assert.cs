// Stand-in for UnityEngine.Assertions.Assert (Unity engine replacement, services): the scripts only import
// the namespace (SoundGroup.cs) and call none of its members, so the class is empty.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
