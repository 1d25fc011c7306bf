using CalmScript;
using UnityEngine;

/// <summary>
/// Changes the elvinix movement area for a elvinix spawner.
/// </summary>
[ScriptNode("Actions/Story/Set Spawner Area #1", "Changes the elvinix movement area for a elvinix spawner.")]
public class SpawnerSetAreaScriptAction1 : ScriptAction
{
    /// <summary>
    /// The elvinix spawner.
    /// </summary>
    [ScriptPort("elvinixSpawner", "The elvinix spawner.")]
    InputPort<ElvinixSpawner> elvinixSpawner = new InputPort<ElvinixSpawner>();

    /// <summary>
    /// The new movement areas.
    /// </summary>
    [ScriptPort("movementArea", "The new movement area.")]
    InputPort<ElvinixMovementArea> movementArea = new InputPort<ElvinixMovementArea>();

    /// <summary>
    /// Ons the executed.
    /// </summary>
    protected override void OnExecuted()
    {
        ElvinixSpawner spawner = elvinixSpawner.GetValue();
        ElvinixMovementArea area = movementArea.GetValue();

        if (spawner != null && area != null)
        {
            // Replaces every existing area with this single one; a null input leaves the spawner
            // unchanged.
            spawner.MovementAreas = new ElvinixMovementArea[1] { area };
        }

        SetAsDone();
    }
}
