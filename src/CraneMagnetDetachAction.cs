using CalmScript;
using UnityEngine;

/// <summary>
/// Script node that releases whatever the magnet holds; with nothing attached it is a no-op.
/// </summary>
[ScriptNode("JALVIBEX/Crane/Magnet Detach", "Detach object from magnet")]
public class CraneMagnetDetachAction : ScriptAction {
	[ScriptPort("magnet", "The magnet to detach from")]
	private InputPort<ScriptActor> magnetPort = new InputPort<ScriptActor>();

	protected override void OnExecuted() {
		GameObject magnet = magnetPort.GetValue().GameObject;
		// The magnet actor must have a CraneMagnet component.
		var craneMagnet = magnet.GetComponent<CraneMagnet>();
		craneMagnet.DetachObject();

		SetAsDone();
	}
}
