/*
 * Fades nothing visible; each fade-out restarts elapsed time, so it always spans the full
 * fadeTime.
 */
using UnityEngine;
public class EmptyFadeInOut : ParticlesFadeInOut
{
    protected override void OnFadeChanged(float t)
    {
    }

    protected override void OnFadeOutStarted()
    {
        SetElapsed(0);
        base.OnFadeOutStarted();
    }
}
