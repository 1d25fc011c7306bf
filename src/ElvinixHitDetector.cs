/*
 * Each contact, and each FakeCollision, first plays a bounce clip whose volume grows with impact
 * speed. Only Flying, Climbing, Walking and Behaviour states can go on to a toss. A toss also
 * needs detection on, enough speed, the tag, a collider not on the ignore list, and, if a
 * behaviour controller exists, its approval through OnCollided. EnterBouncing keeps the reset
 * point when the parent is busy, then sets Tossed and applies the impact velocity with random
 * spin.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays bounce sounds on every impact and switches a moving creature to Tossed when it hits a
/// ElvinixBounce-tagged collider hard enough.
/// </summary>
[RequireComponent(typeof(ElvinixControl), typeof(ElvinixResetor))]
public class ElvinixHitDetector : ElvinixStateBehaviour
{
    [SerializeField]
    AudioClip[] bounceSounds;

    ElvinixResetor resetor;
    ElvinixBehaviourControl behaviourControl;

    [Range(0, 1), SerializeField]
    float bounceVolume = 1;

    [SerializeField]
    bool detectCollisions = true;
    [SerializeField]
    float minImpactVelocity = 5;
    [SerializeField]
    float impactRotationForce = 40;

    /// <summary>
    /// Filled by IgnoreCollision without duplicates and emptied by CollideWith.
    /// </summary>
    List<Collider> ignoreCollisionWith = new List<Collider>();

    public bool DetectCollisions { get { return detectCollisions; } set { detectCollisions = value; } }

    private void Start()
    {
        resetor = GetComponent<ElvinixResetor>();
        behaviourControl = GetComponent<ElvinixBehaviourControl>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        OnCollision(collision.collider, collision.relativeVelocity);
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
    }

    void OnCollision(Collider collider, Vector3 relativeVelocity)
    {
        float velocity = relativeVelocity.magnitude;
        // Volume reaches full at a speed of 15. For example, speed 6 gives 0.4, which is then
        // multiplied by bounceVolume.
        float volumeScale = Mathf.Clamp01(velocity / 15);
        PlayBounceSound(volumeScale);

        switch (ElvinixState)
        {
            case ElvinixStates.Flying:
            case ElvinixStates.Climbing:
            case ElvinixStates.Walking:
            case ElvinixStates.Behaviour:
                
                // Can only bounce on tagged objects
                if (collider != null && detectCollisions && velocity >= minImpactVelocity && collider.CompareTag("ElvinixBounce"))
                {
                    if (ignoreCollisionWith.Count == 0 || !ignoreCollisionWith.Contains(collider))
                    {
                        if (behaviourControl != null)
                        {
                            bool handled;
                            // When a behaviour controller is present, no bounce happens unless it
                            // reports the collision as handled.
                            behaviourControl.OnCollided(collider.gameObject, relativeVelocity, out handled);
                            if (handled)
                            {
                                EnterBouncing(relativeVelocity);
                            }
                        }
                        else
                        {
                            EnterBouncing(relativeVelocity);
                        }
                    }
                }
                break;
        }
    }

    void PlayBounceSound(float volume)
    {
        if (bounceSounds != null && bounceSounds.Length > 0)
        {
            // Random.Range with ints excludes the upper bound, so every clip has an equal chance.
            AudioClip selectedClip = (bounceSounds.Length > 1) ? bounceSounds[Random.Range(0, bounceSounds.Length)] : bounceSounds[0];

            AudioSource.PlayClipAtPoint(selectedClip, GetComponent<Rigidbody>().position, bounceVolume * volume);
        }
    }

    void EnterBouncing(Vector3 velocity)
    {
        // A busy creature keeps its earlier reset target.
        if (!Parent.IsBusy)
        {
            resetor.SetReset(transform);
        }

        Parent.SetState(ElvinixStates.Tossed);

        // The relative collision velocity is used as the new velocity, so harder impacts throw it
        // faster.
        GetComponent<Rigidbody>().velocity = velocity;
        GetComponent<Rigidbody>().angularVelocity = Random.insideUnitSphere * impactRotationForce;
    }

    public void IgnoreCollision(Collider collider)
    {
        if (!ignoreCollisionWith.Contains(collider))
        {
            ignoreCollisionWith.Add(collider);
        }
    }

    public void CollideWith(Collider collider)
    {
        // Removing a collider that isn't in the list has no effect.
        ignoreCollisionWith.Remove(collider);
    }

    /// <summary>
    /// Runs the collision logic without a real physics contact. A null elvinix means no collider, so
    /// only the sound plays.
    /// </summary>
    public void FakeCollision(ElvinixControl elvinix, Vector3 force)
    {
        OnCollision((elvinix != null) ? elvinix.GetComponent<Collider>() : null, force);
    }
}
