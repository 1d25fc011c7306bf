// Stand-in for UnityEngine.Projector (Unity engine replacement, rendering).
namespace UnityEngine
{
	public class Projector : Behaviour
	{
	}
}
