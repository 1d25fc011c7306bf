/*
 * Script action that reads an actor and a clip name, finds an ActorAudioBank on the actor's object
 * or its children, and writes the matching clip to its output port before marking itself done.
 */
using UnityEngine;
using CalmScript;
/// <summary>
/// ActorAudioBank Script Node. Contains any logic needed to get audio forom a Actor.
/// </summary>
[ScriptNode("Actions/Custom/AudioBank/Get AudioClip", "Returns audio clip with name from specified actor.")]
public class ActorAudioBankNode : CalmScript.ScriptAction
{
    [ScriptPort("actor", "The Actor.")]
    InputPort<ScriptActor> actor = new InputPort<ScriptActor>();

    [ScriptPort("audioName", "The audio clip name.")]
    InputPort<string> audioName = new InputPort<string>();

    [ScriptPort("audioClip", "The audio clip.")]
    OutputPort<AudioClip> result = new OutputPort<AudioClip>();

    /// <summary>
    /// Execut the ActorAudioBankNode.
    /// </summary>
    protected override void OnExecuted()
    {
        // The output stays null when the actor is missing, has no bank, or the name matches
        // nothing, and the node still completes in every case.
        AudioClip clip = null;

        ScriptActor scriptActor = actor.GetValue();
        if(scriptActor != null)
        {
            ActorAudioBank audioBank = scriptActor.GetComponentInChildren<ActorAudioBank>();
            if(audioBank != null)
            {
                clip = audioBank.GetClipWithName((string)audioName);
            }
            else
            {
                Debug.LogError("No ActorAudioBank found on actor object", scriptActor.GameObject);
            }
        }

        result.Value = clip;

        SetAsDone();
    }
}
