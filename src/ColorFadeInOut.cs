/*
 * Tints a set of renderers by lerping their _Color from start at fade 0 to end at fade 1 as the
 * base fade advances. When hideOnFadedOut is set, the renderers are enabled as a fade-in begins
 * and disabled once a fade-out completes.
 */
using UnityEngine;

public class ColorFadeInOut : ParticlesFadeInOut
{
    public Renderer[] renderers;
    public Color start = Color.white;
    public Color end = Color.white;
    public bool hideOnFadedOut = true;

    protected override void OnFadeChanged(float t)
    {
        Color c = Color.Lerp(start, end, t);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material.SetColor("_Color", c);
        }
    }

    protected override void OnFadeInStarted()
    {
        // The base runs first so the object is reactivated before its renderers are enabled again.
        base.OnFadeInStarted();
        if (hideOnFadedOut)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = true;
            }
        }
    }

    protected override void OnFadeOutFinished()
    {
        if (hideOnFadedOut)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = false;
            }
        }
        // The base call comes after hiding, so the base may deactivate the object as the final
        // step.
        base.OnFadeOutFinished();
    }
}
