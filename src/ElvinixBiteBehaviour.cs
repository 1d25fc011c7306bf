/*
 * Extends the hunt behaviour with a bite at the moment the other creature is caught. CatchedOther
 * runs the base handling first. Then, only if the victim carries a ChangeMeshHelper, it plays the
 * bite trigger, swaps the victim's mesh, attaches the optional prefab, applies the defines, stops
 * a random flee and ends the behaviour through earlyCancel.
 */
using UnityEngine;

public class ElvinixBiteBehaviour : ElvinixHuntBehaviour
{
    public GameObject   spawnPrefab;

    public string       biteTriggerName     = "CustomTrigger";
    public string       spawnBoneName       = string.Empty;

    public string       meDefineOnBite      = string.Empty;
    public float        meDefineTime        = 0;

    public string       otherDefineOnBite   = string.Empty;
    public float        otherDefineTime     = 0;

    /// <summary>
    /// Without a ChangeMeshHelper on the victim, this override adds nothing to the base handling
    /// and leaves earlyCancel alone.
    /// </summary>
    protected override void CatchedOther()
    {
        base.CatchedOther();
        ChangeMeshHelper meshHelper = other.GetComponentInChildren<ChangeMeshHelper>();
        if (meshHelper != null)
        {
            Animator anim = me.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                anim.SetTrigger(biteTriggerName);
            }
            meshHelper.ChangeMesh();
            SpawnThePrefab();

            if (!string.IsNullOrEmpty(meDefineOnBite))
            {
                me.AddDefine(meDefineOnBite, true, meDefineTime);
            }
            if (!string.IsNullOrEmpty(otherDefineOnBite))
            {
                other.AddDefine(otherDefineOnBite, true, otherDefineTime);
            }
            if (otherFleeing != null)
            {
                if (otherFleeing is ElvinixRandomFleeBehaviour)
                {
                    (otherFleeing as ElvinixRandomFleeBehaviour).Stop = true;
                }
            }
            // Update aborts the behaviour on its next frame.
            earlyCancel = true;
        }
    }

    /// <summary>
    /// Attaches the prefab to the named bone, or to the creature's transform when no bone is named
    /// or found. Setting parent keeps the world pose, so the prefab's local pose is saved and put
    /// back to place it relative to its new parent.
    /// </summary>
    private void SpawnThePrefab()
    {
        if (spawnPrefab != null)
        {
            Transform t = null;
            if (!string.IsNullOrEmpty(spawnBoneName))
            {
                t = transform.Search(spawnBoneName);
            }
            if (t == null)
            {
                t = transform;
            }

            GameObject go       = Instantiate(spawnPrefab);
            Vector3    position = go.transform.localPosition;
            Quaternion rot      = go.transform.localRotation;
            Vector3    scale    = go.transform.localScale;
            go.transform.parent         = t;
            go.transform.localPosition  = position;
            go.transform.localRotation  = rot;
            go.transform.localScale     = scale;
        }
    }
}
