/*
 * Makes an elvinix hop along a precomputed path of random ground points. Initialize picks
 * bounceCount points at growing distances around the start, each with a random arc height. It also
 * sets the trail, animator parameters, collider centre, and material and mesh changes; Abort
 * undoes the trail, animator, collider and material parts. UpdateBehaviour splits time into equal
 * slots of activeTime / bounceCount and places the rigidbody on a sine arc between consecutive
 * points, optionally waiting for a share of each slot first. It turns the elvinix toward the
 * camera, the hop direction or a random rotation.
 */
using UnityEngine;

public class ElvinixRandomBounceBehaviour : ElvinixBehaviour
{
    public enum RotateTowards
    {
        Camera,
        BounceDirection,
        RandomDirection
    }

    public RotateTowards rotateTowards = RotateTowards.Camera;
    public int bounceCount = 4;
    public float bounceDistance = 5.0f;
    public float bounceMinHeight = 2.0f;
    public float bounceMaxHeight = 4.0f;
    public float timeBetweenBounce = 0.0f;
    public float raycastDistance = 20.0f;
    public LayerMask bounceLayers = -1;
    public float animationSpeed = 1.0f;
    public string animTriggerParam;
    public string animBoolParam;
    public bool modifyCollider;
    public Vector3 colliderCenter = Vector3.zero;
    public bool usingChangeMaterial = true;
    public ChangeMaterialHelper changeMaterial;
    public ChangeMeshHelper changeMesh;
    public bool elvinixTrailActive;

    private Animator animator;
    private Transform mainCamera;
    private SphereCollider sphereCollider;
    private Vector3[] bouncePoints;
    private float[] bounceHeights;
    private float bounceTimer;
    private float timePerBounce;
    private float timeBetweenBouncePerc;
    private Vector3 colliderDefCenter = Vector3.zero;
    private int lastBounceIndex = 0;

