/*
 * Base for effects a spawner fires: Trigger runs OnTriggered, and IsTriggerDone reports whether
 * the effect has finished.
 */
using UnityEngine;

public abstract class BaseTrigger : MonoBehaviour
{
    public void Trigger()
    {
        OnTriggered();
    }

    protected abstract void OnTriggered();
    public abstract bool IsTriggerDone();
}
