using UnityEngine;

/// <summary>
/// Moves a free creature (Flying, Walking or Climbing) about inside its movement area: it heads for a
/// point picked with SampleRandom and picks the next one when it gets there, at speed times SpeedMod.
/// Creatures moving on the ground walk, the others fly; MovementState is that state, the one a reset
/// returns the creature to.
/// </summary>
public class ElvinixMovement : ElvinixStateBehaviour
{
    public float speed = 2;
    public float acceleration = 4;
    public float arriveDistance = 0.5f;

    private ElvinixMovementArea movementArea;
    private bool movingOnGround;
    private float speedMod = 1;

    private Vector3 target;
    private bool hasTarget;

    private ElvinixResetor resetor;

    public ElvinixMovementArea MovementArea
    {
        get { return movementArea; }
        set
        {
            movementArea = value;
            hasTarget = false;
        }
    }

    public bool MovingOnGround
    {
        set { movingOnGround = value; }
    }

    public float SpeedMod
    {
        get { return speedMod; }
        set { speedMod = value; }
    }

    public ElvinixStates MovementState
    {
        get { return movingOnGround ? ElvinixStates.Walking : ElvinixStates.Flying; }
    }

    private void Start()
    {
        resetor = GetComponent<ElvinixResetor>();

        // Runs before ElvinixControl hands its first state to the state behaviours, so a ground
        // creature starts out walking.
        GetComponent<ElvinixControl>().SetStateIfState(MovementState, ElvinixStates.Flying);
    }

    private void FixedUpdate()
    {
        if (Parent == null || !IsFree(ElvinixState))
        {
            return;
        }

        Rigidbody body = GetComponent<Rigidbody>();
        if (!hasTarget || Along(target - body.position).magnitude < arriveDistance)
        {
            hasTarget = movementArea != null;
            if (hasTarget)
            {
                target = movementArea.SampleRandom();
            }
        }

        // Without an area the creature comes to a stop where it is.
        Vector3 velocity = hasTarget ? Along(target - body.position).normalized * speed * speedMod : Vector3.zero;
        body.velocity = Vector3.MoveTowards(body.velocity, velocity, acceleration * Time.fixedDeltaTime);
    }

    /// <summary>
    /// The part of a direction the creature moves along: on the ground the height is left out.
    /// </summary>
    private Vector3 Along(Vector3 direction)
    {
        if (movingOnGround)
        {
            direction.y = 0;
        }
        return direction;
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        // A creature let free again picks a new point from where it is now.
        if (IsFree(newState))
        {
            hasTarget = false;
        }
        // Where it was last free is its home point, until a caller of SetReset picks another.
        else if (IsFree(oldState) && resetor != null)
        {
            resetor.SetReset(transform);
        }
    }

    private static bool IsFree(ElvinixStates state)
    {
        return state == ElvinixStates.Flying || state == ElvinixStates.Walking || state == ElvinixStates.Climbing;
    }
}
