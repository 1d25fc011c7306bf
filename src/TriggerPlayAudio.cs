/*
 * Plays a clip on this object's AudioSource, or at the world origin when there is none, and
 * reports done when that source stops.
 */
using UnityEngine;

public class TriggerPlayAudio : BaseTrigger
{
    public AudioClip audioClip;
    private AudioSource source;

    [Range(0, 1)]
    public float volume = 1;

    protected override void OnTriggered()
    {
        if (audioClip != null)
        {
            // Looked up on every trigger; a null result leaves source null, so IsTriggerDone
            // returns true at once.
            source = GetComponent<AudioSource>();
            if (source != null)
            {
                // A clip that is not ready plays nothing, and the source's playing state decides
                // completion.
                if (audioClip.isReadyToPlay)
                {
                    source.clip = audioClip;
                    source.volume = volume;
                    source.Play();
                }
            }
            else
            {
                // Played at the world origin and not tracked, so this path never holds back later
                // triggers.
                AudioSource.PlayClipAtPoint(audioClip, Vector3.zero, volume);
            }
        }
    }

    public override bool IsTriggerDone()
    {
        // True before the first trigger as well, since source is still null.
        return source == null || !source.isPlaying;
    }
}
