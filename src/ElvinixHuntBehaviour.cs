using UnityEngine;

/// <summary>
/// This behaviour is used to hunt another Elvinix. 
/// With the other elvinix fleeing behaviour, it makes a game of hunting...
/// </summary>
public class ElvinixHuntBehaviour : ElvinixBehaviour {

    public enum OtherElvinixState {
        /// <summary>
        /// lass das Elvinix nichts machen
        /// </summary>
        Nothing,
        /// <summary>
        /// Das andere Elvinix verhält sich so wie beim FleeBehaviour scripts .. flieht vor einem Objekt
        /// Der Unterschied hier aber zum FleeBehaviour, das es hierbei vor dem Elvinix flieht, welches jagt.
        /// </summary>
        Flee,
        RandomFlee
    }

    private const float MinHuntDistance = 0.5f;
    private const float RotationSpeed = 200;
    private const float HuntSmoothTime = .5f;
    private const float CaughtDistance = 1.5f;

    /// <summary>
    /// When caught the prey, then this behaviours will be started instead. 
    /// Note: abort, will not called for such behaviours
    /// </summary>
    public ElvinixBehaviour[] behavioursWhenCloseing;

    /// <summary>
    /// der andere Charakterr verhält sich nichtmehr normal..sondern versucht zu fliehen
    /// </summary>
    public OtherElvinixState otherFleeState = OtherElvinixState.RandomFlee;

    /// <summary>
    /// Shows the elvinix trail for this character
    /// </summary>
    public bool elvinixTrailActive;

    public bool ignoreCollision = true;

    private bool alreadyCaught;
    protected ElvinixBehaviour otherFleeing;

    private Vector3 smoothVel = Vector3.zero;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // ElvinixUtility.Random may return null for an empty list, and target is dereferenced below
        // without a check.
        var target = ElvinixUtility.Random(nemies);
        // activeTime is the serialized field value here; the prey's flee behaviour receives the
        // same duration.
        Initialize(elvinix, target, activeTime);

        otherFleeing = null;
        switch (otherFleeState) {
            case OtherElvinixState.Flee:
                // A flee component is added to the prey when it has none, and stays on it after
                // the hunt ends.
                otherFleeing = target.gameObject.GetComponent<ElvinixFleeBehaviour>();
                if(otherFleeing == null) {
                    otherFleeing = target.gameObject.AddComponent<ElvinixFleeBehaviour>();
                }
                break;
            case OtherElvinixState.RandomFlee:
                otherFleeing = target.gameObject.GetComponent<ElvinixRandomFleeBehaviour>();
                if (otherFleeing == null) {
                    otherFleeing = target.gameObject.AddComponent<ElvinixRandomFleeBehaviour>();
                }
                break;
            default:
                break;
        }

        if(otherFleeing != null) otherFleeing.Initialize(target, elvinix, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        me.ElvinixTrail(elvinixTrailActive);
        alreadyCaught = false;

        smoothVel = Vector3.zero;

        if(ignoreCollision) {
            // Collisions are ignored in both directions and restored in Abort, so the hunter can
            // close in without bumping the prey away.
            me.IgnoreCollision(other);
            other.IgnoreCollision(me);
        }
    }

    public override void Abort()
    {
        me.ElvinixTrail(false);
        if (ignoreCollision) {
            me.CollideWith(other);
            other.CollideWith(me);
        }

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        var diff = (other.transform.position - me.transform.position);
        var magnitude = diff.magnitude;
        // When both creatures share a position the direction stays zero instead of dividing by
        // zero.
        var dir = magnitude != 0 ? (diff / magnitude) : diff;

        if(!alreadyCaught) {
            // Catching fires only once per run; after that the hunter keeps following (unless an
            // active catch behaviour replaced it) but does not trigger the catch again.
            if ((other.transform.position - me.transform.position).sqrMagnitude <= CaughtDistance * CaughtDistance) {
                CatchedOther();
                alreadyCaught = true;

                if (behavioursWhenCloseing != null) {
                    ElvinixControl hunter = me, prey = other;
                    for (int i = 0; i < behavioursWhenCloseing.Length; i++) {
                        // Catch behaviours are started with the prey as their only partner; as
                        // documented above, this behaviour does not abort them. An active one
                        // replaces this behaviour, which is aborted then.
                        behavioursWhenCloseing[i].Initialize(hunter, new ElvinixControl[] { prey });
                    }
                    if (me == null) {
                        return;
                    }
                }
            }
        }


        // The hunter aims at a point MinHuntDistance short of the prey on the line between them,
        // so it never overlaps the prey.
        var destPosition = other.transform.position - dir * (MinHuntDistance);
        var destRotation = Quaternion.LookRotation(dir);

        rigidbody.angularVelocity = Vector3.zero;
        // Physics velocities are cleared every frame so only the smoothed MovePosition drives the
        // hunter.
        rigidbody.velocity = Vector3.zero;
        rigidbody.MovePosition(Vector3.SmoothDamp(rigidbody.position, destPosition, ref smoothVel, HuntSmoothTime));
        rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, destRotation, RotationSpeed * dt));
    }

    protected virtual void CatchedOther()
    {

    }
}
