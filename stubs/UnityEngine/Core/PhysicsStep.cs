// Part of the Unity engine stand-in: the fixed-step hook of the physics stand-in.
namespace UnityEngine
{
	public static partial class Physics
	{
		internal static void Simulate(float step)
		{
		}
	}
}
