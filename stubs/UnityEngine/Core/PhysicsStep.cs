// Part of the Unity engine stand-in: the fixed-step hook of the physics stand-in.
namespace UnityEngine
{
	public static partial class Physics
	{
		// Called once per fixed step by Engine.Step, after FixedUpdate, as Unity's physics step.
		internal static void Simulate(float step)
		{
			Rigidbody.StepAll(step);
		}
	}
}
