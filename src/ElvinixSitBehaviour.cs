using UnityEngine;

/// <summary>
/// Sits on another elvinix, with collisions between the two off while sitting.
/// </summary>
public class ElvinixSitBehaviour : ElvinixBehaviour
{
    private const float SmoothTime = 0.3f;

    public bool modifyCollision;
    public Vector3 sitMinOffset = new Vector3(0.0f, 1.0f, 0.0f);
    public Vector3 sitMaxOffset = new Vector3(0.0f, 2.0f, 0.0f);
    public float sitTimePeriod = 1.0f;
    public Vector3 collisionSphereCenter = Vector3.zero;
    public string animTriggerParam;
    public string animBoolParam;

    private Animator animator;
    private SphereCollider sphereCollider;
    private Transform mainCamTransform;
    private float timer;
    private Vector3 defaultColliderCenter = Vector3.zero;
    private Vector3 smoothVel = Vector3.zero;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // The partner to sit on is picked at random from the nemies found.
        ElvinixControl other = ElvinixUtility.Random(nemies);
        Initialize(elvinix, other, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        // Both sides ignore each other so the sitting elvinix is not pushed off; Abort turns
        // collisions back on.
        me.IgnoreCollision(other);
        other.IgnoreCollision(me);

        animator = me.GetComponentInChildren<Animator>();
        sphereCollider = me.GetComponent<SphereCollider>();
        mainCamTransform = Camera.main.transform;

        smoothVel = Vector3.zero;
        timer = 0.0f;

        if (sphereCollider != null && modifyCollision)
        {
            defaultColliderCenter = sphereCollider.center;
            // The default centre is kept only when modifyCollision is set, and Abort restores it
            // only then.
            sphereCollider.center = collisionSphereCenter;
        }

        if (animator != null)
        {
            if (!string.IsNullOrEmpty(animTriggerParam))
            {
                animator.SetTrigger(animTriggerParam);
            }

            if (!string.IsNullOrEmpty(animBoolParam))
            {
                animator.SetBool(animBoolParam, true);
            }
        }
    }

    public override void Abort()
    {
        me.CollideWith(other);
        other.CollideWith(me);

        if (sphereCollider != null && modifyCollision)
        {
            sphereCollider.center = defaultColliderCenter;
            sphereCollider = null;
        }

        if (animator != null && !string.IsNullOrEmpty(animBoolParam))
        {
            animator.SetBool(animBoolParam, false);
        }

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        timer += dt;
        while (timer > sitTimePeriod) timer -= sitTimePeriod;

        float normTimer = timer / sitTimePeriod;
        if (normTimer < 0.5f)
        {
            normTimer *= 2.0f;
        }
        else
        {
            // Turns the 0-1 phase into a triangle wave: 0 to 1 over the first half, back to 0 over
            // the second, e.g. 0.75 gives 0.5.
            normTimer = 1.0f - (normTimer - 0.5f) * 2.0f;
        }

        // Eases onto the partner, bobbing between the two offsets, and faces the camera.
        Vector3 destPosition = other.transform.position + Vector3.Lerp(sitMinOffset, sitMaxOffset, normTimer);
        rigidbody.velocity = Vector3.zero;
        rigidbody.MovePosition(Vector3.SmoothDamp(rigidbody.position, destPosition, ref smoothVel, SmoothTime));
        rigidbody.MoveRotation(Quaternion.LookRotation(mainCamTransform.position - me.transform.position));
    }
}
