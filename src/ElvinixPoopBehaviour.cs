/*
 * Makes an elvinix drop one poop prefab after poopTime seconds while it stays held to the ground
 * below it. Initialize resets the countdown. If poopAnimAtInit is set, Initialize fires the
 * animator trigger at once; otherwise PerformPoop fires it when the poop drops. UpdateBehaviour
 * runs the countdown and calls PerformPoop once per Initialize. Every frame it also eases the
 * rigidbody toward the raycast ground point raised by distFromGround. The spawned poop gets
 * FallWithGravity with the same raycast settings and a DestroyMeAfterTime of 60 seconds.
 */
using UnityEngine;

public class ElvinixPoopBehaviour : ElvinixBehaviour
{
    private const float FallbackLifetime = 60.0f;
    private const float SmoothTime = 0.5f;

    public float poopTime;
    public GameObject poopPrefab;
    public Transform poopOrigin;
    public float distFromGround;
    public bool poopAnimAtInit;
    public bool movingOnGround = true;
    public float raycastDistance = 20.0f;
    public LayerMask groundLayers = -1;
    public string poopTriggerName = "CustomTrigger";

    private Animator animator;
    private bool hasPooped = false;
    private float timer;
    private Vector3 smoothVelocity = Vector3.zero;

    protected override bool RequireOtherElvinix { get { return false; } }
    public override bool IsOnGround { get { return movingOnGround; } }

    /// <summary>
    /// Uses the inherited activeTime and passes no partner, since RequireOtherElvinix is false.
    /// </summary>
    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        Initialize(elvinix, null, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        hasPooped = false;
        // timer counts down from poopTime, so with poopTime 0 the poop drops on the first update.
        timer = poopTime;
        smoothVelocity = Vector3.zero;

        // Falls back to the elvinix's own transform so PerformPoop always has a spawn point.
        if (poopOrigin == null)
            poopOrigin = transform;

        animator = me.GetComponentInChildren<Animator>();
        if (animator != null && poopAnimAtInit && !string.IsNullOrEmpty(poopTriggerName))
            animator.SetTrigger(poopTriggerName);
    }

    protected override void UpdateBehaviour(float dt)
    {
        if (!hasPooped)
        {
            timer -= dt;
            if (timer <= 0.0f)
            {
                // Setting hasPooped stops the countdown, so the drop happens only once per
                // Initialize.
                hasPooped = true;
                PerformPoop();
            }
        }

        Vector3 groundPosition = GetGroundPosition(transform.position);
        groundPosition.y += distFromGround;

        // SmoothDamp settles over roughly SmoothTime (0.5 s). Zeroing the velocities afterwards
        // keeps physics from adding its own motion to this scripted move.
        rigidbody.MovePosition(Vector3.SmoothDamp(rigidbody.position, groundPosition, ref smoothVelocity, SmoothTime));
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }

    private void PerformPoop()
    {
        if (!poopAnimAtInit && animator != null && !string.IsNullOrEmpty(poopTriggerName))
        {
            animator.SetTrigger(poopTriggerName);
        }

        Vector3 poopPosition = poopOrigin.position;
        // Only the yaw is copied, so a tilted elvinix still spawns the poop upright.
        Quaternion poopRotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);

        GameObject poop = Object.Instantiate(poopPrefab);
        // The prefab's own rotation is kept and yawed to face the same way as the elvinix.
        Quaternion localRotation = poop.transform.localRotation;
        poop.transform.position = poopPosition;
        poop.transform.rotation = poopRotation * localRotation;

        FallWithGravity fall = poop.AddComponent<FallWithGravity>();
        fall.raycastDistance = raycastDistance;
        fall.groundLayers = groundLayers;

        DestroyMeAfterTime destroyMe = poop.AddComponent<DestroyMeAfterTime>();
        destroyMe.lifeTime = FallbackLifetime;
    }

    private Vector3 GetGroundPosition(Vector3 position)
    {
        // The ray starts half of raycastDistance above the position and runs the full distance
        // down. For example, 20 covers from 10 above to 10 below.
        Vector3 rayOrigin = position + new Vector3(0.0f, raycastDistance * 0.5f, 0.0f);

        RaycastHit hit;
        if (Physics.Raycast(rayOrigin, Vector3.down, out hit, raycastDistance, groundLayers))
        {
            return hit.point;
        }

        // With no ground hit the current position is kept, so the elvinix does not move vertically.
        return position;
    }
}
