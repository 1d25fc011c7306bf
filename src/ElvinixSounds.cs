/*
 * Drives a creature's ElvinixSoundController each frame from its current ElvinixState. Start plays
 * the spawn sound and stores its length as a timeout, during which Update skips the state-driven
 * calls. A static field marks the most recently started instance, and only that instance keeps
 * waiting out its timeout. Dragging or collecting any creature clears the field, and most state
 * changes zero the timeout.
 */
using UnityEngine;

public class ElvinixSounds : ElvinixStateBehaviour
{
    /// <summary>
    /// Shared by all instances; set in Start and cleared by whichever instance enters Dragged or
    /// Collecting.
    /// </summary>
    private static ElvinixSounds activeInstance = null;

    private ElvinixSoundController soundController;
    /// <summary>
    /// Seconds of spawn sound still to wait out before state-driven sound calls resume.
    /// </summary>
    private float timeout = 0;
    /// <summary>
    /// When true, the Behaviour state leaves the controller alone instead of idling it.
    /// </summary>
    private bool behaviourWithSound = false;

    public ElvinixSoundController SoundController
    {
        get { return soundController; }
    }

    private void Start()
    {
        soundController = GetComponentInChildren<ElvinixSoundController>();
        if (soundController != null)
        {
            // Zero when the controller has no spawn clip, so state-driven sounds start on the
            // first Update.
            timeout = soundController.PlaySpawnSound();

            activeInstance = this;
        }
    }

    private void Update()
    {
        if (soundController != null)
        {
            if (timeout > 0)
            {
                timeout -= Time.deltaTime;
                // An older instance whose place in activeInstance was taken stops waiting on its
                // next frame, even with time left.
                if (timeout > 0 && activeInstance == this)
                {
                    return;
                }
                else
                {
                    timeout = 0;
                }
            }

            // Called every frame, so each branch depends on the controller ignoring repeated
            // requests for the same target.
            switch (ElvinixState)
            {
                case ElvinixStates.Holding:
                case ElvinixStates.Flying:
                case ElvinixStates.Climbing:
                case ElvinixStates.Walking:
                case ElvinixStates.Tossed:
                case ElvinixStates.Reseting:
                case ElvinixStates.Despawning:
                    soundController.OnIdle();
                    break;
                case ElvinixStates.Behaviour:
                    if (!behaviourWithSound)
                    {
                        soundController.OnIdle();
                    }
                    break;
                case ElvinixStates.Dragged:
                case ElvinixStates.Collecting:
                    soundController.OnDragged();
                    // Dragging ends the spawn wait for whichever instance was still holding it.
                    if (activeInstance != null)
                    {
                        activeInstance = null;
                    }
                    break;
            }
        }
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        // A change from Holding to Walking or Climbing keeps the remaining timeout; every other
        // change zeroes it so sounds follow the new state on the next frame.
        if (oldState == ElvinixStates.Holding)
        {
            if (newState == ElvinixStates.Walking || newState == ElvinixStates.Climbing)
            {
                return;
            }
        }
        timeout = 0;
    }

    public void SetBehaviourWithSound(bool enabled)
    {
        behaviourWithSound = enabled;
    }
}
