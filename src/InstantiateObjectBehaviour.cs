/*
 * Runs as an elvinix behaviour: the short Initialize overload derives the active time from the
 * spawn count and cooldown, and UpdateBehaviour counts a timer down each step, spawning one prefab
 * with optional sound, particles, push and animation trigger whenever it reaches zero, until
 * instantiateCount spawns are done.
 */
using UnityEngine;

/// <summary>
/// Spawns instantiateCount copies of a prefab in front of the elvinix, one every instantiateCooldown
/// seconds.
/// </summary>
public class InstantiateObjectBehaviour : ElvinixBehaviour
{
    public GameObject instantiatePrefab;
    public int instantiateCount;
    public float instantiateCooldown;
    public AudioClip instantiateSound;
    public ParticleSystem instantiateParticles;
    public string instantiateAnimationTriggerName;
    public bool applyForceToSpawner;

    public float forwardOffset = 0.5f;

    private int instantiatedCount;
    private float instantiateTimer;

    private Animator animator;

    protected override bool RequireOtherElvinix { get { return false; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // Active time is count times cooldown, e.g. 3 spawns every 0.5 s gives 1.5 s.
        Initialize(elvinix, null, instantiateCount * instantiateCooldown);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        animator = me.GetComponentInChildren<Animator>();
        instantiateTimer = 0;
        instantiatedCount = 0;
    }

    protected override void UpdateBehaviour(float dt)
    {
        // The timer starts at 0, so the first spawn happens on the first update; adding the
        // cooldown below keeps the spacing steady even when a step overshoots.
        instantiateTimer -= dt;
        if (instantiatedCount < instantiateCount && instantiateTimer <= 0)
        {
            instantiateTimer += instantiateCooldown;
            InstantiateObject();
            DoInstantiateSound();
            DoInstantiateParticles();
            if (applyForceToSpawner)
            {
                // An explosion force of 5 with radius 1.5, centred at the spawn point, pushes the
                // elvinix away from what it spawns.
                me.GetComponent<Rigidbody>().AddExplosionForce(5, transform.position + transform.forward * forwardOffset, 1.5f);
            }
            // An empty trigger name skips the animation.
            if (animator != null && instantiateAnimationTriggerName.Length > 0)
            {
                animator.SetTrigger(instantiateAnimationTriggerName);
            }
            instantiatedCount++;
        }
    }

    public override void Abort()
    {
        base.Abort();
    }

    private void InstantiateObject()
    {
        Instantiate(instantiatePrefab, me.transform.position + transform.forward * forwardOffset, me.transform.rotation);
    }

    private void DoInstantiateSound()
    {
        if (instantiateSound != null)
        {
            AudioSource.PlayClipAtPoint(instantiateSound, me.transform.position);
        }
    }

    private void DoInstantiateParticles()
    {
        if (instantiateParticles != null)
        {
            // Passing true also plays the system's child particle systems.
            instantiateParticles.Play(true);
        }
    }
}
