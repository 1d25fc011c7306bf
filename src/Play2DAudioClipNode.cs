/*
 * Script action that plays the input clip once as a non-spatial sound on a new temporary object,
 * reports the clip length in seconds, and marks itself done at once without waiting for playback
 * to end.
 */
using UnityEngine;
using CalmScript;

/// <summary>
/// Plays a 2D audio clip.
/// </summary>
[ScriptNode("Actions/Audio/Play 2D Audio Clip", "Plays a 2D audio clip.")]
public class Play2DAudioClipNode : ScriptAction
{
    [ScriptPort("clip", "The audio clip.")]
    InputPort<AudioClip> clip = new InputPort<AudioClip>();

    [Range(0, 1)]
    [ScriptPort("volume", "The volume to play the audio clip at.")]
    InputPort<float> volume = new InputPort<float>(1);

    [ScriptPort("clipLength", "The length of the clip.")]
    OutputPort<float> clipLength = new OutputPort<float>();


    /// <see cref="ScriptNode.OnExecuted()"/>
    protected override void OnExecuted()
    {
        AudioClip clip = this.clip.GetValue();

        if (clip != null)
        {
            GameObject go = new GameObject("_Temp2DAudio_", typeof(AudioSource), typeof(DestroyWhenAudioDone));
            AudioSource source = go.GetComponent<AudioSource>();
            // A blend of 0 makes the sound fully 2D, so the temporary object's position has no
            // effect.
            source.spatialBlend = 0;
            source.loop = false;
            source.clip = clip;
            source.volume = volume;
            source.Play();

            clipLength.Value = clip.length;
        }
        else
        {
            // With no clip, the length output is 0 and an error is logged, but the node still
            // completes.
            clipLength.Value = 0;

            LogError("No instance of 'clip' was set when trying to play a 2D sound.");
        }

        SetAsDone();
    }
}
