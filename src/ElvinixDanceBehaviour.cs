/*
 * Makes the elvinix dance while facing the camera, in phases tracked by isMoving, isDancing and
 * isReturning, with timer reset to 0 at each phase change. AtScreen moves it over movementTime to
 * a point one unit along the camera ray through centerViewportPos while scaling it. It then dances
 * there for danceTime and returns to its start position over movementTime. AtPosition skips the
 * move out, dances in place, then only rotates back. Subclasses hook into the animation through
 * StartDancing and StopDancing.
 */
using UnityEngine;

public class ElvinixDanceBehaviour : ElvinixBehaviour
{
	public ElvinixDanceBehaviour.DanceTypes danceType;

	public float movementTime = 1f;

	public float danceTime = 4f;

	public float rotationSpeed = 180f;

	public string animTriggerParam;

	public string animBoolParam;

	public bool usePhysics = true;

	protected Animator animator;

	private float timer;

	private bool isDancing;

	private bool isReturning;

	private bool isMoving = true;

	private Camera mainCamera;

	private ElvinixScaler elvinixScaler;

	private Vector3 startScale = Vector3.zero;

	private Vector3 startPosition = Vector3.zero;

	private Quaternion startRotation = Quaternion.identity;

	private Vector3 centerViewportPos = Vector3.zero;

	protected override bool RequireOtherElvinix
	{
		get
		{
			return false;
		}
	}

	protected override bool UsePhysics
	{
		get
		{
			return this.usePhysics;
		}
	}

	protected bool IsDancing
	{
		get
		{
			return this.isDancing;
		}
	}

