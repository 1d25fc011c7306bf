// Stand-in for UnityEngine.AudioSource (Unity engine replacement, audio, animation and particles).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
	}
}
