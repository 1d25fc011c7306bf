// Stand-in for UnityEngine.ParticleSystem (Unity engine replacement, audio, animation and particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
	}
}
