/*
 * Shifts a visual child, either offsetTransform from ElvinixOffsetSettings or a child named
 * "elvinix", relative to the body, and moves the sphere collider's center for each state. Update
 * eases the child toward a per-state offset from its starting local position. ForceTranslate jumps
 * straight there for some states. OnStateChanged sets the collider center and toggles GroundMover
 * physics. OverrideBounceOnCollision swaps in the bouncedOn radius and center, and restores them
 * by replaying OnStateChanged.
 */
using Movement.Components;
using UnityEngine;

public class ElvinixOffset : ElvinixStateBehaviour
{
    /// <summary>
    /// Null when the collider isn't a SphereCollider; every collider change is then skipped.
    /// </summary>
    SphereCollider sphereCollider;
    ElvinixOffsetSettings offsetSettings;
    Transform elvinixTransform;

    GroundMover groundMover;
    ElvinixBehaviourControl behaviourControl;

    /// <summary>
    /// Radius restored when the bounce override ends; it is 1 when there is no sphere collider.
    /// </summary>
    float elvinixDefaultColliderRadius;
    /// <summary>
    /// Current override flag; repeated calls with the same value return early.
    /// </summary>
    bool overrideBounceOnCollision;

    public float offsetSpeed = 1;

    /// <summary>
    /// Local position of the visual child at Start; every offset is added to this base.
    /// </summary>
    Vector3 elvinixTransformDefPos = Vector3.zero;

    private void Start()
    {
        sphereCollider = GetComponent<Collider>() as SphereCollider;
        offsetSettings = GetComponentInChildren<ElvinixOffsetSettings>();

        groundMover = GetComponent<GroundMover>();
        behaviourControl = GetComponent<ElvinixBehaviourControl>();

        // Get elvinix transform
        if(offsetSettings != null && offsetSettings.offsetTransform != null)
        {
            elvinixTransform = offsetSettings.offsetTransform;
        }
        else
        {
            // Without an explicit offset transform, a child named "elvinix" is looked up at most two
            // levels deep.
            elvinixTransform = transform.Search("elvinix", 1);
        }
        
        if (elvinixTransform != null)
            elvinixTransformDefPos = elvinixTransform.localPosition;

        // Get initial collider radius
        if (sphereCollider != null)
        {
            elvinixDefaultColliderRadius = sphereCollider.radius;
        }
        else
        {
            elvinixDefaultColliderRadius = 1;
        }
    }

