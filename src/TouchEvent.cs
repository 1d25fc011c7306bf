using UnityEngine;

/// <summary>
/// Mutable touch state reused across a touch; each call overwrites type and position in place.
/// </summary>
public class TouchEvent {
	public TouchType touchType;
	public Vector3 position = Vector3.zero;
	public Vector3 beginPosition = Vector3.zero;
	public Vector3 delta = Vector3.zero;

	public bool IsBegin {
		get {
			return touchType == TouchType.Begin;
		}
	}

	public bool IsEnd {
		get {
			return touchType == TouchType.End;
		}
	}

	public bool IsDrag {
		get {
			return touchType == TouchType.Drag;
		}
	}

	public bool IsTap {
		get {
			return touchType == TouchType.Tap;
		}
	}

	public void Begin(Vector3 position) {
		this.position = position;
		this.beginPosition = position;
		this.delta = Vector3.zero;
		this.touchType = TouchType.Begin;
	}

	public void End(Vector3 position) {
		// Delta is measured from the previous call, not from the begin position.
		this.delta = position - this.position;
		this.position = position;
		this.touchType = TouchType.End;
	}

	public void Drag(Vector3 position) {
		this.delta = position - this.position;
		this.position = position;
		this.touchType = TouchType.Drag;
	}

	public void Tap(Vector3 position) {
		this.delta = position - this.position;
		this.position = position;
		this.touchType = TouchType.Tap;
	}
}
