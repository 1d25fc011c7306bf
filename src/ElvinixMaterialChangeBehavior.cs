/*
 * Changes a creature's material through a ChangeMaterialHelper without moving it. At start it
 * plays an optional sound, optionally remembers the current material, and hands the configured
 * method and delay to the helper. Abort can stop the helper and put the remembered material back
 * before the behaviour ends.
 */
using UnityEngine;

/// <summary>
/// Doesn't move the Elvinix, but used to change materials...Like for Fire and Ice
/// </summary>
public class ElvinixMaterialChangeBehavior : ElvinixBehaviour
{
    protected override bool RequireOtherElvinix
    {
        get
        {
            return false;
        }
    }

    protected override bool UsePhysics
    {
        get
        {
            return false;
        }
    }

    protected override bool PassiveBehaviour
    {
        get
        {
            // Passive mode is chosen per instance through isPassive.
            return isPassive;
        }
    }

    public ChangeMaterialHelper changeMaterialHelper;
    public float changeMaterialDelay;


    public ChangeMaterialHelper.ChangeMethod changeMethod = ChangeMaterialHelper.ChangeMethod.OneShot;

    /// <summary>
    /// Abort the changing of the materials by this helper
    /// </summary>
    public bool abortChangingAtEnd;

    public AudioClip changeAudio;

    public bool isPassive;

    public bool changeBackToOriginal;

    private Material originalMaterial;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // Runs alone, with no partner, for the configured activeTime.
        Initialize(elvinix, null, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        if(changeAudio != null)
        {
            AudioSource.PlayClipAtPoint(changeAudio, me.transform.position);
        }

        if (changeBackToOriginal)
        {
            var skinnedMeshRenderer = me.GetComponentInChildren<SkinnedMeshRenderer>();
            // Reads the material of the first SkinnedMeshRenderer under the creature, the same
            // renderer that Abort writes back to.
            originalMaterial = skinnedMeshRenderer.material;
        }


        // The method and delay are written before ChangeMaterial so the helper starts with this
        // behaviour's settings.
        changeMaterialHelper.changeMethod = changeMethod;
        changeMaterialHelper.changeTime = changeMaterialDelay;
        changeMaterialHelper.ChangeMaterial();
    }

    public override void Abort()
    {
        if (abortChangingAtEnd) {
            changeMaterialHelper.AbortChanging();
        }

        if (changeBackToOriginal)
        {
            var skinnedMeshRenderer = me.GetComponentInChildren<SkinnedMeshRenderer>();
            skinnedMeshRenderer.material = originalMaterial;
        }

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        // Only clears velocity each update, which keeps the creature in place.
        rigidbody.velocity = Vector3.zero;
    }
}
