using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the elvinix's single current behaviour and its list of passive behaviours, and aborts them
/// when the elvinix leaves the Behaviour state.
/// </summary>
public class ElvinixBehaviourControl : ElvinixStateBehaviour
{
    private ElvinixSpecialInteraction specialInteraction;

    private ElvinixBehaviour currentBehaviour;

    private List<ElvinixBehaviour> passiveBehaviours = new List<ElvinixBehaviour>();

    private ElvinixResetor resetor;

    public ElvinixBehaviour CurrentBehaviour { get { return currentBehaviour; } }

    public bool IsWalkingBehaviour { get { return currentBehaviour != null ? currentBehaviour.IsOnGround : false; } }


    private void Start()
    {
        specialInteraction = GetComponentInChildren<ElvinixSpecialInteraction>();
        resetor = GetComponent<ElvinixResetor>();
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        if (oldState == ElvinixStates.Behaviour)
        {
            if ((currentBehaviour != null) || ((passiveBehaviours != null) && passiveBehaviours.Count > 0))
            {
                AbortBehaviours();
            }

            if (newState != ElvinixStates.Tossed)
            {
                // A tossed elvinix keeps gravity so it can fall; every other exit turns it off.
                Parent.UseGravity = false;
            }
        }
    }

    public bool OnInteract()
    {
        if (specialInteraction != null)
        {
            if (specialInteraction.OnInteraction())
            {
                return true;
            }
        }
        return false;
    }

    public bool OnCollided(GameObject other, Vector3 relativeVelocity, out bool enterBouncing)
    {
        // With no current behaviour, every collision makes the elvinix bounce.
        enterBouncing = true;
        if (currentBehaviour != null)
        {
            // A behaviour that is not aborted by collision keeps running and the elvinix does not
            // bounce.
            enterBouncing = currentBehaviour.AbortedByCollision;
            if (enterBouncing)
            {
                ElvinixControl otherElvinix = other.GetComponent<ElvinixControl>();
                if (otherElvinix != null)
                {
                    enterBouncing = currentBehaviour.OnCollidedWith(otherElvinix, relativeVelocity);
                }
                else
                {
                    enterBouncing = currentBehaviour.OnCollided(other, relativeVelocity);
                }
                if (enterBouncing)
                {
                    AbortBehaviours();
                }
            }
        }
        // Always false; callers read enterBouncing instead.
        return false;
    }

    public void AddPassiveBehaviour(ElvinixBehaviour behaviour)
    {
        // Duplicates are skipped so a behaviour is never aborted twice.
        if (!passiveBehaviours.Contains(behaviour))
        {
            passiveBehaviours.Add(behaviour);
        }
    }

    public void RemovePassiveBehaviour(ElvinixBehaviour behaviour)
    {
        passiveBehaviours.Remove(behaviour);
    }

    public void SetBehaviour(ElvinixBehaviour behaviour)
    {
        // Holding is let through even while busy.
        if (Parent.IsBusyWithoutBehaviour && Parent.ElvinixState != ElvinixStates.Holding) // hacky for bat!
        {
            // we are busy doing something else, better not interrupt!
            behaviour.Abort();
            Debug.LogWarning("Unable to set behaviour on busy elvinix.");
            return;
        }

        if (currentBehaviour != null)
        {
            Debug.LogWarning("Elvinix already has a behaviour active, replacing with new one! [existing: " + currentBehaviour.GetType().Name + "  new: " + behaviour.GetType().Name + "]", this);
            // A replaced behaviour is let go first, so its Abort does not reset the new one; one
            // started again while it runs just restarts.
            ElvinixBehaviour replaced = currentBehaviour;
            currentBehaviour = null;
            if (replaced != behaviour)
            {
                replaced.Abort();
            }
        }

        currentBehaviour = behaviour;
        if (resetor != null)
        {
            // Stores the current pose so the resetor can return the elvinix here afterwards.
            resetor.SetReset(transform);
        }
        Parent.SetState(ElvinixStates.Behaviour);
    }

    public void ResetBehaviour()
    {
        if (currentBehaviour != null)
        {
            currentBehaviour = null;
            // Only changes the state if the elvinix is still in Behaviour, so a state set meanwhile
            // is not overwritten.
            Parent.SetStateIfState(ElvinixStates.Reseting, ElvinixStates.Behaviour);
        }
        else
        {
            Debug.LogWarning("Elvinix behaviour failed to reset, as no behaviour is set!", this);
        }
    }

    public void AbortBehaviours()
    {
        AbortBehaviours(true, true);
    }

    public void AbortBehaviours(bool current, bool passive)
    {
        if (current && currentBehaviour != null)
        {
            currentBehaviour.Abort();
            currentBehaviour = null;
        }

        if (passive && passiveBehaviours != null)
        {
            // Iterates over a copy because Abort may call RemovePassiveBehaviour and change the
            // list.
            ElvinixBehaviour[] passiveBehavioursArr = passiveBehaviours.ToArray();
            for (int i = 0; i < passiveBehavioursArr.Length; i++)
            {
                passiveBehavioursArr[i].Abort();
            }
            if (passiveBehaviours != null)
            {
                passiveBehaviours.Clear();
            }
        }
    }
}
