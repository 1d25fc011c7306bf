using CalmScript;
using UnityEngine;

/// <summary>
/// Holds one object at a fixed offset from the magnet, moving it each frame in Update.
/// </summary>
public class CraneMagnet : MonoBehaviour {
	private struct AttachedObject {
		public GameObject attached;
		public Vector3 offset;
	}

	private AttachedObject attached = new AttachedObject();

	private void OnDisable() {
		DetachObject();
	}

	private void Update() {
		if (attached.attached != null) {
			// Only position is carried; the attached object's rotation is left alone.
			attached.attached.transform.position = transform.position - attached.offset;
		}
	}

	public void AttachObject(GameObject other) {
		// Attaching replaces any current object, so at most one is held.
		DetachObject();
		attached.attached = other;
		// Offset is captured at attach time, so the object keeps its current gap to the magnet
		// instead of snapping.
		attached.offset = transform.position - other.transform.position;
	}

	public void DetachObject() {
		attached.attached = null;
		attached.offset = Vector3.zero;
	}
}
