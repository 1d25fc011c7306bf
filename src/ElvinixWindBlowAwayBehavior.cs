/*
 * Physics-driven behaviour that pushes the elvinix's rigidbody by windVector on each update. It
 * turns elvinix physics on in Initialize and off in Abort.
 */
using UnityEngine;

public class ElvinixWindBlowAwayBehavior : ElvinixBehaviour
{
	public Vector3 windVector = Vector3.zero;

    bool requireOther = true;
    protected override bool RequireOtherElvinix => requireOther;

    protected override bool UsePhysics => true;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // When started on its own this behaviour needs no other elvinix.
        requireOther = false;

        // When started on its own it runs for 5 seconds.
        Initialize(elvinix, null, 5f);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        this.me.PhysicsActive = true;
    }

    protected override void UpdateBehaviour(float dt)
    {
        // windVector is set by the caller after Initialize; while it stays at zero, nothing is
        // pushed.
        me.GetComponent<Rigidbody>().AddForce(windVector * dt);
    }

    public override void Abort()
    {
        this.me.PhysicsActive = false;
        base.Abort();
    }
}
