/*
 * Makes an elvinix rage. It grows toward originalScale multiplied per axis by targetScale while
 * turning to face the main camera, holds that for rageTime, then shrinks and turns back.
 * Initialize turns off its physics, plays the roar and starts a random material change on a child
 * ChangeMaterialHelper. It also gives every idle elvinix in nemies an ElvinixWindBlowAwayBehavior
 * that pushes it away for rageTime. Abort restores physics and the original scale.
 */
using UnityEngine;

public class ElvinixRageBehaviour : ElvinixBehaviour
{
    public UnityEngine.AudioClip roarAudio;

    private Vector3 originalScale = Vector3.one;
    public Vector3 targetScale = Vector3.one;

    public float scaleUpTime = 1.5f;
    public float rageTime = 4.0f;
    public float scaleDownTime = 1.5f;

    public float rageForce = 50f;

    private float elapsedTime = 0.0f;
    private ChangeMaterialHelper changeMaterialHelper;
    private Camera mainCamera;
    private ElvinixControl[] blowAwayNemies;

    private Quaternion startRotation = Quaternion.identity;

    protected override bool RequireOtherElvinix { get { return false; } }
    protected override bool UsePhysics { get { return false; } }
    public override bool AbortedByCollision { get { return false; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        blowAwayNemies = nemies;
        // The active time is the sum of the three phases, for example 1.5 + 4 + 1.5 = 7 seconds
        // with the defaults.
        Initialize(elvinix, null, scaleUpTime + rageTime + scaleDownTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        me.PhysicsActive = false;

        // Captured before any scaling, so both Lerps and Abort return to it.
        originalScale = me.transform.localScale;

        if (roarAudio != null)
        {
            AudioSource.PlayClipAtPoint(roarAudio, me.transform.position);
        }

        changeMaterialHelper = me.GetComponentInChildren<ChangeMaterialHelper>();
        if (changeMaterialHelper != null)
        {
            changeMaterialHelper.changeMethod = ChangeMaterialHelper.ChangeMethod.RandomOverTime;
            // The random change covers scale-up plus rage, 5.5 seconds with the defaults, and ends
            // as the shrink begins.
            changeMaterialHelper.changeTime = rageTime + scaleUpTime;
            changeMaterialHelper.ChangeMaterial();
        }

        startRotation = me.transform.rotation;
        mainCamera = Camera.main;

        elapsedTime = 0.0f;

        // Blow away other nemies
        if (blowAwayNemies != null)
        {
            for (int i = 0; i < blowAwayNemies.Length; i++)
            {
                // Busy elvinixes are skipped, so their current behaviour is not replaced.
                if (blowAwayNemies[i] != null && blowAwayNemies[i].IsBusy == false)
                {
                    ElvinixWindBlowAwayBehavior windBehaviour = blowAwayNemies[i].gameObject.GetComponent<ElvinixWindBlowAwayBehavior>();
                    if (windBehaviour == null)
                    {
                        windBehaviour = blowAwayNemies[i].gameObject.AddComponent<ElvinixWindBlowAwayBehavior>();
                    }

                    // The raging elvinix is passed as the other side of the wind behaviour, and
                    // its windVector is set just after this call.
                    windBehaviour.Initialize(blowAwayNemies[i], me, rageTime);

                    // Calculate wind vector using the direction vector and add upwards vector weight for upwards effect
                    Vector3 windDirection = blowAwayNemies[i].transform.position - me.transform.position;
                    windDirection = windDirection.normalized;
                    windDirection.y += 0.5f;
                    // Example: a nemy straight along +x gives (1, 0, 0), then (1, 0.5, 0).
                    // Normalised that is about (0.894, 0.447, 0), and times rageForce 50 it
                    // becomes roughly (44.7, 22.4, 0).
                    windDirection = windDirection.normalized;

                    windBehaviour.windVector = windDirection * rageForce;
                }
            }
        }
    }

    protected override void UpdateBehaviour(float dt)
    {
        float scaleTime = scaleUpTime + rageTime;
        elapsedTime += Time.deltaTime;

        // Between scale-up and scaleTime nothing changes, so the elvinix holds its full size and
        // rotation.
        if (elapsedTime < scaleUpTime)
        {
            // Scale up over time
            float t = elapsedTime / scaleUpTime;
            t = Mathf.Clamp01(t);

            // targetScale multiplies each axis, so originalScale (1, 1, 1) with targetScale (2, 2,
            // 2) gives (2, 2, 2). At 0.75 s of a 1.5 s scale-up, t is 0.5 and the scale is 1.5.
            Vector3 baseScale = new Vector3(originalScale.x * targetScale.x, originalScale.y * targetScale.y, originalScale.z * targetScale.z);

            Vector3 newScale = Vector3.Lerp(originalScale, baseScale, t);
            me.transform.localScale = newScale;

            // The look target is recomputed every frame, so the turn follows a moving camera.
            Quaternion targetRotation = Quaternion.LookRotation(mainCamera.transform.position - transform.position);
            rigidbody.MoveRotation(Quaternion.Lerp(startRotation, targetRotation, t));
        }
        else if (elapsedTime > scaleTime)
        {
            // Scale down over time
            float overTime = elapsedTime - scaleTime;
            // t counts from 0 at the end of the rage. For example, elapsed 6.25 s with the
            // defaults gives 0.75 / 1.5 = 0.5.
            float t = overTime / scaleDownTime;

            Vector3 baseScale = new Vector3(originalScale.x * targetScale.x, originalScale.y * targetScale.y, originalScale.z * targetScale.z);

            Vector3 newScale = Vector3.Lerp(baseScale, originalScale, t);
            me.transform.localScale = newScale;

            Quaternion targetRotation = Quaternion.LookRotation(mainCamera.transform.position - transform.position);
            rigidbody.MoveRotation(Quaternion.Lerp(targetRotation, startRotation, t));
        }
    }

    public override void Abort()
    {
        me.PhysicsActive = true;
        me.transform.localScale = originalScale;
        base.Abort();
    }
}
