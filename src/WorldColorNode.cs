using UnityEngine;
using CalmScript;

/// <summary>
/// SetColorScheme Script Node. Contains any logic needed to set the world colors.
/// </summary>
[ScriptNode("Actions/Custom/World/SetColorScheme", "Set the current world colors (ground/sky).")]
public class WorldColorNode : CalmScript.ScriptAction
{
	[ScriptPort("groundColor", "The ground color.")]
	InputPort<Color> groundColor = new InputPort<Color>();

	[ScriptPort("skyColor", "The sky color.")]
	InputPort<Color> skyColor = new InputPort<Color>();

	/// <summary>
	/// Sets the world color and completes.
	/// </summary>
	protected override void OnExecuted() 
	{
		WorldColor worldColor = MonoBehaviour.FindObjectOfType<WorldColor>();
		if (worldColor != null)
		{
			worldColor.SkyColor = skyColor.GetValue();
			worldColor.GroundColor = groundColor.GetValue();
		}

		SetAsDone();
	}
}
