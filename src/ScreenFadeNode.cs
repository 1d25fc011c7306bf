/*
 * Script node that makes the main camera's ScreenFade capture the frame with a given fade length.
 * It throws if the main camera has no ScreenFade.
 */
using UnityEngine;
using CalmScript;

[ScriptNode("BFC/Screen Fade", "Capture frame and then fade from that frame")]
public class ScreenFadeNode : ScriptAction
{
    [ScriptPort("blocking", "Should this action block execution until done?")]
    InputPort<bool> blocking = new InputPort<bool>(false);
    [ScriptPort("fadeLength", "Fade length in seconds.")]
    InputPort<float> fadeLength = new InputPort<float>(1.0f);

    protected override void OnExecuted()
    {
        Camera camera = Camera.main;
        
        ScreenFade screenFade = camera.GetComponent< ScreenFade >();
        if ( screenFade != null)
        {
			while ( screenFade.IsFading )
			{
				// wait for current fade to finish
			}
            
            // The length is stored before GrabScreen, so it is already set when the capture
            // coroutine starts.
            screenFade.FadeLength = fadeLength.GetValue();
			screenFade.GrabScreen();
        }
		else
		{
			throw new System.Exception("ScreenFade component not found on main camera.");
		}

        bool block = blocking.GetValue();
        while ( block && screenFade.IsFading )
        {
			// wait for screen fade to finish
        }

        // SetAsDone is reached inside OnExecuted itself, so completion is not deferred to a later
        // Update.
        SetAsDone();
    }
}
