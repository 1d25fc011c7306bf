using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes mouse button 0 to the first handler, in ascending Depth order, that accepts a press, and
/// keeps feeding that handler until release.
/// </summary>
public class TouchSequencer : MonoBehaviour {
	private static List<TouchHandler> touchHandlers = new List<TouchHandler>();
	private TouchHandler activeHandler = null;
	private Vector3 lastMousePos = Vector3.zero;
	private static TouchSequencer instance = null;

	private void Update() {
		if (activeHandler != null) {
			if (Input.GetMouseButton(0)) {
				// Drag is sent only when the mouse has moved since the last frame.
				if (lastMousePos != Input.mousePosition) {
					lastMousePos = Input.mousePosition;
					activeHandler.TouchDrag(lastMousePos);
				}
			} else {
				// The release uses the last recorded position, not this frame's mouse position.
				activeHandler.EndTouch(lastMousePos);
				activeHandler = null;
			}
		} else {
			if (Input.GetMouseButtonDown(0)) {
				lastMousePos = Input.mousePosition;

				// The handler list is ordered by ascending Depth, so lower depths are asked first.
				for (int i = 0; i < touchHandlers.Count; i++) {
					if (touchHandlers[i].BeginTouch(lastMousePos)) {
						activeHandler = touchHandlers[i];
						break;
					}
				}
			}
		}
	}


	private static void CreateInstance() {
		if (instance == null) {
			// The hidden, persistent object is created on first registration and survives scene
			// loads.
			GameObject sequencerObject = new GameObject("_TouchSequencer", typeof(TouchSequencer));
			sequencerObject.hideFlags = HideFlags.HideAndDontSave;
			GameObject.DontDestroyOnLoad(sequencerObject);
			instance = sequencerObject.GetComponent<TouchSequencer>();
		}
	}

	public static void AddHandler(TouchHandler handler) {
		if (instance == null) {
			CreateInstance();
		}

		// Duplicate registration is ignored; the list is re-sorted on every add because Depth is
		// read only at that moment.
		if (!touchHandlers.Contains(handler)) {
			touchHandlers.Add(handler);
			touchHandlers.Sort((x, y) => x.Depth.CompareTo(y.Depth));
		}
	}

	public static void RemoveHandler(TouchHandler handler) {
		touchHandlers.Remove(handler);
	}
}
