/*
 * Extends the ground hunt behaviour with a leap and a bite once the target is caught. Until
 * alreadyCaught, UpdateBehaviour defers to the base hunt. CaughtOther then records the start
 * point, times the leap at JumpDistPerSec and turns physics off. The following frames raise the
 * creature along a Bezier height while it turns toward the bite target. When the leap time is over
 * it bites once, moves back down to the start point over the same time, and ends through
 * earlyCancel near it. Abort turns physics back on.
 */
using UnityEngine;
using Movement.Splines;

public class ElvinixBiteOnGroundBehaviour : ElvinixHuntOnGroundBehaviour
{
    /// <summary>
    /// Leap speed in units per second: a bite target 3 units away gives a 0.6 second leap.
    /// </summary>
    private const float JumpDistPerSec = 5f;

    public GameObject   spawnPrefab;
    public GameObject   particleEffectPrefab;

    public string       biteTriggerName     = "CustomTrigger";
    public string       jumpTriggerName     = string.Empty;
    public string       jumpBoolName        = string.Empty;
    public string       biteTargetBoneName  = string.Empty;
    public string       spawnBoneName       = string.Empty;

    public string       meDefineOnBite      = string.Empty;
    public float        meDefineTime        = 6.0f;

    public string       otherDefineOnBite   = string.Empty;
    public float        otherDefineTime     = 6.0f;

    private bool        alreadyBitten       = false;
    private Vector3     startPosition       = Vector3.zero;

    private float       jumpTimer;
    private float       jumpTime;
    private Transform   biteTarget;

    private Animator    animator;
    private CubicBezierCurve
                        bezier;

    private Vector3     elvinixPosition;
    private float       moveGap;

    private Vector3     downStartPosition;
    private Vector3     downEndPosition;

    /// <summary>
    /// The creature counts as on the ground only until the catch.
    /// </summary>
    public override bool IsOnGround
    {
        get { return !alreadyCaught; }
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        alreadyBitten = false;

        jumpTimer   = 0;
        jumpTime    = 0;
        startPosition = Vector3.zero;

        animator    = me.GetComponentInChildren<Animator>();
        // The bite target is the named bone of the other creature, falling back to its root
        // transform when no bone is named or found.
        biteTarget  = other.transform;
        if (!string.IsNullOrEmpty(biteTargetBoneName))
        {
            biteTarget = other.transform.Search(biteTargetBoneName);
            if (biteTarget == null)
            {
                biteTarget = other.transform;
            }
        }

        bezier = new CubicBezierCurve(new Vector3(0, 0, 0), new Vector3(0.15f, -0.55f, 0), new Vector3(1.0f, 1.0f, 0), Vector3.one);


        elvinixPosition = Vector3.zero;
        elvinixPosition.y += me.gameObject.GetComponent<SphereCollider>().center.y * 0.5f;

    }

