/*
 * Repeatedly re-runs a material change on an assigned ChangeMaterialHelper. Every playTime seconds
 * it plays changeAudio at the elvinix and starts the helper with this behaviour's method and time.
 */
using UnityEngine;

public class ElvinixQuicklyChangeMaterialBehaviour : ElvinixBehaviour
{
    public ChangeMaterialHelper changeMaterialHelper;
    public ChangeMaterialHelper.ChangeMethod changeMethod = ChangeMaterialHelper.ChangeMethod.OneShot;
    public float changeTime;
    public float playTime;
    public AudioClip changeAudio;

    private float timer;

    protected override bool RequireOtherElvinix { get { return false; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        Initialize(elvinix, null, activeTime);
    }

    protected override void UpdateBehaviour(float dt)
    {
        timer += dt;
        // Fires each time timer reaches playTime, then restarts the timer.
        if (timer >= playTime)
        {
            // Do change behaviour
            timer = 0.0f;

            if (changeAudio != null)
            {
                AudioSource.PlayClipAtPoint(changeAudio, me.transform.position);
            }

            // The helper's changeMethod and changeTime are overwritten on every fire, so values
            // set on it elsewhere do not survive.
            changeMaterialHelper.changeMethod = changeMethod;
            changeMaterialHelper.changeTime = changeTime;
            changeMaterialHelper.ChangeMaterial();
        }
    }

    public override void Abort()
    {
        changeMaterialHelper.AbortChanging();
        base.Abort();
    }
}
