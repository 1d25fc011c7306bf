/*
 * Steers the body back to a stored reset position while the creature is in Reseting.
 * OnStateChanged enables the component on entering Reseting and records the starting distance, and
 * disables it on leaving; SetReset only stores the target. FixedUpdate speeds up toward the target
 * under a distance-based speed cap. Within desiredDistance it restores scale and hands the parent
 * back to its movement state. Update grows scale back toward one and turns off collision detection
 * after maxResetTime.
 */
using UnityEngine;
using Movement.Components;

[RequireComponent(typeof(ElvinixControl))]
public class ElvinixResetor : ElvinixStateBehaviour
{
    /// <summary>
    /// Planar distance replaces full distance only when the ignored axis accounts for less than
    /// 1.5. For example, full 5 and planar 4 gives 4 &gt; 3.5, so 4 is used; planar 3 keeps 5.
    /// </summary>
    const float Reset2DMaxDistDiff = 1.5f;

    public float acceleration = 10;
    public float maxSpeed = 10;
    public float brakeForce = 1;
    public float desiredDistance = 2;
    public float maxResetTime = 5;

    Vector3 startPosition = Vector3.zero;
    Vector3 resetPosition = Vector3.zero;

    float startDist = 0;

    float resetTimer = 0;

    bool isTryingToRecover = false;

    ElvinixMovement movement = null;

    private void Start()
    {
        movement = GetComponent<ElvinixMovement>();

        // Off until Reseting begins, so Update and FixedUpdate don't run in other states.
        enabled = false;
    }

    private void Update()
    {
        // Scale back
        ChildTransform.localScale = Vector3.MoveTowards(ChildTransform.localScale, Vector3.one, 1 * Time.deltaTime);

        if(!isTryingToRecover)
        {
            // Check if reset has taken long time
            resetTimer += Time.deltaTime;
            if (resetTimer > maxResetTime)
            {
                isTryingToRecover = true;

                // Collisions stay off until Reseting ends, when OnStateChanged turns them back on.
                GetComponent<Rigidbody>().detectCollisions = false;
            }
        }
    }

    private void FixedUpdate()
    {
        // Have no control over resetor, why so ever
        if (ElvinixState != ElvinixStates.Reseting)
            return;

        // Disable angular velocity
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        // Calculate goal
        Vector3 diff = resetPosition - GetComponent<Rigidbody>().position;
        Vector3 diffNorm = diff;

        float distance = diffNorm.magnitude;
        if (distance > 0)
        {
            // Unit direction toward the target; it stays zero when already at the target.
            diffNorm /= distance; // Normalize
        }

        Vector3 targetDiff = diff;
        float targetDistance = distance;

        // Without a movement component the creature is treated as Flying and the full 3D distance
        // is used.
        var movementState = (movement != null) ? movement.MovementState : ElvinixStates.Flying;
        switch (movementState)
        {
            case ElvinixStates.Walking:
                // Ignore height
                targetDiff.y = 0;
                float planeDistance = targetDiff.magnitude;
                if (planeDistance > targetDistance - Reset2DMaxDistDiff)
                {
                    targetDistance = planeDistance;
                }
                break;

            case ElvinixStates.Climbing:
                // Ignore depth
                var movementArea = (movement != null) ? movement.MovementArea : null;
                if (movementArea != null)
                {
                    // Depth is removed by the movement area; steering below still uses the full 3D
                    // direction.
                    targetDiff = movementArea.VecRemoveDepth(targetDiff);

                    float depthDistance = targetDiff.magnitude;
                    if (depthDistance > targetDistance - Reset2DMaxDistDiff)
                    {
                        targetDistance = depthDistance;
                    }
                }
                break;
        }

        // Handle distance instead of target pos
        if (targetDistance > desiredDistance)
        {
            // Brake by distance
            float brakeSpeed = Mathf.Clamp(targetDistance / brakeForce, 0.1f, maxSpeed);

            // Move towards next pos
            Vector3 accelerateVelocity = GetComponent<Rigidbody>().velocity + diffNorm * acceleration * Time.fixedDeltaTime;

            float accelerateVelocityNorm = accelerateVelocity.magnitude;
            if (accelerateVelocityNorm > brakeSpeed)
            {
                accelerateVelocity = (accelerateVelocity / accelerateVelocityNorm) * brakeSpeed;
            }

            GetComponent<Rigidbody>().velocity = accelerateVelocity;

            // Scale out
            Vector3 scaleFactor = Vector3.one * (1.0f - Mathf.Clamp01((targetDistance - desiredDistance) / startDist));
            // Acts as a floor: a smaller child scale is raised to the factor.
            if (ChildTransform.localScale.x < scaleFactor.x)
            {
                ChildTransform.localScale = scaleFactor;
            }
        }
        else
        {
            // Reset scale
            ChildTransform.localScale = Vector3.one;

            // Stop resetor
            ReturnToMovement();
        }
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        if (newState == ElvinixStates.Reseting)
        {
            // Enable resetor
            enabled = true;

            // Start from actual position
            startPosition = transform.position;
            // desiredDistance is subtracted so the scale factor reaches 1 exactly at arrival.
            // resetPosition must already be set, so SetReset has to come before entering Reseting.
            startDist = Vector3.Distance(startPosition, resetPosition) - desiredDistance;

            // Reset timer
            resetTimer = 0;

            // Reset triggers
            isTryingToRecover = false;
        }
        else if (oldState == ElvinixStates.Reseting)
        {
            // Disable resetor
            enabled = false;

            // Collisions are turned back on only when the recovery path turned them off.
            if (isTryingToRecover)
            {
                GetComponent<Rigidbody>().detectCollisions = true;
            }
        }
    }

    /// <summary>
    /// The parent returns to the movement component's state, or to Flying when there is none.
    /// </summary>
    void ReturnToMovement()
    {
        var movementState = (movement != null) ? movement.MovementState : ElvinixStates.Flying;
        Parent.SetState(movementState);
    }

    /// <summary>
    /// Stores the position at call time; later moves of the transform don't update the target.
    /// </summary>
    public void SetReset(Transform transform)
    {
        SetReset(transform.position);
    }

    public void SetReset(Vector3 position)
    {
        resetPosition = position;
    }
}
