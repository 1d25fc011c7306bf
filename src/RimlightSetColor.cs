using UnityEngine;
using CalmScript;

/// <summary>
/// Sets color property of shaders with shader property name defined by RimlightController script.
/// </summary>
[ScriptNode("Actions/Custom/World/SetRimlightColor", "Sets color property of shaders with shader property name defined by RimlightController script.")]
public class RimlightSetColor : ScriptAction {

    [ScriptPort("newColor", "Set a new color.")]
    InputPort<Color> newColor = new InputPort<Color>();

    /// <see cref="ScriptNode.OnExecuted()"/>
    protected override void OnExecuted()
    {
        // Finds the first controller in the scene; without one the colour is silently ignored.
        RimlightController rimlightController = Object.FindObjectOfType<RimlightController>();

        if(rimlightController != null)
        {
            // Sets only the target; the visible colour fades there over later frames.
            rimlightController.SetNewColor(newColor);
        }
        SetAsDone();
    }
}