    private void Update()
    {
        // Both are required; without settings the child is never moved by Update.
        if (elvinixTransform != null && offsetSettings != null)
        {
            Vector3 targetPos = Vector3.zero;

            switch (ElvinixState)
            {
                case ElvinixStates.Flying:
                case ElvinixStates.Collecting:
                case ElvinixStates.Reseting:
                case ElvinixStates.Despawning:
                    targetPos = elvinixTransformDefPos;
                    break;

                case ElvinixStates.Behaviour:
                    if (behaviourControl != null && behaviourControl.IsWalkingBehaviour)
                    {
                        // Walking behaviours get the same lift as Walking, and other behaviours
                        // use the base position.
                        targetPos = elvinixTransformDefPos + new Vector3(0, offsetSettings.groundMoveOffset, 0);
                    }
                    else
                    {
                        targetPos = elvinixTransformDefPos;
                    }
                    break;

                case ElvinixStates.Dragged:
                    targetPos = elvinixTransformDefPos + new Vector3(0, offsetSettings.draggedMoveOffset, 0);
                    break;

                case ElvinixStates.Tossed:
                    targetPos = elvinixTransformDefPos + new Vector3(0, offsetSettings.tossedMoveOffset, 0);
                    break;

                case ElvinixStates.Walking:
                    targetPos = elvinixTransformDefPos + new Vector3(0, offsetSettings.groundMoveOffset, 0);
                    break;

                case ElvinixStates.Climbing:
                    // Climbing offsets along negative local z instead of y.
                    targetPos = elvinixTransformDefPos + new Vector3(0, 0, -offsetSettings.climbMoveOffset);
                    break;

                case ElvinixStates.Holding:
                    // Holding leaves the child where it is, freezing the offset for as long as the
                    // creature is held.
                    return;

                default:
                    targetPos = elvinixTransformDefPos;
                    break;
            }

            // The step is capped at offsetSpeed * deltaTime. With offsetSpeed 1 at 60 fps, a
            // 1-unit ground offset takes about a second.
            elvinixTransform.localPosition = Vector3.MoveTowards(elvinixTransform.localPosition, targetPos, offsetSpeed * Time.deltaTime);
        }
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        switch (newState)
        {
            case ElvinixStates.Walking:
                if (sphereCollider != null)
                {
                    // Without settings the center falls back to zero.
                    sphereCollider.center = (offsetSettings != null) ? new Vector3(0, offsetSettings.groundCollisionOffset, 0) : Vector3.zero;
                }
                break;

            case ElvinixStates.Climbing:
                if (sphereCollider != null)
                {
                    sphereCollider.center = (offsetSettings != null) ? new Vector3(0, 0, -offsetSettings.climbCollisionOffset) : Vector3.zero;
                }
                break;

            case ElvinixStates.Behaviour:
                if (sphereCollider != null)
                {
                    if (behaviourControl != null && behaviourControl.IsWalkingBehaviour)
                    {
                        sphereCollider.center = (offsetSettings != null) ? new Vector3(0, offsetSettings.groundCollisionOffset, 0) : Vector3.zero;
                    }
                    else
                    {
                        sphereCollider.center = Vector3.zero;
                    }
                }
                break;

            // Holding keeps whatever center the previous state set.
            case ElvinixStates.Holding:
                break;

            default:
                if (sphereCollider != null)
                {
                    sphereCollider.center = Vector3.zero;
                }
                break;
        }

        // Recalculate ground
        if (groundMover != null && groundMover.UsePhysics)
        {
            // Done after the center changes, and only when physics was already on.
            groundMover.UsePhysics = false;
            groundMover.UsePhysics = true;
        }
    }

    /// <summary>
    /// Snaps without easing. States not listed, such as Behaviour, Collecting, Reseting, Despawning
    /// and Holding, leave the child where it is.
    /// </summary>
    public void ForceTranslate()
    {
        if (elvinixTransform != null && offsetSettings != null)
        {
            switch (ElvinixState)
            {
                case ElvinixStates.Flying:
                    elvinixTransform.localPosition = elvinixTransformDefPos;
                    break;

                case ElvinixStates.Dragged:
                    elvinixTransform.localPosition = elvinixTransformDefPos + new Vector3(0, offsetSettings.draggedMoveOffset, 0);
                    break;

                case ElvinixStates.Tossed:
                    elvinixTransform.localPosition = elvinixTransformDefPos + new Vector3(0, offsetSettings.tossedMoveOffset, 0);
                    break;

                case ElvinixStates.Walking:
                    elvinixTransform.localPosition = elvinixTransformDefPos + new Vector3(0, offsetSettings.groundMoveOffset, 0);
                    break;

                case ElvinixStates.Climbing:
                    elvinixTransform.localPosition = elvinixTransformDefPos + new Vector3(0, 0, -offsetSettings.climbMoveOffset);
                    break;
            }
        }
    }

    public void OverrideBounceOnCollision(bool enabled)
    {
        if (overrideBounceOnCollision == enabled)
            return;

        overrideBounceOnCollision = enabled;

        if (enabled)
        {
            if (sphereCollider != null && offsetSettings != null && offsetSettings.bouncedOn != null)
            {
                // Applied whenever bouncedOn exists; its enabled field isn't read here.
                sphereCollider.radius = offsetSettings.bouncedOn.collisionRadius;
                sphereCollider.center = offsetSettings.bouncedOn.collisionOffset;
            }
        }
        else
        {
            if (sphereCollider != null)
            {
                sphereCollider.radius = elvinixDefaultColliderRadius;
            }

            // The center is restored by replaying the current state. OnStateChanged ignores
            // oldState, so Tossed has no effect beyond meeting the signature; this also
            // re-triggers the ground refresh.
            OnStateChanged(ElvinixState, ElvinixStates.Tossed);
        }
    }
}
