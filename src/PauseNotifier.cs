/*
 * When the application pauses or resumes, broadcasts the pause flag on the named channel and runs
 * one zero-time update of the assigned script so it reacts at once; nothing happens when the
 * channel is not found.
 */
using UnityEngine;
using CalmScript;

public class PauseNotifier : MonoBehaviour {
    public ScriptHolder scriptActivator;    //for updating working
    public string channelName = "Global";   //broadcast name
    public string messageName = "OnApplicationPause";   //subscription call back
    void OnApplicationPause(bool pauseStatus) {
        ScriptChannel channel = ScriptChannel.Find(channelName);
        if (channel != null) {
            channel.Broadcast(messageName, pauseStatus);
            if (scriptActivator != null && scriptActivator.Script != null) {
                scriptActivator.Script.Update(0f);
            }
        }        
    }
}
