// Stand-in for UnityEngine.AudioClip (Unity engine replacement, audio, animation and particles).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
