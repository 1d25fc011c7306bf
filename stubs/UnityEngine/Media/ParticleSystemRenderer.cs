// Stand-in for UnityEngine.ParticleSystemRenderer (Unity engine replacement, audio, animation and
// particles): the Renderer that comes with every ParticleSystem, so GetComponent<Renderer>() finds one.
namespace UnityEngine
{
	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
