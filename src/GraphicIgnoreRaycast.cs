using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used for a graphic that block a raycast.
/// (For yellow button example)
/// </summary>
public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
	// > Ignore raycast. Graphic:
	// https://forum.unity.com/threads/raycastall-not-working-on-canvas-set-to-screen-space-overlay.325626/#post-2106336

	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		// Always rejecting the point lets this graphic be seen while raycasts pass through to
		// whatever lies beneath it.
		return false;
	}
}
