// Stand-in for UnityEngine.ICanvasRaycastFilter (Unity engine replacement, UI and event system): a component
// that can refuse a raycast point for the Graphic on its object or below it.
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}
