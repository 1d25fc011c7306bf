/*
 * Fires an animator trigger and sets a bool, when their names are given, then stays busy for
 * waitTime seconds before clearing the bool again.
 */
using UnityEngine;

public class TriggerPlayAnimation : BaseTrigger
{
    public Animator animator;
    public string animatorTriggerName = string.Empty;
    public string animatorBoolName = string.Empty;
    public float waitTime;

    private bool isPlaying;
    private float waitTimer;

    protected override void OnTriggered()
    {
        if (animator != null)
        {
            if (!string.IsNullOrEmpty(animatorTriggerName))
            {
                animator.SetTrigger(animatorTriggerName);
            }

            if (!string.IsNullOrEmpty(animatorBoolName))
            {
                animator.SetBool(animatorBoolName, true);
            }
        }

        isPlaying = true;
        // The timer runs even without an animator; with waitTime 0 the trigger is done on the next
        // Update.
        waitTimer = waitTime;
    }

    private void Update()
    {
        if (isPlaying)
        {
            waitTimer -= Time.deltaTime;

            if (waitTimer <= 0)
            {
                isPlaying = false;
                // Only the bool is reset; a fired animator trigger is not undone.
                if (animator != null && !string.IsNullOrEmpty(animatorBoolName))
                {
                    animator.SetBool(animatorBoolName, false);
                }
            }
        }
    }

    public override bool IsTriggerDone()
    {
        return !isPlaying;
    }
}
