using CalmScript;
using UnityEngine;

/// <summary>
/// Script action that moves a train actor along the X axis.
/// </summary>
[ScriptNode("Custom/Move Ticket Train", "Move train in X axis")]
public class MoveTicketTrain : ScriptAction {

    /// <summary>
    /// Actor this script is in charge of.
    /// </summary>
    [ScriptPort("Actor", "Train actor.")]
    InputPort<ScriptActor> character = new InputPort<ScriptActor>();

    /// <summary>
    /// Target X Position.
    /// </summary>
    [ScriptPort("Target Pos", "Target X position")]
    InputPort<float> target = new InputPort<float>();

    /// <summary>
    /// Time it should to the target X pos.
    /// </summary>
    [ScriptPort("Time", "How long it should take")]
    InputPort<float> time = new InputPort<float>();

    /// <summary>
    /// Apply ease movement in the script.
    /// </summary>
    [ScriptPort("Ease", "Use ease in and out")]
    InputPort<bool> ease = new InputPort<bool>();

    /// <summary>
    /// Transform of the train actor.
    /// </summary>
    Transform train = null; 
    /// <summary>
    /// Guards Update, which can run before OnExecuted has set the train.
    /// </summary>
    bool started = false;

    /// <summary>
    /// Starts moving the train towards the target position.
    /// </summary>
    protected override void OnExecuted() {
        train = character.GetValue().Transform;
        // The train needs a TrainMovementInterpolation component; without it this throws.
        train.GetComponent<TrainMovementInterpolation>().startMoveTrain((float)target, (float)time, (bool)ease);
        started = true;
    }

    /// <summary>
    /// Set action as done when not active
    /// </summary>
    /// <param name="dt">Delta time in seconds.</param>
    public override void Update(float dt) {
        // started is checked first, so before execution the still null train is not touched.
        if (started && !train.GetComponent<TrainMovementInterpolation>().getIsMoving()) {
            SetAsDone();
        }
        base.Update(dt);
    }
}
