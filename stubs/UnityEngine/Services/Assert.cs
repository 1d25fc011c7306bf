// Stand-in for UnityEngine.Assertions.Assert (Unity engine replacement, services).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
