/*
 * Blinks a character by swapping one material slot on the eye renderer between its original
 * open-eyes material and a closed-eyes material. A single countdown alternates between a random
 * wait between blinks and the fixed blinkTime while the eyes are closed.
 */
using UnityEngine;

public class CharacterBlinking : MonoBehaviour {

    public Renderer eyeRenderer;
    public int eyeMaterialIndex;

    public Material closedEyesMaterial;
    private Material openEyesMaterial;

    public float blinkTime = 0.2f;
    public float timeBetweenBlinkMin = 1f;
    public float timeBetweenBlinkMax = 10f;

    private float blinkTimer;
    private bool isBlinking = false;

    private bool eyesOpen = true;

	// Use this for initialization
	void Start () {
        // Orders the range so min never exceeds max, flooring min at zero first; e.g. min -1, max
        // 5 gives 0..5, and min 8, max 5 gives 5..5.
        timeBetweenBlinkMin = timeBetweenBlinkMin < 0 ? 0 : timeBetweenBlinkMin;
        timeBetweenBlinkMin = timeBetweenBlinkMin > timeBetweenBlinkMax ? timeBetweenBlinkMax : timeBetweenBlinkMin;
        timeBetweenBlinkMax = timeBetweenBlinkMax < timeBetweenBlinkMin ? timeBetweenBlinkMin : timeBetweenBlinkMax;
       
        if (eyeRenderer != null)
        {
            // The renderer's starting material in this slot is kept as the open-eyes material
            // restored after each blink.
            openEyesMaterial = eyeRenderer.sharedMaterials[eyeMaterialIndex];
        }

        blinkTimer = Random.Range(timeBetweenBlinkMin, timeBetweenBlinkMax);
    }
	
	// Update is called once per frame
	void Update () {
        if (eyesOpen)
        {
            blinkTimer -= Time.deltaTime;
            if (blinkTimer <= 0)
            {
                if (isBlinking)
                {
                    isBlinking = false;
                    blinkTimer = Random.Range(timeBetweenBlinkMin, timeBetweenBlinkMax);
                    SetEyesOpenMaterial();
                }
                else
                {
                    isBlinking = true;
                    blinkTimer = blinkTime;
                    SetEyesClosedMaterial();
                }
       
            }
        }
       
    }

    void SetEyesOpenMaterial()
    {
        if (eyeRenderer != null)
        {
            // The array is edited and then assigned back so the renderer receives the changed
            // slot.
            Material[] m = eyeRenderer.sharedMaterials;
            m[eyeMaterialIndex] = openEyesMaterial;
            eyeRenderer.sharedMaterials = m;
        }
    }
    
    void SetEyesClosedMaterial()
    {
        if (eyeRenderer != null)
        {
            Material[] m = eyeRenderer.sharedMaterials;
            m[eyeMaterialIndex] = closedEyesMaterial;
            eyeRenderer.sharedMaterials = m;
        }
    }
}