    protected override bool RequireOtherElvinix { get { return false; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        Initialize(elvinix, null, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        me.ElvinixTrail(elvinixTrailActive);

        animator = me.GetComponentInChildren<Animator>();
        mainCamera = Camera.main.transform;

        float sphereRadius = 0.0f;
        // Only a SphereCollider is used; any other collider leaves sphereRadius at 0, so points
        // sit right on the ground hit.
        sphereCollider = me.GetComponent<Collider>() as SphereCollider;
        if (sphereCollider != null)
        {
            colliderDefCenter = sphereCollider.center;
            sphereRadius = sphereCollider.radius;

            if (modifyCollider)
            {
                sphereCollider.center = colliderCenter;
                // The lift above the ground shrinks by the centre's height. For example, radius
                // 0.5 with colliderCenter.y 0.2 puts points 0.3 above the hit.
                sphereRadius -= colliderCenter.y;
            }
        }

        // Point 0 is the start, so bounceCount hops need bounceCount + 1 points and heights. Each
        // height is used for the arc that leaves its point.
        bouncePoints = new Vector3[bounceCount + 1];
        bounceHeights = new float[bounceCount + 1];
        bouncePoints[0] = transform.position;
        bounceHeights[0] = Random.Range(bounceMinHeight, bounceMaxHeight);

        for (int i = 0; i < bounceCount; i++)
        {
            // Every point is measured from the start position, not from the previous point, so
            // consecutive hops can cross the whole circle.
            bouncePoints[i + 1] = GetRandomBouncePoint(i, sphereRadius);
            bounceHeights[i + 1] = Random.Range(bounceMinHeight, bounceMaxHeight);
        }

        bounceTimer = 0.0f;
        timePerBounce = activeTime / bounceCount; // time per bounce = 5 / 4 = 1.25 seconds
        timeBetweenBouncePerc = timeBetweenBounce / timePerBounce; // time between bounce percentage = 0.5 / 1.25 = 0.4

        lastBounceIndex = 0;

        if (animator != null)
        {
            animator.speed = animationSpeed;
            if (!string.IsNullOrEmpty(animTriggerParam))
            {
                animator.SetTrigger(animTriggerParam);
            }

            if (!string.IsNullOrEmpty(animBoolParam))
            {
                animator.SetBool(animBoolParam, true);
            }
        }

        if (usingChangeMaterial && changeMaterial != null)
        {
            changeMaterial.ChangeMaterial();
        }

        if (changeMesh != null)
        {
            changeMesh.ChangeMesh();
        }
    }

    public override void Abort()
    {
        me.ElvinixTrail(false);

        bouncePoints = null;
        bounceHeights = null;

        if (animator != null)
        {
            animator.speed = 1.0f;
            if (!string.IsNullOrEmpty(animBoolParam))
            {
                animator.SetBool(animBoolParam, false);
            }
        }

        if (sphereCollider != null && modifyCollider)
        {
            sphereCollider.center = colliderDefCenter;
        }

        if (usingChangeMaterial && changeMaterial != null)
        {
            changeMaterial.AbortChanging();
        }

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        // Calculate what part in our bounce path we are at
        bounceTimer += dt;

        // Example: timePerBounce 1.25 and bounceTimer 2.0 give index 1, and timePerc becomes 0.6
        // on the next line.
        int bounceIndex = Mathf.FloorToInt(bounceTimer / timePerBounce);
        float timePerc = bounceTimer / timePerBounce; // Get time percentage (0.0f to 1.0f) between bounces too
        timePerc = timePerc - bounceIndex; // Remove index time, for example: 1.5f becomes 0.5f, 0.25f remains the same

        // With timeBetweenBouncePerc 0.4, the first 40% of each slot maps below 0 and is clamped,
        // so the elvinix waits at the point before hopping.
        if (timeBetweenBouncePerc > 0.0f)
        {
            // Remove bounce time offset and scale timePerc back to scale 0-1, for example: 0.3f becomes 0.25f, 0.5f becomes 0.6f
            timePerc = (timePerc - timeBetweenBouncePerc) / (1.0f - timeBetweenBouncePerc);
        }

        timePerc = Mathf.Clamp01(timePerc);
        // Within activeTime the index stays below bounceCount. If updates run longer, it reaches
        // bounceCount, whose arc runs from the last point back to the start, and then wraps to 0.
        bounceIndex = bounceIndex % bouncePoints.Length;

        // Calculate bounce
        float bounceAmount = Mathf.Sin(timePerc * Mathf.PI);

        // lastBounceIndex only increases, so each new arc index sends one upward FakeCollision.
        if (bounceIndex > lastBounceIndex)
        {
            lastBounceIndex = bounceIndex;
            me.FakeCollision(null, new Vector3(0.0f, 15.0f, 0.0f));
        }

        // Get bounce points for between we are currently bouncing between
        Vector3 firstPoint = bouncePoints[bounceIndex];
        Vector3 secondPoint = bouncePoints[(bounceIndex + 1) % bouncePoints.Length];

        // Add bounce offset amount (bounceAmount) for current point between bounce points
        Vector3 newPosition = Vector3.Lerp(firstPoint, secondPoint, timePerc);
        // The sine is 0 at both ends and 1 mid-hop. For example, timePerc 0.5 with height 3 lifts
        // the point 3 units above the straight line between the two points.
        newPosition.y += bounceHeights[bounceIndex] * bounceAmount;

        // Get target rotation
        Quaternion targetRotation;
        if (rotateTowards == RotateTowards.Camera)
        {
            targetRotation = Quaternion.LookRotation(mainCamera.position - newPosition);
        }
        else if (rotateTowards == RotateTowards.BounceDirection)
        {
            targetRotation = Quaternion.LookRotation(secondPoint - firstPoint);
        }
        else if (rotateTowards == RotateTowards.RandomDirection)
        {
            // The target changes every frame, and the RotateTowards limit below smooths the turn.
            targetRotation = Random.rotation;
        }
        else
        {
            targetRotation = Quaternion.identity;
        }

        // Actually move and rotate
        rigidbody.MovePosition(newPosition);
        // Turns at the elvinix's rotationSpeed rather than snapping to the target.
        rigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, targetRotation, me.Settings.rotationSpeed * Time.deltaTime));
        rigidbody.angularVelocity = Vector3.zero;
        // Zeroing the velocities leaves MovePosition and MoveRotation as the only source of
        // motion.
        rigidbody.velocity = Vector3.zero;
    }

    private Vector3 GetRandomBouncePoint(int index, float groundRadius)
    {
        // Distance grows with the index, e.g. 5 * (2 / 4) = 2.5 for index 1, measured from the
        // elvinix's current position.
        float distance = bounceDistance * ((index + 1) / (float)bounceCount);
        float rotation = Random.Range(-Mathf.PI, Mathf.PI);
        // The angle is uniform over a full turn, and the direction lies flat in the XZ plane.
        Vector3 direction = new Vector3(Mathf.Cos(rotation), 0.0f, Mathf.Sin(rotation));
        Vector3 position = transform.position + direction * distance;

        RaycastHit hit;
        Vector3 rayOrigin = position + new Vector3(0.0f, raycastDistance * 0.5f, 0.0f);
        if (Physics.Raycast(rayOrigin, Vector3.down, out hit, raycastDistance, bounceLayers))
        {
            // groundRadius raises the point so that a sphere centred there touches the ground.
            return hit.point + new Vector3(0.0f, groundRadius, 0.0f);
        }
        else
        {
            Debug.LogWarning("Unable to find ground to bounce on for index " + index + " at position: " + position, this);
            // Without ground, the flat point at the elvinix's own height is used.
            return position;
        }
    }
}
