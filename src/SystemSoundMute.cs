/*
 * Mutes system sounds while the app is running and focused, and unmutes them when focus is lost or
 * the app quits.
 */
using UnityEngine;
using VolumeControl;

public class SystemSoundMute: MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        VolumeManager.MuteSystemSounds();
    }

    void OnApplicationQuit()
    {
            VolumeManager.UnmuteSystemSounds();
    }

    void OnApplicationFocus(bool focusState)
    {
        if (focusState)
            VolumeManager.MuteSystemSounds();
        else
            VolumeManager.UnmuteSystemSounds();
    }
}
