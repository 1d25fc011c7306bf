using UnityEngine;

/// <summary>
/// This class is used by all state behaviours to get a reference to their parents
/// and store their current state.
/// </summary>
public abstract class ElvinixStateBehaviour : MonoBehaviour
{
    /// <summary>
    /// Stays null until SetParent runs, and ChildTransform reads through it without a check.
    /// </summary>
    private ElvinixControl parentElvinix;
    private ElvinixStates elvinixState;

    public ElvinixControl Parent { get { return parentElvinix; } }
    public ElvinixStates  ElvinixState { get { return elvinixState; } }

    /// <summary>
    /// Must only be used after SetParent; before that it throws.
    /// </summary>
    public Transform ChildTransform { get { return parentElvinix.ChildTransform; } }

    /// <summary>
    /// This function is triggered when the elvinix changes state.
    /// </summary>
    protected abstract void OnStateChanged(ElvinixStates newState, ElvinixStates oldState);

    /// <summary>
    /// Using this function instead of accessing `elvinixState` variable gives the behaviour a chance
    /// to hook on to State Changed when the state gets changed.
    /// </summary>
    public void SetState(ElvinixStates state)
    {
        // Setting the current state again does nothing, so OnStateChanged only runs on a real
        // change.
        if (state != elvinixState)
        {
            ElvinixStates oldState = elvinixState;

            // Assigned before the callback so that ElvinixState already reads the new value inside
            // OnStateChanged.
            elvinixState = state;
            OnStateChanged(state, oldState);
        }
    }

    /// <summary>
    /// This call sets the elvinix parent on this script.
    /// </summary>
    public void SetParent(ElvinixControl elvinix)
    {
        parentElvinix = elvinix;
    }
}
