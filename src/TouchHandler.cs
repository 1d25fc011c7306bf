using UnityEngine;


/// <summary>
/// Base for anything that can claim a touch; enabling registers it with the sequencer and disabling
/// removes it.
/// </summary>
public abstract class TouchHandler : MonoBehaviour {
	public abstract float Depth { get; }

	public abstract bool BeginTouch(Vector3 touchPos);
	public abstract void EndTouch(Vector3 touchPos);
	public abstract void TouchDrag(Vector3 touchPos);

	protected void OnEnable() {
		TouchSequencer.AddHandler(this);
	}

	protected void OnDisable() {
		TouchSequencer.RemoveHandler(this);
	}
}
