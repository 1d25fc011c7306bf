/*
 * Makes a creature chase a randomly chosen partner along the ground. It first walks through each
 * object tagged HuntWaypoint that lay within 15 units of it at start, in the order they were
 * found. It then runs at the partner and calls CaughtOther the first time it gets close. The
 * partner may be given a flee behaviour aimed back at the hunter. Speed ramps up by
 * huntAcceleration per second to huntSpeed, each target point is dropped onto the ground by a
 * downward raycast, and collisions between the pair are turned off for the run and restored in
 * Abort.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElvinixHuntOnGroundBehaviour : ElvinixBehaviour
{
    public enum OtherElvinixState
    {
        Nothing,
        Flee,
        RandomFlee
    }

    protected const float MinHuntDistance = 0.5f;

    protected const float RotationSpeed = 200;

    protected const float CatchDistance = 1.5f;

    protected const float WaypointDistance = 0.2f;

    private const float MaxRangeAway = 15.0f;

    public float huntSpeed = 3f;

    public float huntAcceleration = 3f;

    public float raycastDistance = 20f;

    public LayerMask groundLayers = -1;

    public OtherElvinixState otherFleeState = OtherElvinixState.RandomFlee;

    protected ElvinixBehaviour otherFleeing;

    protected bool alreadyCaught;

    private float velocity = 0;

    private int currentWaypoint = 0;

    private Transform[] waypoints;

    public override bool IsOnGround { get { return true; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        var target = ElvinixUtility.Random(nemies);
        Initialize(elvinix, target, activeTime);

        otherFleeing = null;
        // The chosen state decides which flee component the partner reuses or gets added; Nothing
        // leaves the partner alone.
        switch (otherFleeState)
        {
            case OtherElvinixState.Flee:
                otherFleeing = target.gameObject.GetComponent<ElvinixFleeBehaviour>();
                if (otherFleeing == null)
                {
                    otherFleeing = target.gameObject.AddComponent<ElvinixFleeBehaviour>();
                }
                break;
            case OtherElvinixState.RandomFlee:
                otherFleeing = target.gameObject.GetComponent<ElvinixRandomFleeBehaviour>();
                if (otherFleeing == null)
                {
                    otherFleeing = target.gameObject.AddComponent<ElvinixRandomFleeBehaviour>();
                }
                break;
            default:
                break;
        }

        // The partner flees from this hunter for the same activeTime as the hunt.
        if (otherFleeing != null) otherFleeing.Initialize(target, elvinix, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        alreadyCaught = false;
        velocity = 0;
        currentWaypoint = 0;

        me.IgnoreCollision(other);
        other.IgnoreCollision(me);

        var list = new List<Transform>();
        var tagObjects = GameObject.FindGameObjectsWithTag("HuntWaypoint");
        for(int i = 0; i < tagObjects.Length; i++)
        {
            // The comparison is squared: 15 squared is 225, so a waypoint at distance 14 (196) is
            // kept and one at distance 16 (256) is not.
            if((tagObjects[i].transform.position - me.transform.position).sqrMagnitude <= MaxRangeAway * MaxRangeAway)
            {
                list.Add(tagObjects[i].transform);
            }
        }
        waypoints = list.ToArray();
    }

    public override void Abort()
    {
        me.CollideWith(other);
        other.CollideWith(me);
        alreadyCaught = false;

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        // With the defaults huntAcceleration 3 and huntSpeed 3, full speed is reached after one
        // second.
        velocity += huntAcceleration * dt;
        if(velocity > huntSpeed)  velocity = huntSpeed;
        if(currentWaypoint < waypoints.Length)
        {
            // A waypoint counts as reached within 0.2 of it, with no offset.
            if(MoveTo(waypoints[currentWaypoint].position, WaypointDistance, 0, dt))
            {
                currentWaypoint++;
            }
        }
        else
        {
            // The chase aims 0.5 short of the partner and counts as a catch within 1.5 of that
            // point. alreadyCaught limits CaughtOther to once per run, while the chase goes on.
            if(MoveTo(other.transform.position, CatchDistance, MinHuntDistance, dt))
            {
                if(!alreadyCaught)
                {
                    CaughtOther();
                    alreadyCaught = true;
                }
            }
        }

        
    }

    private bool MoveTo(Vector3 destination, float destRange, float offsetRange, float dt)
    {
        var diff = (destination - me.transform.position);
        // Height is dropped so the facing stays level and the offset is horizontal.
        diff.y = 0;
        var magnitude = diff.magnitude;
        var dir = magnitude != 0 ? (diff / magnitude) : diff;

        var destPosition = destination - dir * offsetRange;
        destPosition = GetGroundPosition(destPosition);
        var destRotation = Quaternion.LookRotation(dir);

        rigidbody.MovePosition(Vector3.MoveTowards(rigidbody.position, destPosition, velocity * dt));
        rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, destRotation, RotationSpeed * dt));
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.velocity = Vector3.zero;

        // Compares the squared distance to the ground-projected point with destRange squared.
        magnitude = (destPosition - rigidbody.position).sqrMagnitude;
        return magnitude <= destRange * destRange;

    }

    private Vector3 GetGroundPosition(Vector3 position)
    {
        // Casts down from half of raycastDistance above the point over the full distance, so with
        // the default 20, ground up to 10 units above or below is found. With no hit, the point is
        // used unchanged.
        var source = position + new Vector3(0, raycastDistance * 0.5f, 0);
        RaycastHit rayhit;
        if(Physics.Raycast(source, Vector3.down, out rayhit, raycastDistance, groundLayers))
        {
            return rayhit.point;
        }
        return position;
    }

    protected virtual void CaughtOther()
    {

    }

    
}
