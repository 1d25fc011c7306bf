// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity engine replacement, UI and event system): one object
// hit by EventSystem.RaycastAll.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
		// The canvas's GraphicRaycaster, if it has one.
		public BaseRaycaster module;
		// From the event camera to the hit; 0 for an overlay canvas.
		public float distance;
		// Position in the sorted result list.
		public float index;
		// Draw order within the canvas: higher is in front.
		public int depth;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return gameObject != null; }
		}

		public void Clear()
		{
			this = default(RaycastResult);
		}

		public override string ToString()
		{
			return isValid ? "Name: " + gameObject.name + "\nmodule: " + module + "\ndistance: " + distance + "\nindex: " + index
				+ "\ndepth: " + depth + "\nsortingOrder: " + sortingOrder + "\nscreenPosition: " + screenPosition : "";
		}
	}
}
