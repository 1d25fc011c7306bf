/*
 * Plays the particle system with its children; the trigger reports done only once the system has
 * stopped playing.
 */
using UnityEngine;

public class TriggerPlayParticles : BaseTrigger
{
    public ParticleSystem particles;

    protected override void OnTriggered()
    {
        particles.Play(true);
    }

    public override bool IsTriggerDone()
    {
        return !particles.isPlaying;
    }
}
