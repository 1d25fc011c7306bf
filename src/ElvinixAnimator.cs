/*
 * Keeps an Animator's bool parameters in line with the elvinix state reported through
 * OnStateChanged, and lets other code show a state's animation through FakeState without changing
 * the real state. Both paths share usedState, which records the last state sent to the animator.
 */
using UnityEngine;

/// <summary>
/// Maps elvinix states onto the animator's bool parameters; each case sets all four so no flag stays
/// on from the previous state.
/// </summary>
public class ElvinixAnimator : ElvinixStateBehaviour
{
    /// <summary>
    /// These strings must match the parameter names in the Animator Controller exactly.
    /// </summary>
    private const string DraggedAnimParam = "IsDragged";
    private const string TossedAnimParam = "IsTossed";
    private const string WalkGroundAnimParam = "WalkOnGround";
    private const string CustomBoolAnimParam = "CustomBool";
    private const string CustomTriggerAnimParam = "CustomTrigger";

    private Animator animator;
    /// <summary>
    /// Starts at the enum's default value, so a FakeState call with that value before any state
    /// change does nothing.
    /// </summary>
    private ElvinixStates usedState;

    private void Start()
    {
        // Found once at Start; without a child Animator, state changes only update usedState.
        animator = GetComponentInChildren<Animator>();
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        // Kept so FakeState can compare against the last state shown, which may differ from the
        // real elvinix state.
        usedState = newState;
        if (animator != null)
        {
            // States with no case here, such as Despawning, leave all four parameters as they
            // were.
            switch (newState)
            {
                // Climbing is the only state that turns CustomBool on.
                case ElvinixStates.Climbing:
                    {
                        animator.SetBool(DraggedAnimParam, false);
                        animator.SetBool(TossedAnimParam, false);
                        animator.SetBool(WalkGroundAnimParam, false);
                        animator.SetBool(CustomBoolAnimParam, true);
                        break;
                    }
                // Dragged and Collecting share the dragged animation.
                case ElvinixStates.Dragged:
                case ElvinixStates.Collecting:
                    {
                        animator.SetBool(DraggedAnimParam, true);
                        animator.SetBool(TossedAnimParam, false);
                        animator.SetBool(WalkGroundAnimParam, false);
                        animator.SetBool(CustomBoolAnimParam, false);
                        break;
                    }
                // These states clear all four parameters.
                case ElvinixStates.Flying:
                case ElvinixStates.Behaviour:
                case ElvinixStates.Reseting:
                    {
                        animator.SetBool(DraggedAnimParam, false);
                        animator.SetBool(TossedAnimParam, false);
                        animator.SetBool(WalkGroundAnimParam, false);
                        animator.SetBool(CustomBoolAnimParam, false);
                        break;
                    }
                case ElvinixStates.Tossed:
                    {
                        animator.SetBool(DraggedAnimParam, false);
                        animator.SetBool(TossedAnimParam, true);
                        animator.SetBool(WalkGroundAnimParam, false);
                        animator.SetBool(CustomBoolAnimParam, false);
                        break;
                    }
                case ElvinixStates.Walking:
                    {
                        animator.SetBool(DraggedAnimParam, false);
                        animator.SetBool(TossedAnimParam, false);
                        animator.SetBool(WalkGroundAnimParam, true);
                        animator.SetBool(CustomBoolAnimParam, false);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Plays a state's animation without changing the elvinix state; a repeat of the shown state does
    /// nothing.
    /// </summary>
    public void FakeState(ElvinixStates elvinixState)
    {
        if (elvinixState != usedState)
        {
            // Passes the last shown state as the old one; the elvinix's real state is not touched.
            OnStateChanged(elvinixState, usedState);
        }
    }
}
