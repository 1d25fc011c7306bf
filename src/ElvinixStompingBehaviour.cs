/*
 * Non-physics behaviour that grows the child model to originalScale times targetScale while
 * turning it to face the camera, holds through the stomping phase, and then shrinks it and turns
 * it back. Initialize switches on the animator flag and the camera shake, and only Abort switches
 * them off.
 */
using UnityEngine;

public class ElvinixStompingBehaviour : ElvinixBehaviour
{
    public Animator elvinixAnimator;
    public string animationID = "stomping";

	public Vector3 targetScale = Vector3.one;

    public float scaleUpTime = 1.5f;
    public float stompingTime = 4f;
    public float scaleDownTime = 1.5f;

    public bool shakeInterpolate = false;
    public Vector2 shakeFrequency = Vector2.one;
    public float shakeIntensity = 1;

    Quaternion startRotation = Quaternion.identity;
    Vector3 originalScale = Vector3.one;
    Camera mainCamera;
    /// <summary>
    /// Handle returned by EnableShake; a value of zero means there is no shake to disable.
    /// </summary>
    int shakeID;
	float elapsedTime;

    protected override bool RequireOtherElvinix => false;

	protected override bool UsePhysics => false;

	public override bool AbortedByCollision => false;

	public override bool IsOnGround => true;

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		// The duration is the sum of the three phases, 1.5 + 4 + 1.5 = 7 seconds with the
		// defaults.
		Initialize(elvinix, null, scaleUpTime + stompingTime + scaleDownTime);
	}

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        this.me.PhysicsActive = false;

        originalScale = childTransform.localScale;
		startRotation = me.transform.rotation;
        elapsedTime = 0;

        mainCamera = Camera.main;
        elvinixAnimator.SetBool(animationID, true);
        SetCameraShake();
    }

    protected override void UpdateBehaviour(float dt) 
    {
        float startSlamTime = scaleUpTime + stompingTime;

        // The timer advances by Time.deltaTime, not by the dt that is passed in.
        elapsedTime += Time.deltaTime;
        if (elapsedTime< scaleUpTime)
        {
            float t = elapsedTime / scaleUpTime;
            t = Mathf.Clamp01(t);

            // The goal is a component-wise product: an original of (2,2,2) with a target of
            // (1.5,1.5,1.5) gives (3,3,3).
            Vector3 goalScale = new Vector3(originalScale.x * targetScale.x, originalScale.y * targetScale.y, originalScale.z * targetScale.z);
            Vector3 newScale = Vector3.Lerp(originalScale, goalScale, t);
            childTransform.localScale = newScale;

            Quaternion endRotation = Quaternion.identity;
            Vector3 camDir = mainCamera.transform.position - transform.position;
            // Flattening the camera direction keeps the elvinix upright while it turns to face the
            // camera.
            camDir.y = 0;
            endRotation = Quaternion.LookRotation(camDir);

            transform.rotation = Quaternion.Lerp(startRotation, endRotation, t);
            
        }
        else if (elapsedTime > startSlamTime)
        {
            // Between scaleUpTime and startSlamTime neither branch runs, so the scale and rotation
            // hold. From startSlamTime on, t counts up over scaleDownTime.
            float timeSinceSlam = elapsedTime - startSlamTime;
            float t = timeSinceSlam / scaleDownTime;

            Vector3 startScale = new Vector3(originalScale.x * targetScale.x, originalScale.y * targetScale.y, originalScale.z * targetScale.z);
            Vector3 newScale = Vector3.Lerp(startScale, originalScale, t);
            childTransform.localScale = newScale;

            Quaternion endRotation = Quaternion.identity;
            Vector3 camDir = mainCamera.transform.position - transform.position;
            camDir.y = 0;
            endRotation = Quaternion.LookRotation(camDir);

            // The lerp is reversed here, going from facing the camera back to the rotation saved
            // in Initialize.
            transform.rotation = Quaternion.Lerp(endRotation, startRotation, t);
        }

    }

    public override void Abort()
    {
        ResetCameraShake();
        elvinixAnimator.SetBool(animationID, false);
        base.Abort();
    }

    void SetCameraShake()
    {
        shakeID = ElvinixCameraShake.EnableShake(shakeFrequency, shakeIntensity, shakeInterpolate);
    }

    void ResetCameraShake()
    {
        // The camera shake is disabled only when a handle is held.
        if (shakeID != 0)
        {
            ElvinixCameraShake.DisableShake(shakeID);
        }
    }
}
