/*
 * Swaps the shared material of the first SkinnedMeshRenderer found under this object, driven by a
 * countdown in unscaled time. ChangeMaterial arms the countdown, Update acts when it runs out
 * according to changeMethod, and AbortChanging puts back the material saved at Start. The
 * activated flag is the shared state: while it is set, further ChangeMaterial calls are ignored.
 */
using UnityEngine;

public class ChangeMaterialHelper : MonoBehaviour
{
    public enum ChangeMethod
    {
        Animated, // change materials one after the other in x seconds
        /// <summary>
        /// In this code this mode changes nothing by itself: once changeTime passes it just
        /// restores the original material.
        /// </summary>
        RandomOverTime,
        OneShot, // change only once for every call to ChangeMaterial()
    }

    public ChangeMethod changeMethod;
    public float changeTime = 1;
    public Material[] otherMaterials;
    public bool autoStartChanging;

    private SkinnedMeshRenderer skinnedRenderer;
    private Material originalMaterial;
    private bool activated;
    private float deactivateTimer;
    private int currentMaterialIndex;

    private void Start()
    {
        skinnedRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        originalMaterial = skinnedRenderer.sharedMaterial;

        if (autoStartChanging)
        {
            ChangeMaterial();
        }
    }

    private void Update()
    {
        if (activated)
        {
            // Unscaled time keeps the countdown running even when Time.timeScale is zero.
            deactivateTimer -= Time.unscaledDeltaTime;
            if (deactivateTimer <= 0)
            {
                if (changeMethod == ChangeMethod.Animated)
                {
                    // Adding instead of setting keeps any overshoot, e.g. changeTime 1 and a timer
                    // at -0.02 gives 0.98, so the cycle does not drift.
                    deactivateTimer += changeTime;
                    currentMaterialIndex = (currentMaterialIndex + 1) % otherMaterials.Length;
                    skinnedRenderer.sharedMaterial = otherMaterials[currentMaterialIndex];
                }
                else if (changeMethod == ChangeMethod.OneShot)
                {
                    // The index is not reset for this mode, so each call moves one material
                    // further; with three materials the first call shows otherMaterials[1], since
                    // (0 + 1) % 3 = 1.
                    currentMaterialIndex = (currentMaterialIndex + 1) % otherMaterials.Length;
                    skinnedRenderer.sharedMaterial = otherMaterials[currentMaterialIndex];
                    activated = false;
                }
                else
                {
                    activated = false;
                    ReturnOriginal();
                }
            }
        }
    }

    public void ChangeMaterial()
    {
        if (activated)
        {
            return;
        }

        if (changeMethod == ChangeMethod.Animated)
        {
            activated = true;
            deactivateTimer = changeTime;
            skinnedRenderer.sharedMaterial = otherMaterials[0];
            currentMaterialIndex = 0;
        }
        else if (changeMethod == ChangeMethod.RandomOverTime)
        {
            activated = true;
            deactivateTimer = changeTime;
        }
        else if (changeMethod == ChangeMethod.OneShot)
        {
            activated = true;
            deactivateTimer = changeTime;
        }
    }

    public void AbortChanging()
    {
        // Only a running change is undone; a finished OneShot keeps its new material.
        if (activated)
        {
            activated = false;
            ReturnOriginal();
        }
    }

    private void ReturnOriginal()
    {
        skinnedRenderer.sharedMaterial = originalMaterial;
    }
}
