// Stand-in for UnityEngine.EventSystems.BaseRaycaster and UnityEngine.UI.GraphicRaycaster (Unity engine
// replacement, UI and event system): a canvas's raycaster, named as the module of the results on its canvas.
// EventSystem.RaycastAll hits a canvas's graphics whether or not it has one.
namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract Camera eventCamera { get; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UnityEngine.EventSystems.BaseRaycaster
	{
		public override Camera eventCamera
		{
			get
			{
				Canvas canvas = GetComponent<Canvas>();
				return canvas != null ? canvas.EventCamera : null;
			}
		}
	}
}
