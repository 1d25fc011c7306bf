/*
 * Runs a timed creature behaviour that fires a series of physics balls from just behind the main
 * camera at the creature and reacts to the hits. Each frame UpdateBehaviour spawns the next ball
 * once a shrinking delay has passed. While the creature has control, it also turns toward the
 * camera and pulls back to the position it held at Initialize. OnCollided hands every hit to
 * PhysicsHitResponse, which knocks the creature away and starts a short recovery timer. Once the
 * hit count passes hitLoseControlTreshold, control is lost for good. CalculateRequiredAngle gives
 * the launch angle for each ball.
 */
using System;
using UnityEngine;

public class ElvinixAppleBehaviour : ElvinixBehaviour
{
    public int spawnCount;

    public float spawnDelay;
    public float spawnDelayDecrease;

    public float ballForce            = 200;
    public float ballTorque           = 50;
    /// <summary>
    /// Hits numbered 1 up to this value can be recovered from; with 3, the fourth hit sets
    /// completelyLostControl and turns gravity on.
    /// </summary>
    public int   hitLoseControlTreshold = 3;
    /// <summary>
    /// Used only to pad the active time computed in the array Initialize overload.
    /// </summary>
    public float lostControlTime        = 4;
    public float hitRotationModifier    = 5;
    public float regainPositionSpeed    = 2;
    /// <summary>
    /// Smooth time passed to Vector3.SmoothDamp when the creature is pulled back to targetPosition.
    /// </summary>
    public float regainPositionTime     = 0.7f;
    /// <summary>
    /// Seconds after a recoverable hit before control returns; the dizzy object is shown at that
    /// moment.
    /// </summary>
    public float regainControlTime      = 0.4f;

    public GameObject[]  ballPrefabs;
    public GameObject    dizzyObject;
    public AudioClip[]   elvinixHitSound;

    private int        hitCount         = 0;
    private int        spawnedCount     = 0;
    private float      timer            = 0;
    private float      actualSpawnDelay = 0;
    private float      lastSpawnTime    = 0;
    /// <summary>
    /// A set regainControlAfterHit marks a pending recovery, and further recoverable hits do not
    /// restart its timer. completelyLostControl lasts until the next Initialize and blocks both
    /// recovery and the hit sound.
    /// </summary>
    private bool       regainControlAfterHit = false;
    private bool       completelyLostControl = false;
    /// <summary>
    /// While true, UpdateBehaviour skips the rotation and position steering.
    /// </summary>
    private bool       lostControl           = false;
    private float      lostControlAt         = 0;
    private bool       dizzyRotating         = false;
    private Vector3    hitPosition           = Vector3.zero;
    /// <summary>
    /// The pose the creature is steered back to while it has control.
    /// </summary>
    private Quaternion targetRotation        = Quaternion.identity;
    private Vector3    targetPosition        = Vector3.zero;
    private Vector3    smoothVel             = Vector3.zero;

    /// <summary>
    /// Returning false keeps the base Update from aborting for lack of another creature, since this
    /// behaviour passes null as other.
    /// </summary>
    protected override bool RequireOtherElvinix
    {
        get { return false; }
    }

