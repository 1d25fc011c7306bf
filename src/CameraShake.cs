/*
 * Script action that starts a camera shake through ElvinixCameraShake when executed, counts
 * elapsed time in Update, and once the duration has passed disables that shake by its returned ID
 * and completes.
 */
using CalmScript;
using UnityEngine;

[ScriptNode("Actions/Camera/Camera Screenshake", "Interpolates the main camera on the X and Y axis to create a shaking effect.")]
public class CameraShake : ScriptAction
{
    [ScriptPort("time", "Duration of the camera shake in seconds.")]
    InputPort<float> duration = new InputPort<float>();

    [ScriptPort("frequency", "Frequency of the camera shake.")]
    InputPort<Vector2> frequency = new InputPort<Vector2>();

    [ScriptPort("intensity", "Intensity of the camera shake.")]
    InputPort<float> intensity = new InputPort<float>();

    int shakeID = 0;
    float timer = 0f;
    float time = 0f;

    protected override void OnInit(bool stage)
    {
        // Keep track of time for this particular shake
        timer = 0f;
    }

    protected override void OnExecuted()
    {
        shakeID = ElvinixCameraShake.EnableShake((Vector2)frequency, (float)intensity);
        time = duration.GetValue();
    }

	// Update is called once per frame
    public override void Update(float dt)
    {
        // The check comes before the increment, so completion lands on the frame after timer
        // reaches time; a zero or negative duration ends on the first Update.
        if (timer >= time)
        {
            ElvinixCameraShake.DisableShake(shakeID);
            SetAsDone();
        }
        else
        {
            timer += dt;
        }
    }
}
