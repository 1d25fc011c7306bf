/*
 * Swaps this object's mesh and materials for replacements and back, or in object-driven mode hides
 * standardObject and shows changedObject instead. ChangeMesh and ResetMesh alternate through the
 * changed flag, so a second call of either in a row does nothing. In mesh mode the renderer is
 * looked up again on every call, with a SkinnedMeshRenderer in the children taking priority over a
 * MeshFilter and Renderer on this object. With autoReset set, Update calls ResetMesh once
 * autoResetTime seconds have passed.
 */
using UnityEngine;

public class ChangeMeshHelper : MonoBehaviour
{
    private Mesh originalMesh;
    private Material[] originalMaterials;

    public Mesh replaceMesh;
    public Material[] replaceMaterials;
    public AudioClip changeSound;
    public bool autoReset;
    public float autoResetTime = 3;

    public bool objectDrivenChange;
    public GameObject changedObject;
    public GameObject standardObject;

    private bool changed;
    private float resetTimer;

    public void ChangeMesh()
    {
        if (changed)
        {
            return;
        }

        if (!objectDrivenChange)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            MeshFilter meshFilter = null;
            if (skinnedMeshRenderer == null)
            {
                // Returning here leaves changed false, so no sound plays and a later call tries
                // again.
                if (GetComponent<Renderer>() == null)
                {
                    return; // not able to change
                }

                meshFilter = gameObject.GetComponent<MeshFilter>();
                if (meshFilter == null)
                {
                    return; // not able to change
                }
            }

            

            // Restarts the auto-reset countdown for this change.
            resetTimer = 0;

            if (skinnedMeshRenderer != null)
            {
                originalMesh = skinnedMeshRenderer.sharedMesh;
                originalMaterials = skinnedMeshRenderer.sharedMaterials;
                skinnedMeshRenderer.sharedMesh = replaceMesh;
                skinnedMeshRenderer.sharedMaterials = replaceMaterials;
            }
            else
            {
                // The shared getters make no per-instance copies, so the stored originals are the
                // shared assets.
                originalMesh = meshFilter.sharedMesh;
                originalMaterials = GetComponent<Renderer>().sharedMaterials;
                meshFilter.mesh = replaceMesh;
                GetComponent<Renderer>().materials = replaceMaterials;
            }
        }
        else
        {
            // Needs both standardObject and changedObject assigned.
            standardObject.SetActive(false);
            changedObject.SetActive(true);
        }

        if (changeSound != null)
        {
            // PlayClipAtPoint plays from a temporary source at this position, not from an
            // AudioSource on this object.
            AudioSource.PlayClipAtPoint(changeSound, transform.position);
        }
        changed = true;
    }

    public void ResetMesh()
    {
        if (!changed)
        {
            return;
        }

        if (!objectDrivenChange)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            MeshFilter meshFilter = null;
            if (skinnedMeshRenderer == null)
            {
                if (GetComponent<Renderer>() == null)
                {
                    // A failed lookup here keeps changed true, so the replacement stays shown.
                    return; // not able to change
                }

                meshFilter = gameObject.GetComponent<MeshFilter>();
                if (meshFilter == null)
                {
                    return; // not able to change
                }
            }

           
            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.sharedMesh = originalMesh;
                skinnedMeshRenderer.sharedMaterials = originalMaterials;
            }
            else
            {
                meshFilter.mesh = originalMesh;
                GetComponent<Renderer>().materials = originalMaterials;
            }
        }
        else
        {
            standardObject.SetActive(true);
            changedObject.SetActive(false);
        }
        changed = false;
    }

    private void Update()
    {
        if (autoReset && changed)
        {
            // Scaled time, so the auto reset waits while Time.timeScale is zero.
            resetTimer += Time.deltaTime;
            if (resetTimer >= autoResetTime)
            {
                // Subtracting keeps the overshoot, e.g. autoResetTime 3 and a timer of 3.02 leaves
                // 0.02; in object-driven mode ChangeMesh does not clear the timer, so that
                // remainder carries into the next countdown.
                resetTimer -= autoResetTime;
                ResetMesh();
            }
        }
    }
}