    /// <summary>
    /// CaughtOther turns physics off for the leap, so it is turned back on here before the base
    /// cleanup.
    /// </summary>
    public override void Abort()
    {
        alreadyBitten = false;
        me.PhysicsActive = true;
        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        if (!alreadyCaught)
        {
            base.UpdateBehaviour(dt);
        }
        else
        {
            // Leap phase: t runs from 0 toward 1 over jumpTime, and only the height changes. The
            // height is the curve's y times moveGap, lerped from startPosition by the same t. With
            // moveGap 2 and a curve y of 0.5 at t = 0.5, that puts the creature 0.5 above the
            // start.
            jumpTimer += dt;
            if (jumpTimer < jumpTime)
            {
                float t = jumpTimer / jumpTime;

                Vector3 lookDir = biteTarget.position - me.transform.position;
                lookDir.Normalize();
                Quaternion targetRot = Quaternion.LookRotation(lookDir);

                Vector3 move = bezier.Evaluate(t);
                rigidbody.MovePosition(Vector3.Lerp(startPosition, new Vector3(0, move.y, 0) * moveGap + startPosition, t));
                // Turns toward the bite target at up to 200 degrees per second.
                rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, targetRot, 200f * dt));
            }
            else if (!alreadyBitten)
            {
                alreadyBitten = true;
                if (animator != null && !string.IsNullOrEmpty(jumpBoolName))
                {
                    animator.SetBool(jumpBoolName, false);
                }
                OnBite();
                SetDownMove();
            }
            else
            {
                // Vector3.Lerp clamps t, so after another jumpTime the creature rests at
                // targetPos. That is half a unit short of the end point along the approach, inside
                // the 0.6 cancel distance, so the behaviour ends.
                if (Vector3.Distance(me.transform.position, downEndPosition) < 0.6f)
                {
                    earlyCancel = true;
                }

                // jumpTimer keeps running past jumpTime, so the way down is timed from there and
                // takes as long as the jump.
                float t = (jumpTimer - jumpTime) / jumpTime;
                Vector3 lookDir = downEndPosition - me.transform.position;
                lookDir.Normalize();
                Vector3 targetPos = downEndPosition - lookDir * 0.5f;
                Quaternion targetRot = Quaternion.LookRotation(lookDir);
                rigidbody.MovePosition(Vector3.Lerp(downStartPosition, targetPos, t));
                rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, targetRot, 200f * dt));

            }
        }
    }

    /// <summary>
    /// Runs when the hunt catches the other creature. The leap time comes from the distance to the
    /// bite target. moveGap comes from the height difference to the other creature's root, so a
    /// root 2 units above gives moveGap 2.
    /// </summary>
    protected override void CaughtOther()
    {
        base.CaughtOther();
        
        startPosition = me.GetComponent<Rigidbody>().position;
        float distance = (startPosition - biteTarget.position).magnitude;
        jumpTime    = distance / JumpDistPerSec;
        moveGap     = other.transform.position.y - me.transform.position.y;
        if (animator != null)
        {
            if (!string.IsNullOrEmpty(jumpTriggerName))
            {
                animator.SetTrigger(jumpTriggerName);
            }
            if (!string.IsNullOrEmpty(jumpBoolName))
            {
                animator.SetBool(jumpBoolName, true);
            }
        }

        // Physics stays off from here until Abort, while MovePosition drives the leap.
        me.PhysicsActive = false;

    }

    /// <summary>
    /// Runs once at the top of the leap, and acts only if the victim has a ChangeMeshHelper. It
    /// does not set earlyCancel; the descent does.
    /// </summary>
    private void OnBite()
    {
        ChangeMeshHelper meshHelper = other.GetComponentInChildren<ChangeMeshHelper>();
        if (meshHelper != null)
        {
            Animator anim = me.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                anim.SetTrigger(biteTriggerName);
            }
            meshHelper.ChangeMesh();

            if (!string.IsNullOrEmpty(meDefineOnBite))
            {
                me.AddDefine(meDefineOnBite, true, meDefineTime);
            }
            if (!string.IsNullOrEmpty(otherDefineOnBite))
            {
                other.AddDefine(otherDefineOnBite, true, otherDefineTime);
            }
            SpawnThePrefab();
            SpawnParticleEffect();
            if (otherFleeing != null)
            {
                if (otherFleeing is ElvinixRandomFleeBehaviour)
                {
                    (otherFleeing as ElvinixRandomFleeBehaviour).Stop = true;
                }
            }
        }
    }

    /// <summary>
    /// Parents the prefab to the named bone or the creature's transform. Parenting keeps the world
    /// pose, so the prefab's own local pose is restored afterwards.
    /// </summary>
    private void SpawnThePrefab()
    {
        if (spawnPrefab != null)
        {
            Transform t = null;
            if (!string.IsNullOrEmpty(spawnBoneName))
            {
                t = transform.Search(spawnBoneName);
            }
            if (t == null)
            {
                t = transform;
            }

            GameObject go       = Instantiate(spawnPrefab);
            Vector3    position = go.transform.localPosition;
            Quaternion rot      = go.transform.localRotation;
            Vector3    scale    = go.transform.localScale;
            go.transform.parent         = t;
            go.transform.localPosition  = position;
            go.transform.localRotation  = rot;
            go.transform.localScale     = scale;
        }
    }
    /// <summary>
    /// The particle effect is placed at the bite target's world position and left unparented.
    /// </summary>
    private void SpawnParticleEffect()
    {
        if (particleEffectPrefab != null)
        {
            Transform t = biteTarget;

            if (t != null)
            {
                GameObject go = Instantiate(particleEffectPrefab);
                go.transform.position = t.position;
            }
        }
    }

    /// <summary>
    /// The descent starts wherever the leap left the rigidbody and ends at the leap's start point.
    /// </summary>
    private void SetDownMove()
    {
        downStartPosition = me.GetComponent<Rigidbody>().position;
        downEndPosition = startPosition;
    }
}
