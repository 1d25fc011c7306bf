/*
 * Crossfades one AudioSource on this object between creature clips, driving loudness through the
 * SoundGroup found in Awake rather than the source's own volume. ReplaceSound only records a
 * transition. Update then fades the group to zero over the first half of transitionTime, starts
 * the target clip and fades up to maxLoopSoundVolume over the second half, or, for a null target,
 * clears and stops the source at the midpoint. OnIdle and OnDragged can be called every frame,
 * because repeated requests for the same target are ignored. A SoundGroup and an AudioSource must
 * both be on this object.
 */
using UnityEngine;

public class ElvinixSoundController : MonoBehaviour
{
    public AudioClip elvinixLoopSound;
    public AudioClip elvinixTapSound;
    public AudioClip elvinixCompleteSound;
    public AudioClip elvinixNFCScannedSound;
    public AudioClip elvinixSpawnSound;

    public float minLoopSoundVolume;
    public float maxLoopSoundVolume = 1;
    /// <summary>
    /// Volume units per second used by KeepVolumeMax and KeepVolumeMin; at 2, easing from 0 to 1
    /// takes half a second.
    /// </summary>
    public float soundChangeSpeed = 2;

    private SoundGroup soundGroup;

    /// <summary>
    /// Transition state written by ReplaceSound and consumed by Update; isReplacing stays true
    /// until one of the end branches clears it.
    /// </summary>
    private bool isReplacing;
    private float replaceTimer;
    private float replaceDuration;
    private float replaceStartVolume;
    private AudioClip targetClip;
    private bool replaceLoop;
    private bool targetClipStarted;

    private void Awake()
    {
        soundGroup = GetComponent<SoundGroup>();
    }

    private void Update()
    {
        if (isReplacing)
        {
            replaceTimer += Time.deltaTime;

            // The transition is split into equal halves, so a transitionTime of 0.5 gives 0.25 s
            // of fade-out followed by 0.25 s of fade-in.
            float fadeTime = replaceDuration * 0.5f;

            if (replaceTimer < fadeTime)
            {
                float t = replaceTimer / fadeTime;
                // Fades from whatever the group volume was when ReplaceSound was called, not from
                // maxLoopSoundVolume.
                soundGroup.Volume = Mathf.Lerp(replaceStartVolume, 0, t);
            }
            else if (replaceTimer < replaceDuration)
            {
                if (targetClip != null)
                {
                    // Normalised progress through the second half; at replaceTimer 0.375 with
                    // fadeTime 0.25 this is 0.5.
                    float t = (replaceTimer - fadeTime) / fadeTime;
                    // The clip is assigned and started on the first frame of the fade-in half only.
                    if (!targetClipStarted)
                    {
                        targetClipStarted = true;
                        GetComponent<AudioSource>().clip = targetClip;
                        GetComponent<AudioSource>().loop = replaceLoop;
                        GetComponent<AudioSource>().Play();
                    }
                    // The fade-in always starts from 0, because the first half has already brought
                    // the group to silence.
                    soundGroup.Volume = Mathf.Lerp(0, maxLoopSoundVolume, t);
                }
                else
                {
                    // A null target ends the transition at the midpoint and empties the source, so
                    // a later OnIdle sees no clip and only eases the volume.
                    isReplacing = false;
                    GetComponent<AudioSource>().clip = null;
                    GetComponent<AudioSource>().loop = false;
                    soundGroup.Volume = 0;
                    if (GetComponent<AudioSource>().isPlaying)
                    {
                        GetComponent<AudioSource>().Stop();
                    }
                }
            }
            else
            {
                // Reached once the timer passes replaceDuration. The clip and loop flag are set
                // again and volume snaps to the maximum, but Play is only ever issued in the
                // second-half branch above.
                isReplacing = false;
                GetComponent<AudioSource>().clip = targetClip;
                GetComponent<AudioSource>().loop = replaceLoop;
                soundGroup.Volume = maxLoopSoundVolume;
            }
        }
    }

    /// <summary>
    /// Returns the spawn clip's length in seconds so the caller can keep state-driven sounds away
    /// for that long; without a spawn clip it fades to silence and returns 0.
    /// </summary>
    public float PlaySpawnSound()
    {
        if (elvinixSpawnSound != null)
        {
            ReplaceSound(elvinixSpawnSound, false, 0.5f);
            return elvinixSpawnSound.length;
        }
        else
        {
            ReplaceSound(null, false, 0.5f);
        }

        return 0;
    }

    /// <summary>
    /// With no clip the volume eases toward 0 each frame; otherwise a transition to silence is
    /// requested, which clears the clip at its midpoint.
    /// </summary>
    public void OnIdle()
    {
        if (GetComponent<AudioSource>().clip == null)
        {
            KeepVolumeMin();
        }
        else
        {
            ReplaceSound(null, false, 0.5f);
        }
    }

    /// <summary>
    /// While the loop clip is assigned the volume just eases up; otherwise a crossfade to the
    /// looping clip is started.
    /// </summary>
    public void OnDragged()
    {
        if (GetComponent<AudioSource>().clip == elvinixLoopSound)
        {
            KeepVolumeMax();
        }
        else
        {
            ReplaceSound(elvinixLoopSound, true, 0.5f);
        }
    }

    /// <summary>
    /// Restarts the transition clock for a new target; the actual fading happens in Update.
    /// </summary>
    public void ReplaceSound(AudioClip audioClip, bool looping, float transitionTime)
    {
        // A transition to the same clip that is already running is kept, so callers that ask
        // every frame do not restart it.
        if (isReplacing && audioClip == targetClip)
        {
            return;
        }
        isReplacing = true;
        // A source that is not playing has nothing to fade out, so the timer starts at the
        // midpoint. For example, transitionTime 0.5 starts at 0.25, and the next Update goes
        // straight to the fade-in half.
        replaceTimer = !GetComponent<AudioSource>().isPlaying ? transitionTime * 0.5f : 0;
        replaceDuration = transitionTime;
        replaceStartVolume = soundGroup.Volume;
        targetClip = audioClip;
        replaceLoop = looping;
        // Cleared so the new target gets its Play call on the first frame of the fade-in half.
        targetClipStarted = false;
    }

    private void KeepVolumeMax()
    {
        soundGroup.Volume = Mathf.MoveTowards(soundGroup.Volume, maxLoopSoundVolume, soundChangeSpeed * Time.deltaTime);
    }

    private void KeepVolumeMin()
    {
        soundGroup.Volume = Mathf.MoveTowards(soundGroup.Volume, 0, soundChangeSpeed * Time.deltaTime);
    }
}