    /// <summary>
    /// With false, the base Initialize leaves PhysicsActive and UseGravity alone; gravity is
    /// switched on here only by a final hit.
    /// </summary>
    protected override bool UsePhysics
    {
        get { return false; }
    }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // The active time covers the spawn schedule plus lostControlTime. With spawnCount 5,
        // spawnDelay 2, spawnDelayDecrease 0.1 and lostControlTime 4, it is 10 + 4 - 0.5 = 13.5
        // seconds.
        Initialize(elvinix, null, spawnCount * spawnDelay + lostControlTime - spawnCount * spawnDelayDecrease);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        // All run state is reset before base.Initialize enables the component, so a reused
        // component starts from zero.
        lastSpawnTime        = 0;
        timer                = 0;
        hitCount             = 0;
        spawnedCount         = 0;
        actualSpawnDelay     = spawnDelay;
        regainControlAfterHit= false;
        lostControlAt        = 0;
        dizzyRotating        = false;
        completelyLostControl= false;
        lostControl          = false;
        if (dizzyObject != null)
        {
            dizzyObject.SetActive(false);
        }
        targetPosition = me.transform.position;
        // The first target rotation faces the main camera from the starting position.
        targetRotation = Quaternion.LookRotation(Camera.main.transform.position - me.transform.position);
        base.Initialize(me, other, activeTime);
    }

    public override bool OnCollidedWith(ElvinixControl elvinix, Vector3 relativeVelocity)
    {
        return false;
    }

    public override bool OnCollided(GameObject other, Vector3 relativeVelocity)
    {
        me.ElvinixParticles(true);
        // The hit sound stops once control is completely lost.
        if (!completelyLostControl && elvinixHitSound.Length > 0)
            AudioSource.PlayClipAtPoint(elvinixHitSound.Random(), me.transform.position);
        hitCount++;
        // The hit count sets the reset flag: hits up to the threshold can be recovered from, later
        // ones cannot.
        PhysicsHitResponse(other.transform.position, relativeVelocity, hitRotationModifier, hitCount <= hitLoseControlTreshold);
        return false;
    }

    protected override void UpdateBehaviour(float dt)
    {
        timer += dt;

        // A ball is due once more than actualSpawnDelay seconds have passed since the last one.
        // The delay shrinks by spawnDelayDecrease after each spawn, so with 2 and 0.25 balls come
        // at about 2, 3.75, 5.25 and 6.5 seconds. Once the delay is zero or below, a ball follows
        // every frame until spawnCount is reached.
        if (spawnedCount < spawnCount)
        {
            float spawnTimer = timer - lastSpawnTime;
            if (spawnTimer > actualSpawnDelay)
            {
                GameObject prefab = ballPrefabs.Random();
                // The launch angle aims at the creature's current position.
                SpawnBall(me.transform.position, prefab);
                spawnedCount++;
                lastSpawnTime = timer;
                actualSpawnDelay -= spawnDelayDecrease;
            }
        }

        if (!lostControl)
        {
            // After a hit, the creature faces the camera with a slow wobble. The look vector in
            // camera-facing space is cos(0.8·timer)·0.5 sideways and sin(1.1·timer)·0.7 up,
            // against a forward of 1.
            if (dizzyRotating)
            {
                Quaternion faceCamera = Quaternion.LookRotation(Camera.main.transform.position - me.transform.position);
                Vector3 wobble = new Vector3(Mathf.Cos(timer * 0.8f) * 0.5f, Mathf.Sin(timer * 1.1f) * 0.7f, 1);
                Vector3 lookDirection = faceCamera * wobble;
                targetRotation = Quaternion.LookRotation(lookDirection);
            }

            // Turns at most 180 degrees per second and stops adjusting within 1 degree of the
            // target.
            if (Quaternion.Angle(me.transform.rotation, targetRotation) > 1)
            {
                me.transform.rotation = Quaternion.RotateTowards(me.transform.rotation, targetRotation, 180f * dt);
            }

            // Within 0.2 units the creature is left where it is. Beyond that it is damped back
            // toward targetPosition, and velocity is zeroed first so the speed given by a hit is
            // cleared while MovePosition steers it.
            if (Vector3.Distance(me.transform.position, targetPosition) >= 0.2f)
            {
                    Vector3 targetPos = Vector3.SmoothDamp(rigidbody.position, targetPosition, ref smoothVel, regainPositionTime);
                    rigidbody.velocity = Vector3.zero;
                    rigidbody.MovePosition(targetPos);

            }
        }
        

        // Recovery runs only after recoverable hits. Once regainControlTime has passed since
        // lostControlAt, steering resumes and the dizzy object is shown; with
        // completelyLostControl this never runs.
        if (regainControlAfterHit && !completelyLostControl)
        {
            float lostTime = timer - lostControlAt;
            if (lostTime >= regainControlTime)
            {
                lostControl = false;
                regainControlAfterHit = false;
                if (dizzyObject != null)
                {
                    dizzyObject.SetActive(true);
                }
            }
        }
    }
    
    /// <summary>
    /// Here transform is the base property, which is the creature's transform. The reset flag says
    /// whether the hit can be recovered from.
    /// </summary>
    private void PhysicsHitResponse(Vector3 otherPosition, Vector3 relativeVelocity, float rotationModifier = 1, bool reset = false)
    {
        // An impact slower than about 0.32 units per second is replaced by a speed of 5. It points
        // from the other object to the creature, or in a random direction when the two are at
        // nearly the same spot.
        if (relativeVelocity.sqrMagnitude < 0.1f)
        {
            Vector3 dir = transform.position - otherPosition;
            if (dir.sqrMagnitude > 0.1f)
            {
                relativeVelocity = dir.normalized;
                relativeVelocity *= 5.0f;
                
            }
            else
            {
                relativeVelocity = UnityEngine.Random.rotation * Vector3.forward;
                relativeVelocity *= 5.0f;
            }


        }

        if (dizzyObject != null)
        {
            dizzyObject.SetActive(false);
        }
        // A recoverable hit starts the recovery timer only if none is pending, so hits inside the
        // window do not extend it. An unrecoverable hit makes the loss permanent and lets the
        // creature fall. A recoverable hit while recovery is pending changes neither flag.
        if (reset && !regainControlAfterHit)
        {
            hitPosition = me.transform.position;
            Debug.DrawLine(hitPosition, hitPosition + relativeVelocity, Color.green, 2);
            lostControlAt = timer;
            regainControlAfterHit = true;
        }
        else if (!reset)
        {
            completelyLostControl = true;
            me.UseGravity = true;
        }

        lostControl = true;

        // Half the impact speed is kept, so a substituted 5 becomes 2.5. The spin is a random
        // vector scaled by the creature's rotation setting and the modifier.
        me.GetComponent<Rigidbody>().velocity = relativeVelocity * 0.5f;
        dizzyRotating = true;
        
        rigidbody.angularVelocity = UnityEngine.Random.insideUnitSphere * me.Settings.rotationForceModifier * rotationModifier;
    }

    /// <summary>
    /// Instantiates the ball and, if it has a Rigidbody, launches it. ForceMode.VelocityChange
    /// makes ballForce a speed change that does not depend on the ball's mass.
    /// </summary>
    private GameObject SpawnBall(Vector3 target, GameObject prefab)
    {
        Vector3 spawnPos = GetBallSpawnPosition();
        GameObject ballObj = Instantiate(prefab, spawnPos, Quaternion.identity);

        if (ballObj.GetComponent<Rigidbody>() != null)
        {
            // The aim is flattened to the horizontal, then tilted by the launch angle about the
            // horizontal axis perpendicular to it. A zero angle from an out-of-reach target fires
            // the ball flat.
            Vector3 dirBase = (target - spawnPos).normalized;
            Vector3 dir     = new Vector3(dirBase.x, 0, dirBase.z);
            Vector3 dirAxis = Vector3.Cross(dir, Vector3.up);
            float requiredAngle = CalculateRequiredAngle(spawnPos, target, ballForce);
            Vector3 targetDir   = Quaternion.AngleAxis(requiredAngle, dirAxis) * dir;
            Debug.DrawLine(spawnPos, spawnPos + dirBase, Color.white, spawnDelay);
            Debug.DrawLine(spawnPos, spawnPos + dir, Color.red, spawnDelay);
            Debug.DrawLine(spawnPos, spawnPos + targetDir, Color.green, spawnDelay);



            Vector3    force    = targetDir.normalized * ballForce;
            ballObj.GetComponent<Rigidbody>().AddForce(force, ForceMode.VelocityChange);
            ballObj.GetComponent<Rigidbody>().AddTorque(UnityEngine.Random.insideUnitSphere * ballTorque);
        }

        return ballObj;
    }

    private Vector3 GetForwardVector(Quaternion quat)
    {
        Vector3 fwd;
        fwd.x = 2.0f * (quat.x * quat.z + quat.w * quat.y);
        fwd.y = 2.0f * (quat.y * quat.x - quat.w * quat.x);
        fwd.z = 1.0f - 2.0f * (quat.x * quat.x + quat.y * quat.y);
        return fwd;
    }

    public float CalculateRequiredVelocity(Vector3 spawnPoint, Vector3 targetPoint, float angle)
    {
        float g = Physics.gravity.magnitude;

        // target on horizontal plane
        Vector3 target = targetPoint - spawnPoint;
        float ySave = target.y;
        target.y = 0;

        float xSave = target.magnitude;

        float rad   = angle * Mathf.Deg2Rad;
        float slope = Mathf.Tan(rad);
        target.y = xSave * slope;
        // The range the flat-ground formula below needs for a target at height y: x * x / (x - y / tan).
        xSave *= xSave / (xSave - ySave / slope);

        return Mathf.Sqrt((xSave * g)/Mathf.Sin(2 * rad));
    }

    /// <summary>
    /// Returns the lower of the two launch angles, in degrees, that carry a projectile at the given
    /// speed to the target under gravity alone. With speed 10, gravity 9.81 and a target 5 units
    /// away at equal height: root = 10000 - 9.81·245.25 ≈ 7594, its square root ≈ 87.1, and
    /// atan(12.9 / 49.05) ≈ 14.7 degrees.
    /// </summary>
    public float CalculateRequiredAngle(Vector3 spawnPoint, Vector3 targetPoint, float velocity)
    {
        // Selected gravity
        float g = Physics.gravity.magnitude;

        // target on horizontal plane
        Vector3 target = targetPoint - spawnPoint;
        float height = target.y;
        target.y = 0;
        float distance = target.magnitude;
        float v2    = velocity * velocity;
        float v4    = velocity * velocity * velocity * velocity;
        float x2    = distance * distance;
        float root  = v4 - g * (g * x2 + 2 * height * (velocity * velocity));

        // A negative root means the target is out of reach at that speed, and 0 is returned.
        if (root < 0)
        {
            return 0;
        }


        float angle;
        // Subtracting the square root picks the flatter arc; a target far enough below can give a
        // negative angle.
        angle = Mathf.Atan((v2 - Mathf.Sqrt(root))/(g*distance));

        return angle * Mathf.Rad2Deg;
    }

    private Vector3 GetBallSpawnPosition()
    {
        Camera cam = Camera.main;

        // One unit behind the camera along its forward axis, shifted by up to 2 units along its
        // right and up axes.
        Vector3 zero2DPos = cam.transform.position + (-cam.transform.forward);
        float xOffset = UnityEngine.Random.Range(-2.0f, 2.0f);
        float yOffset = UnityEngine.Random.Range(-2.0f, 2.0f);
        Vector3 rndOffset = (cam.transform.right * xOffset) + (cam.transform.up * yOffset);
        return zero2DPos + rndOffset;
    }
}
