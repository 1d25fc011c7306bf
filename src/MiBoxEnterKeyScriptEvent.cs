using UnityEngine;
using UnityEngine.UI;
using CalmScript;

/// <summary>
/// An event that occurs at a specific key press.
/// </summary>
[ScriptNode("Events/MiBox/MiBox Enter Key Event", "An event that occurs at a specific key press.")]
public sealed class MiBoxEnterKeyScriptEvent : ScriptEvent {

	public override void Update(float dt)
	{
		// Key code 10 is checked each frame; a press starts the event once for the frame it goes
		// down.
		if(Input.GetKeyDown ((KeyCode)10))
		{
			OnEventOccured();
		}
		// The base update still runs after the check, whether or not the event fired.
		base.Update(dt);
	}
}
