using UnityEngine;
/// <summary>
/// Sleep behaviour that drops the elvinix onto the ground below it with decaying bounces while it
/// faces the camera.
/// </summary>
public class ElvinixSleepBehaviour : ElvinixBehaviour
{

    public GameObject sleepingParticles;

    public LayerMask groundLayers = -1;

    public float distanceFromGround;

    public float bounceReflection = 0.5f;

    public bool fallToGround = true;

    Transform mainCamTransform;
    GameObject spawnedSleepParticles;
    float velocityY;
    float heightY;
    bool isStill;
    float colliderRadius;


    protected override bool RequireOtherElvinix => false;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        Initialize(elvinix, null, 0f);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        if (sleepingParticles != null)
        {
            // Local position and rotation are read before reparenting and written back after, so
            // the prefab's offset becomes relative to the elvinix.
            spawnedSleepParticles = Instantiate(sleepingParticles);
            Vector3 localPos = spawnedSleepParticles.transform.localPosition;
            Quaternion localRot = spawnedSleepParticles.transform.localRotation;
            spawnedSleepParticles.transform.parent = me.transform;
            spawnedSleepParticles.transform.localPosition = localPos;
            spawnedSleepParticles.transform.localRotation = localRot;
            spawnedSleepParticles.transform.localScale = Vector3.one;
        }

        mainCamTransform = Camera.main.transform;
        velocityY = 0;
        heightY = me.transform.position.y;
        isStill = false;

        // Falls back to a radius of 0.5 when the collider is not a SphereCollider.
        colliderRadius = 0.5f;
        SphereCollider sphereCollider = me.GetComponent<Collider>() as SphereCollider;
        if (sphereCollider != null)
        {
            colliderRadius = sphereCollider.radius;
        }

        // The ray starts 5 units above the elvinix so that ground slightly above its pivot is still
        // found.
        if (Physics.Raycast(me.transform.position + new Vector3(0,5,0), Vector3.down, out RaycastHit hitInfo, 80f, groundLayers))
        {
            // Rest height puts the sphere's bottom on the hit point, plus the extra gap.
            heightY = hitInfo.point.y + colliderRadius + distanceFromGround;
        }
        else
        {
            Debug.LogWarning("Unable to find ground under elvinix!", this);
        }
    }

    public override void Abort()
    {
        if (spawnedSleepParticles != null)
        {
            Destroy(spawnedSleepParticles);
            spawnedSleepParticles = null;
        }
        isStill = false;

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        if(fallToGround && !isStill)
        {
            velocityY += Physics.gravity.y * dt;
            Vector3 nextPosition = rigidbody.position + new Vector3(0f, velocityY, 0f) * dt;
            Quaternion nextRotation = Quaternion.LookRotation(mainCamTransform.position - me.transform.position);

            if (nextPosition.y < heightY) {
                nextPosition.y = heightY;
                // Each bounce keeps bounceReflection of the speed, e.g. 0.5 turns a fall of -4
                // into an upward 2.
                velocityY *= -bounceReflection;

                // Once a bounce is slower than 0.1 the elvinix stays put and this block stops
                // running.
                if (Mathf.Abs(velocityY) < 0.1f)
                {
                    isStill = true;
                    velocityY = 0f;
                }
            }

            rigidbody.MovePosition(nextPosition);
            rigidbody.MoveRotation(nextRotation);
            rigidbody.angularVelocity = Vector3.zero;
            // Velocities are cleared so the physics solver adds nothing on top of the manual fall.
            rigidbody.velocity = Vector3.zero;
        }
    }
}