	protected float DanceT
	{
		get
		{
			return this.timer / this.danceTime;
		}
	}

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		if (this.danceType == ElvinixDanceBehaviour.DanceTypes.AtScreen)
		{
			// This overwrites the serialized activeTime. With movementTime 1 and danceTime 4,
			// AtScreen gives 6 and AtPosition gives 5.
			this.activeTime = this.movementTime * 2f + this.danceTime;
		}
		else
		{
			this.activeTime = this.movementTime + this.danceTime;
		}
		this.Initialize(elvinix, null, this.activeTime);
	}

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
		base.Initialize(me, other, activeTime);
		this.animator = me.GetComponentInChildren<Animator>();
		this.timer = 0f;
		// AtPosition begins directly in the dance phase.
		this.isMoving = (this.danceType == ElvinixDanceBehaviour.DanceTypes.AtScreen);
		this.isDancing = false;
		this.isReturning = false;
		this.startScale = this.childTransform.localScale;
		this.startPosition = me.transform.position;
		this.startRotation = me.transform.rotation;
		this.mainCamera = Camera.main;
		this.elvinixScaler = me.GetComponent<ElvinixScaler>();
		if (this.elvinixScaler != null)
		{
			this.elvinixScaler.SaveCurrentScale(true);
		}
		ElvinixAutoCollector autoCollector = me.GetComponent<ElvinixAutoCollector>();
		if (autoCollector != null)
		{
			this.centerViewportPos = autoCollector.stopViewportPos;
		}
		else
		{
			// Without a ElvinixAutoCollector the dance point is the viewport centre.
			this.centerViewportPos = new Vector3(0.5f, 0.5f, 0f);
		}
	}

	public override void Abort()
	{
		if (this.isDancing)
		{
			this.StopDancing();
		}
		this.isDancing = false;
		this.isReturning = false;
		this.timer = 0f;
		base.Abort();
	}

	protected override void UpdateBehaviour(float dt)
	{
		this.timer += dt;
		if (this.isMoving)
		{
			Ray ray = this.mainCamera.ViewportPointToRay(this.centerViewportPos);
			// ViewportPointToRay gives a unit direction, so this point is one unit in front of the
			// camera.
			Vector3 screenPosition = ray.origin + ray.direction;
			Quaternion faceCamera = Quaternion.LookRotation(this.mainCamera.transform.position - base.transform.position);
			if (this.timer < this.movementTime)
			{
				float scaleT = this.timer / this.movementTime;
				// The moving and returning phases use elvinixScaler unchecked, so a ElvinixScaler
				// component is required.
				this.elvinixScaler.SetScaleAtScreen(scaleT);
				// Position and rotation follow ConvertT(scaleT) rather than the linear fraction.
				float t = this.elvinixScaler.ConvertT(scaleT);
				this.rigidbody.MovePosition(Vector3.Lerp(this.startPosition, screenPosition, t));
				this.rigidbody.MoveRotation(Quaternion.Lerp(this.startRotation, faceCamera, t));
			}
			else
			{
				this.elvinixScaler.SetScaleAtScreen(1f);
				this.rigidbody.position = screenPosition;
				this.rigidbody.rotation = faceCamera;
				this.isMoving = false;
				// The timer is reset so the dance phase measures danceTime from 0.
				this.timer = 0f;
			}
		}
		else if (this.isReturning)
		{
			if (this.timer < this.movementTime)
			{
				float scaleT = this.timer / this.movementTime;
				if (this.danceType == ElvinixDanceBehaviour.DanceTypes.AtScreen)
				{
					this.elvinixScaler.SetScaleAtScreen(1f - scaleT);
					scaleT = this.elvinixScaler.ConvertT(scaleT);
					Ray ray = this.mainCamera.ViewportPointToRay(this.centerViewportPos);
					Vector3 screenPosition = ray.origin + ray.direction;
					this.rigidbody.MovePosition(Vector3.Lerp(screenPosition, this.startPosition, scaleT));
				}
				else
				{
					// AtPosition does not move, so only the rotation back to startRotation is
					// eased.
					scaleT = this.elvinixScaler.ConvertT(scaleT);
				}
				Quaternion faceCamera = Quaternion.LookRotation(this.mainCamera.transform.position - base.transform.position);
				this.rigidbody.MoveRotation(Quaternion.Lerp(faceCamera, this.startRotation, scaleT));
				// Velocities are cleared only on a non-kinematic body.
				if (!this.rigidbody.isKinematic)
				{
					this.rigidbody.velocity = Vector3.zero;
					this.rigidbody.angularVelocity = Vector3.zero;
				}
			}
			else
			{
				if (this.danceType == ElvinixDanceBehaviour.DanceTypes.AtScreen)
				{
					this.elvinixScaler.SetScaleAtScreen(0f);
					this.rigidbody.position = this.startPosition;
				}
				base.transform.rotation = this.startRotation;
				if (!this.rigidbody.isKinematic)
				{
					this.rigidbody.velocity = Vector3.zero;
					this.rigidbody.angularVelocity = Vector3.zero;
				}
				this.Abort();
			}
		}
		else
		{
			if (this.danceType == ElvinixDanceBehaviour.DanceTypes.AtScreen)
			{
				Ray ray = this.mainCamera.ViewportPointToRay(this.centerViewportPos);
				// AtScreen re-pins the elvinix to the screen point every frame, so it follows
				// camera movement.
				this.rigidbody.position = ray.origin + ray.direction;
			}
			Quaternion faceCamera = Quaternion.LookRotation(this.mainCamera.transform.position - base.transform.position);
			this.rigidbody.MoveRotation(Quaternion.RotateTowards(base.transform.rotation, faceCamera, this.rotationSpeed * dt));
			if (!this.rigidbody.isKinematic)
			{
				this.rigidbody.velocity = Vector3.zero;
				this.rigidbody.angularVelocity = Vector3.zero;
			}
			if (this.timer < this.danceTime)
			{
				// The isDancing flag makes StartDancing run once per activation.
				if (!this.isDancing)
				{
					this.isDancing = true;
					this.StartDancing();
				}
			}
			else
			{
				// isDancing stays true after this, so the later Abort calls StopDancing a second
				// time, and overrides must tolerate that.
				this.StopDancing();
				this.isReturning = true;
				this.timer = 0f;
			}
		}
	}

	protected virtual void StartDancing()
	{
		if (this.animator != null)
		{
			if (!string.IsNullOrEmpty(this.animTriggerParam))
			{
				this.animator.SetTrigger(this.animTriggerParam);
			}
			if (!string.IsNullOrEmpty(this.animBoolParam))
			{
				this.animator.SetBool(this.animBoolParam, true);
			}
		}
	}

	protected virtual void StopDancing()
	{
		if (this.animator != null && !string.IsNullOrEmpty(this.animBoolParam))
		{
			this.animator.SetBool(this.animBoolParam, false);
		}
	}

	public enum DanceTypes
	{
		AtPosition,
		AtScreen
	}
}
