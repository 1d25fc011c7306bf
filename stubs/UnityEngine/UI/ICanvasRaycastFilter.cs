// Stand-in for UnityEngine.ICanvasRaycastFilter (Unity engine replacement, UI and event system).
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
	}
}
