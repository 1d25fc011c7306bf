/*
 * Scales this transform from zero to targetScale along scaleCurve as the fade value runs from 0 to
 * 1.
 */
using UnityEngine;

public class ScaleFadeInOut : ParticlesFadeInOut
{
    public Vector3 targetScale = Vector3.one;
    public AnimationCurve scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);

    protected override void OnFadeChanged(float t)
    {
        float v = scaleCurve.Evaluate(t);
        transform.localScale = Vector3.Lerp(Vector3.zero, targetScale, v);
    }

    protected override void OnFadeOutFinished()
    {
        // Forces an exact zero, since a custom curve may not evaluate to 0 at t = 0.
        transform.localScale = Vector3.zero;
        base.OnFadeOutFinished();
    }
}
