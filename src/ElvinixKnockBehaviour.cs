/*
 * Drives a creature at a randomly chosen partner by adding acceleration toward it each update, so
 * that it rams the partner. With knockEachOther, the partner gets the same behaviour aimed back
 * and both rely on real collisions. Otherwise a collision with a creature fakes a stronger hit on
 * that creature.
 */
using UnityEngine;


public class ElvinixKnockBehaviour : ElvinixBehaviour {

    private const float Acceleration = 35f;
    private const float RotationSpeed = 200;

    /// <summary>
    /// if true, it knock the other Elvinix by collision
    /// </summary>
    public bool knockEachOther;

    private bool fakeCollisionOnOther = true;
    
    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        var target = ElvinixUtility.Random(nemies);
        Initialize(elvinix, target, activeTime);
        // Set again on every own start, as an earlier mutual knock may have cleared it.
        fakeCollisionOnOther = true;

        if (knockEachOther) {
            fakeCollisionOnOther = false;
            var otherKnock = target.gameObject.GetComponentInChildren<ElvinixKnockBehaviour>();
            if (otherKnock == null) {
                otherKnock = target.ChildTransform.gameObject.AddComponent<ElvinixKnockBehaviour>();
            }
            otherKnock.Initialize(target, elvinix, activeTime);
            // Both sides clear the flag, so neither fakes hits during a mutual knock.
            otherKnock.fakeCollisionOnOther = false;
        }
    }

    protected override void UpdateBehaviour(float dt)
    {
        var diff = (other.transform.position - me.transform.position);
        diff.Normalize();

        var destRotation = Quaternion.LookRotation(diff);

        // Velocity toward the partner grows by 35 units per second every second and is not capped
        // here.
        rigidbody.velocity += diff * Acceleration * dt;
        rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, destRotation, RotationSpeed * dt));
        rigidbody.angularVelocity = Vector3.zero;

    }

    public override bool OnCollidedWith(ElvinixControl elvinix, Vector3 relativeVelocity)
    {
        if (!knockEachOther && fakeCollisionOnOther) {
            // The faked hit uses five times the relative velocity of the collision.
            elvinix.FakeCollision(me, relativeVelocity * 5);
            return false;
        }
        return true;
    }
}
