/*
 * Animates a fade value between 0 (out) and 1 (in) over fadeTime seconds, advanced by Update once
 * FadeIn or FadeOut starts a direction. Subclasses render the value through OnFadeChanged. The
 * start and finish hooks swap the in and out particle systems and can deactivate the object when
 * it is faded out. Because deactivation stops Update, only an outside call to FadeIn brings the
 * object back.
 */
using UnityEngine;

public abstract class FadeInOut : MonoBehaviour
{
    public ParticleSystem fadeInParticles;
    public ParticleSystem fadeOutParticles;

    private bool fadingIn;
    private bool fadingOut;
    private float elapsedTime;
    /// <summary>
    /// Starts fully in; Awake drops it to 0 when startFadedOut is set.
    /// </summary>
    private float fadeT = 1;

    /// <summary>
    /// Exact comparisons work because Update clamps the value to exactly 0 or 1 at the end of a
    /// fade.
    /// </summary>
    public bool IsFadedIn { get { return fadeT == 1; } }
    public bool IsFadedOut { get { return fadeT == 0; } }

    public bool startFadedOut = true;

    public float fadeTime = 1.5f;

    public bool disableOnFadedOut = true;

    public void FadeIn()
    {
        if (!fadingIn && fadeT < 1.0f)
        {
            fadingIn = true;
            fadingOut = false;
            // Resumes from the current value: with fadeT 0.4 and fadeTime 1.5, elapsedTime becomes
            // 0.6, leaving 0.9 s to reach 1.
            elapsedTime = fadeT * fadeTime;

            OnFadeInStarted();
        }
        else if (fadingOut)
        {
            fadingOut = false;
            OnFadeInStarted();
            OnFadeInFinished();
        }
    }

    public void FadeOut()
    {
        if (!fadingOut && fadeT > 0.0f)
        {
            fadingOut = true;
            fadingIn = false;
            // Mirrors FadeIn: with fadeT 0.4, elapsedTime becomes 0.6 × 1.5 = 0.9, and Update
            // computes 1 − 0.9 / 1.5 = 0.4.
            elapsedTime = (1.0f - fadeT) * fadeTime;

            OnFadeOutStarted();
        }
        else if (fadingIn)
        {
            fadingIn = false;
            OnFadeOutStarted();
            OnFadeOutFinished();
        }
    }

    protected virtual void OnFadeInStarted()
    {
        // Reactivates an object that a finished fade-out switched off, so Update can run the fade.
        if (disableOnFadedOut && !gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (fadeOutParticles != null && fadeOutParticles.isPlaying)
        {
            fadeOutParticles.Stop();
        }
        if (fadeInParticles != null && !fadeInParticles.isPlaying)
        {
            fadeInParticles.Play();
        }
    }

    protected virtual void OnFadeOutStarted()
    {
        if (fadeInParticles != null && fadeInParticles.isPlaying)
        {
            fadeInParticles.Stop();
        }
        if (fadeOutParticles != null && !fadeOutParticles.isPlaying)
        {
            fadeOutParticles.Play();
        }
    }

    protected virtual void OnFadeInFinished()
    {
        // Only looping systems are stopped; non-looping ones are left to finish on their own.
        if (fadeInParticles != null && fadeInParticles.loop && fadeInParticles.isPlaying)
        {
            fadeInParticles.Stop();
        }
    }

    protected virtual void OnFadeOutFinished()
    {
        if (fadeOutParticles != null && fadeOutParticles.loop && fadeOutParticles.isPlaying)
        {
            fadeOutParticles.Stop();
        }

        if (disableOnFadedOut)
        {
            // After this, Update no longer runs until OnFadeInStarted reactivates the object.
            gameObject.SetActive(false);
        }
    }

    protected void SetElapsed(float t)
    {
        elapsedTime = t * fadeTime;
    }

    protected abstract void OnFadeChanged(float t);

    protected void Awake()
    {
        // Applies the faded-out state at once, without animation, running the same hooks a
        // completed fade-out would.
        if (startFadedOut)
        {
            OnFadeOutStarted();
            fadeT = 0;
            OnFadeChanged(fadeT);
            OnFadeOutFinished();
        }
    }

    protected void Update()
    {
        float t = fadeT;
        if (fadingIn)
        {
            elapsedTime += Time.deltaTime;
            t = elapsedTime / fadeTime;
            // The direction flag is cleared here, but the finish hooks fire below only because the
            // clamped value differs from the stored one.
            if (t >= 1)
            {
                fadingIn = false;
            }
            t = Mathf.Clamp01(t);
        }
        else if (fadingOut)
        {
            elapsedTime += Time.deltaTime;
            // With fadeTime 0 the division gives infinity, and the clamp finishes either direction
            // in a single frame.
            t = 1 - (elapsedTime / fadeTime);
            if (t <= 0)
            {
                fadingOut = false;
            }
            t = Mathf.Clamp01(t);
        }

        // Hooks run only when the value changes, so an idle component makes no calls.
        if (t != fadeT)
        {
            fadeT = t;
            OnFadeChanged(fadeT);
            if (IsFadedIn)
            {
                OnFadeInFinished();
            }
            else if (IsFadedOut)
            {
                OnFadeOutFinished();
            }
        }
    }
}
