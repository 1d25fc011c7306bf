/*
 * Moves an elvinix on its own, steering its transform from target to target at up to FleeMaxSpeed.
 * Targets are random samples from FleeArea-tagged ElvinixMovementArea objects within MaxRangeAway
 * of the start. If there are none, it uses the elvinix's own movement area, or else its current
 * position. When othersHunt is set, Initialize also gives every nemy an ElvinixHuntBehaviour,
 * forming a chain that ends at the fleeing elvinix. Setting Stop makes it slow down while it keeps
 * moving and turning along its velocity.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElvinixRandomFleeBehaviour : ElvinixBehaviour
{
    private const float FleeSpeed = 5.0f;
    private const float FleeMaxSpeed = 8.0f;
    private const float FleeAcceleration = 10.0f;
    private const float FleeDeacceleration = 10.0f;
    private const float FleeRotationSpeed = 200.0f;
    private const float MaxRangeAway = 15.0f;

    public bool othersHunt;
    private ElvinixMovement elvinixMovement;
    [HideInInspector]
    public bool Stop;

    Vector3 currentVelocity = Vector3.zero;
    Vector3 currentFleeTarget = Vector3.zero;
    List<ElvinixMovementArea> fleeAreas = new List<ElvinixMovementArea>();

    protected override bool RequireOtherElvinix { get { return othersHunt; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // Picks a random partner, needed when othersHunt makes RequireOtherElvinix true.
        ElvinixControl other = ElvinixUtility.Random<ElvinixControl>(nemies);
        Initialize(elvinix, other, activeTime);

        if (othersHunt)
        {
            // Example with three nemies: nemy 0 hunts the fleeing elvinix, nemy 1 hunts nemy 0,
            // and nemy 2 hunts nemy 1.
            for (int i = 0; i < nemies.Length; i++)
            {
                ElvinixHuntBehaviour huntBehaviour = nemies[i].ChildTransform.GetComponent<ElvinixHuntBehaviour>();
                if (huntBehaviour == null)
                {
                    huntBehaviour = nemies[i].ChildTransform.gameObject.AddComponent<ElvinixHuntBehaviour>();
                }

                // Each hunter chases the one before it in the array; the first chases the fleeing
                // elvinix.
                huntBehaviour.Initialize(nemies[i], i == 0 ? elvinix : nemies[i - 1], activeTime);
            }
        }
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        // Clearing the list first stops areas from an earlier Initialize from piling up.
        fleeAreas.Clear();
        Stop = false;

        elvinixMovement = me.GetComponent<ElvinixMovement>();

        // Get all flee areas
        GameObject[] areas = GameObject.FindGameObjectsWithTag("FleeArea");
        for (int i = 0; i < areas.Length; i++)
        {
            ElvinixMovementArea movementArea = areas[i].GetComponent<ElvinixMovementArea>();
            if (movementArea != null)
            {
                Vector3 diff = movementArea.transform.position - me.transform.position;
                // Squared distances are compared, 225 for the 15-unit range, which avoids a square
                // root.
                if (diff.sqrMagnitude <= MaxRangeAway * MaxRangeAway)
                {
                    fleeAreas.Add(movementArea);
                }
            }
        }

        // A first target is chosen at once, so the first update already has somewhere to go.
        currentFleeTarget = FindNewTarget();
    }

    protected override void UpdateBehaviour(float dt)
    {
        // Decide flee action
        Vector3 currentPosition = me.transform.position;
        Vector3 diffToTarget = currentFleeTarget - currentPosition;
        float sqrDistToTarget = diffToTarget.sqrMagnitude;
        if (!Stop)
        {
            // Within 0.05 units, or within this frame's step, the target counts as reached and a
            // new one is chosen at once.
            if (sqrDistToTarget <= Mathf.Max(0.05f * 0.05f, (currentVelocity * Time.deltaTime).sqrMagnitude))
            {
                // While the next target is picked, speed drops by FleeDeacceleration per second,
                // but only while it is above 0.1.
                if (currentVelocity.magnitude > 0.1f)
                {
                    currentVelocity -= currentVelocity.normalized * FleeDeacceleration * Time.deltaTime;
                }
                currentFleeTarget = FindNewTarget();
            }
            else
            {
                // Turns the velocity toward full speed straight at the target, by at most
                // FleeAcceleration per second, so sideways speed is taken off too and it does not
                // circle the target; capped at FleeMaxSpeed.
                if (currentVelocity.sqrMagnitude <= FleeMaxSpeed * FleeMaxSpeed + 0.001f)
                {
                    currentVelocity = Vector3.MoveTowards(currentVelocity, diffToTarget.normalized * FleeMaxSpeed, FleeAcceleration * Time.deltaTime);
                    currentVelocity = Vector3.ClampMagnitude(currentVelocity, FleeMaxSpeed);
                }
                else if (currentVelocity.sqrMagnitude > FleeMaxSpeed * FleeMaxSpeed)
                {
                    // Runs when speed is above the cap by more than the small tolerance. For
                    // example, 8.05 units/s with dt 0.02 loses 0.2 to reach 7.85, which is below
                    // 8, so it is set back to exactly 8.
                    currentVelocity -= currentVelocity.normalized * FleeDeacceleration * Time.deltaTime;
                    if (currentVelocity.sqrMagnitude < FleeMaxSpeed * FleeMaxSpeed)
                    {
                        currentVelocity = currentVelocity.normalized * FleeMaxSpeed;
                    }
                }
            }
        }
        else
        {
            // With Stop set, no new target is chosen. Speed falls by FleeDeacceleration per second
            // until it is 0.1 or less, and that velocity is then kept.
            if (currentVelocity.magnitude > 0.1f)
            {
                currentVelocity -= currentVelocity.normalized * FleeDeacceleration * Time.deltaTime;
            }
        }

        // Rotate towards movement direction and move
        Quaternion targetRotation = Quaternion.LookRotation(currentVelocity.normalized);
        // Turns at most 100 degrees per second toward the velocity direction.
        me.transform.rotation = Quaternion.RotateTowards(me.transform.rotation, targetRotation, 100.0f * dt);

        // Position is changed on the transform directly and the rigidbody velocities are zeroed,
        // so physics adds no motion of its own.
        me.transform.position += currentVelocity * Time.deltaTime;
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.velocity = Vector3.zero;
    }

    public override bool OnCollidedWith(ElvinixControl elvinix, Vector3 relativeVelocity)
    {
        // Returns false for every collision, whatever the other elvinix is.
        return false;
    }

    private Vector3 FindNewTarget()
    {
        Vector3 result = Vector3.zero;
        // Prefers a nearby flee area, then the elvinix's own movement area, then stays in place.
        ElvinixMovementArea randomArea = ElvinixUtility.Random<ElvinixMovementArea>(fleeAreas);

        if (randomArea != null)
        {
            result = randomArea.SampleRandom();
        }
        else if (elvinixMovement != null && elvinixMovement.MovementArea != null)
        {
            result = elvinixMovement.MovementArea.SampleRandom();
        }
        else
        {
            result = me.transform.position;
        }

        return result;
    }
}
