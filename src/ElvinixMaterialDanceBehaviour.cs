/*
 * Extends the dance so that, once dancing starts, an optional sound plays and the helper begins
 * changing materials with this component's method and delay.
 */
using UnityEngine;

/// <summary>
/// Starts a dance which change the materials of the Elvinix when the dance has begun.
/// </summary>
public class ElvinixMaterialDanceBehaviour : ElvinixDanceBehaviour
{
    public ChangeMaterialHelper changeMaterialHelper;
    public float changeMaterialDelay;
    public ChangeMaterialHelper.ChangeMethod changeMethod = ChangeMaterialHelper.ChangeMethod.OneShot;
    public AudioClip changeAudio;

    protected override void StartDancing()
    {
        base.StartDancing();
        if (changeAudio != null) {
            AudioSource.PlayClipAtPoint(changeAudio, me.transform.position);
        }
        changeMaterialHelper.changeMethod = changeMethod;
        changeMaterialHelper.changeTime = changeMaterialDelay;
        changeMaterialHelper.ChangeMaterial();
    }

    protected override void StopDancing()
    {
        
        // Material changing is stopped before the base dance is stopped.
        changeMaterialHelper.AbortChanging();
        base.StopDancing();
    }
}
