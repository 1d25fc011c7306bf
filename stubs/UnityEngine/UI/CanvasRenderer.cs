// Stand-in for UnityEngine.CanvasRenderer (Unity engine replacement, UI and event system).
namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
	}
}
