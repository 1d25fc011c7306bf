// Stand-in for UnityEngine.Animator (Unity engine replacement, audio, animation and particles).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
	}
}
