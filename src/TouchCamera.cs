using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera-based touch handler: raycasts a touch into the scene and forwards begin, drag and end to
/// the InteractableObject that accepted it.
/// </summary>
public class TouchCamera : TouchHandler {
	private Collider lastCollider;
	private InteractableObject lastInteractable;
	private float lastDepth;
	public LayerMask raycastLayers = ~0;
	public float raycastDistance = 100;
	private TouchEvent touchEvent = new TouchEvent();

	public override float Depth {
		get {
			return GetComponent<Camera>().depth;
		}
	}

	public override bool BeginTouch(Vector3 touchPos) {
		Ray ray = GetComponent<Camera>().ScreenPointToRay(touchPos);
		// Hits are sorted nearest first because RaycastAll returns them in no set order.
		List<RaycastHit> rayHits = new List<RaycastHit>(Physics.RaycastAll(ray, raycastDistance, raycastLayers));
		rayHits.Sort((x, y) => x.distance.CompareTo(y.distance));

		for (int i = 0; i < rayHits.Count; i++) {
			RaycastHit hit = rayHits[i];
			InteractableObject interactable = hit.transform.GetComponent<InteractableObject>();

			// An interactable that is disabled or refuses the touch is skipped so a hit further
			// back can take it; a hit with no interactable claims the touch outright.
			if (interactable != null && (!interactable.enabled || !interactable.OnBeginInteraction(hit.point)))
				continue;

			touchEvent.Begin(hit.point);

			lastCollider = hit.collider;
			lastInteractable = interactable;
			// The hit distance is kept so drags that leave the collider can project the pointer to
			// the same depth.
			lastDepth = hit.distance;

			return true;
		}

		return false;
	}

	public override void EndTouch(Vector3 touchPos) {
		Ray ray = GetComponent<Camera>().ScreenPointToRay(touchPos);
		RaycastHit hit;
		bool raycast = false;
		Vector3 point;

		if (lastCollider != null && lastCollider.Raycast(ray, out hit, raycastDistance)) {
			raycast = true;
			point = hit.point;
		} else {
			// When the pointer is off the collider, the point is taken along the ray at the last
			// known depth, and raycast stays false.
			point = ray.GetPoint(lastDepth);
		}

		if (lastInteractable != null) {
			lastInteractable.OnEndInteraction(raycast, point);
		}

		// Clearing both fields ends the touch; later drags do nothing until BeginTouch succeeds
		// again.
		lastCollider = null;
		lastInteractable = null;
	}

	public override void TouchDrag(Vector3 touchPos) {
		Ray ray = GetComponent<Camera>().ScreenPointToRay(touchPos);
		RaycastHit hit;

		if (lastCollider != null && lastCollider.Raycast(ray, out hit, raycastDistance)) {
			// Depth follows the collider while the pointer stays on it, so a later miss continues
			// from the latest depth.
			lastDepth = hit.distance;

			if (lastInteractable != null) {
				lastInteractable.OnDragInteraction(hit.point);
			}
		} else if (lastInteractable != null) {
			Vector3 point = ray.GetPoint(lastDepth);
			lastInteractable.OnDragInteraction(point);
		}
	}
}
