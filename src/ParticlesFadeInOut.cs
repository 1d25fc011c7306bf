/*
 * Adds a main particle system, found among the children when not assigned, that plays with its
 * children as a fade-in starts and stops as a fade-out starts.
 */
using UnityEngine;

public abstract class ParticlesFadeInOut : FadeInOut
{
    public ParticleSystem particleSystem;
    public bool autoFindPartices = true;

    protected void Awake()
    {
        // The lookup must come before base.Awake, because a start-faded-out Awake calls
        // OnFadeOutStarted, which stops this system.
        if (autoFindPartices && particleSystem == null)
        {
            particleSystem = GetComponentInChildren<ParticleSystem>();
        }
        base.Awake();
    }

    protected override void OnFadeInStarted()
    {
        base.OnFadeInStarted();

        if (particleSystem != null)
        {
            particleSystem.Play(true);
        }
    }

    protected override void OnFadeOutStarted()
    {
        if (particleSystem != null && !particleSystem.isStopped)
        {
            particleSystem.Stop(true);
        }

        base.OnFadeOutStarted();
    }
}
