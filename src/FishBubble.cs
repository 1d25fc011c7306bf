/*
 * A bubble that is launched forward once at Start, jostled by a random force each frame, and
 * destroyed with optional sound and particles when interacted with, when it collides after a short
 * grace time, or when its lifetime runs out.
 */
using UnityEngine;

public class FishBubble : InteractableObject
{
    public float initialForwardVelocity = 10;
    public float popFromCollisionTime = 1;
    public float automaticallyPopTime = 15;
    public float randomForceAmount = 0.5f;
    public AudioClip popSound;
    public GameObject popParticleEffect;
    private float aliveTimer;

    public override bool OnBeginInteraction(Vector3 interactPos)
    {
        Pop();
        return true;
    }

    protected void Start()
    {
        aliveTimer = 0;
        // VelocityChange adds the speed directly, regardless of mass.
        GetComponent<Rigidbody>().AddForce(transform.forward * initialForwardVelocity, ForceMode.VelocityChange);
    }

    protected void Update()
    {
        aliveTimer += Time.deltaTime;
        if (aliveTimer >= automaticallyPopTime)
        {
            Pop();
        }

        // Random wobble of randomForceAmount every frame.
        GetComponent<Rigidbody>().AddForce(Random.onUnitSphere * randomForceAmount, ForceMode.Force);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Collisions in the first popFromCollisionTime seconds are ignored.
        if (aliveTimer >= popFromCollisionTime)
        {
            Pop();
        }
    }

    private void Pop()
    {
        // Destroy takes effect at the end of the frame, so transform is still readable below.
        Destroy(gameObject);

        if (popSound != null)
        {
            AudioSource.PlayClipAtPoint(popSound, transform.position);
        }

        if (popParticleEffect != null)
        {
            Instantiate(popParticleEffect, transform.position, popParticleEffect.transform.rotation);
        }
    }
}
