using CalmScript;
using UnityEngine;

/// <summary>
/// Script node that attaches the object actor to the CraneMagnet on the magnet actor.
/// </summary>
[ScriptNode("JALVIBEX/Crane/Magnet Attach", "Attach object to magnet")]
public class CraneMagnetAttachAction : ScriptAction {
	[ScriptPort("magnet", "The magnet to attach too")]
	private InputPort<ScriptActor> magnetPort = new InputPort<ScriptActor>();
	[ScriptPort("object", "The object to attach")]
	private InputPort<ScriptActor> attachObjectPort = new InputPort<ScriptActor>();

	protected override void OnExecuted() {
		GameObject magnet = magnetPort.GetValue().GameObject;
		GameObject attachObject = attachObjectPort.GetValue().GameObject;

		// The magnet actor must carry a CraneMagnet component, or this throws.
		var craneMagnet = magnet.GetComponent<CraneMagnet>();
		craneMagnet.AttachObject(attachObject);

		SetAsDone();
	}
}
