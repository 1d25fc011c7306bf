using CalmScript;
using UnityEngine;

/// <summary>
/// Changes the elvinix movement area for a elvinix spawner.
/// </summary>
[ScriptNode("Actions/Story/Set Spawner Area #2", "Changes the elvinix movement area for a elvinix spawner.")]
public class SpawnerSetAreaScriptAction2 : ScriptAction
{
    /// <summary>
    /// The elvinix spawner.
    /// </summary>
    [ScriptPort("elvinixSpawner", "The elvinix spawner.")]
    InputPort<ElvinixSpawner> elvinixSpawner = new InputPort<ElvinixSpawner>();

    /// <summary>
    /// The new movement areas.
    /// </summary>
    [ScriptPort("movementAreas", "The new movement areas.")]
    ArrayInputPort<ElvinixMovementArea> movementAreas = new ArrayInputPort<ElvinixMovementArea>();

    /// <summary>
    /// Ons the executed.
    /// </summary>
    protected override void OnExecuted()
    {
        ElvinixSpawner spawner = elvinixSpawner.GetValue();
        ElvinixMovementArea[] areas = movementAreas.GetValue();

        if (spawner != null && areas != null)
        {
            // The array is assigned directly, so later changes to it reach the spawner; an empty
            // array is accepted.
            spawner.MovementAreas = areas;
        }

        SetAsDone();
    }
}
