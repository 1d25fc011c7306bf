/*
 * Starts the drag particle effect on drag, snap and NFC scan events, and stops it on idle and at
 * Awake. Each method does nothing when no effect is assigned.
 */
using UnityEngine;

public class ElvinixParticleController : MonoBehaviour
{
    public ParticleSystem dragParticleEffect;

    private void Awake()
    {
        if (dragParticleEffect != null)
            dragParticleEffect.Stop();
    }

    private void Update()
    {

    }

    public void OnDragged()
    {
        if (dragParticleEffect != null)
            dragParticleEffect.Play();
    }

    public void OnIdle()
    {
        if (dragParticleEffect != null)
            dragParticleEffect.Stop();
    }

    public void OnElvinixSnapped()
    {
        if (dragParticleEffect != null)
            dragParticleEffect.Play();
    }

    public void OnNFCScanned()
    {
        if (dragParticleEffect != null)
            dragParticleEffect.Play();
    }
}
