/*
 * Runs a timed hop attack on one other elvinix. Initialize splits activeTime evenly into jumpCount
 * jumps and splits the starting distance into equal steps. Each frame, UpdateBehaviour works out
 * the current jump from the elapsed timer and moves the rigidbody along a sine arc toward that
 * jump's target. Jumps before hitJumpIndex close in on the other elvinix, the hit jumps land on
 * it, and later jumps continue from the recorded hit point and direction. The alreadyCollided
 * guard lets the knock-away run only once, whether UpdateBehaviour or OnCollidedWith triggers it.
 * Abort reverts the collider, animator, material, trail and collision changes made in Initialize.
 */
using System;
using UnityEngine;

/// <summary>
/// Hops toward another elvinix over jumpCount jumps. Jumps hitJumpIndex to hitJumpIndex+hitCount-1
/// land on top of it. After those jumps it is knocked away, and the remaining hops keep going in
/// the same direction.
/// </summary>
public class ElvinixBounceBehaviour : ElvinixBehaviour
{
	public int jumpCount = 6;

	public int hitJumpIndex = 2;

	public int hitCount = 3;

	public float jumpHeight = 3f;

	public float targetJumpHeight = 1.5f;

	public float raycastDistance = 20f;

	public LayerMask jumpLayers = -1;

	public string animTriggerParam;

	public string animBoolParam;

	public float animationSpeed = 1f;

	public bool elvinixTrailActive;

	public bool modifyCollider;

	public Vector3 colliderCenter = Vector3.zero;

	public bool usingChangeMaterial = true;

	public ChangeMaterialHelper changeMaterial;

	public ChangeMeshHelper changeMesh;

	private Animator animator;

	private SphereCollider sphereCollider;

	private Vector3 colliderDefCenter = Vector3.zero;

	private float timer;

	private float timePerJump;

	private float colliderRadius;

	private float colliderOffset;

	private Vector3 lastJumpPosition = Vector3.zero;

	private Vector3 lastJumpDirection = Vector3.zero;

	private float distancePerJump;

	private bool alreadyCollided;

	private Vector3[] lastJumpTarget;

	private int lastJumpIndex;

	private ElvinixOffset otherOffset;

	protected override bool RequireOtherElvinix
	{
		get
		{
			// The other elvinix is reported as needed only until the hit has been handled; after
			// that the remaining jumps use only the stored lastJumpPosition and lastJumpDirection.
			return !this.alreadyCollided;
		}
	}

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		// The target is one random entry of nemies, and the serialized activeTime is used as the
		// duration.
		ElvinixControl other = nemies.Random<ElvinixControl>();
		this.Initialize(elvinix, other, this.activeTime);
	}

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
		base.Initialize(me, other, activeTime);
		// The other elvinix stops colliding with this one until PerformCollisionResponse or Abort
		// calls CollideWith, so the landings on top of it are not blocked.
		other.IgnoreCollision(me);
		me.ElvinixTrail(this.elvinixTrailActive);
		this.animator = me.GetComponentInChildren<Animator>();
		this.timer = 0f;
		// For example, activeTime 3 and jumpCount 6 give 0.5 s per jump. jumpCount must be at
		// least 1 because lastJumpTarget[0] is written below.
		this.timePerJump = activeTime / this.jumpCount;
		this.colliderRadius = 0f;
		this.colliderOffset = 0f;
		this.sphereCollider = (me.GetComponent<Collider>() as SphereCollider);
		if (this.sphereCollider != null)
		{
			this.colliderDefCenter = this.sphereCollider.center;
			this.colliderRadius = this.sphereCollider.radius;
			// colliderOffset is the height of the pivot above the ground hit that makes the sphere
			// rest on the surface. With radius 0.5 and colliderCenter.y 0.2 it is 0.3. Without a
			// SphereCollider both values stay 0 and the pivot sits on the ground.
			this.colliderOffset = this.colliderRadius;
			if (this.modifyCollider)
			{
				this.sphereCollider.center = this.colliderCenter;
				this.colliderOffset -= this.colliderCenter.y;
			}
		}
		float distance = Vector3.Distance(me.transform.position, other.transform.position);
		// The step length is fixed from the starting distance, so 12 units over 6 jumps gives 2
		// units per hop even if the other elvinix moves later.
		this.distancePerJump = distance / this.jumpCount;
		this.alreadyCollided = false;
		// Slot i holds the start point of jump i, and slot 0 is where the elvinix begins.
		this.lastJumpTarget = new Vector3[this.jumpCount];
		this.lastJumpTarget[0] = me.transform.position;
		this.lastJumpIndex = 0;
		if (this.animator != null)
		{
			this.animator.speed = this.animationSpeed;
			if (!string.IsNullOrEmpty(this.animTriggerParam))
			{
				this.animator.SetTrigger(this.animTriggerParam);
			}
			if (!string.IsNullOrEmpty(this.animBoolParam))
			{
				this.animator.SetBool(this.animBoolParam, true);
			}
		}
		if (this.usingChangeMaterial && this.changeMaterial != null)
		{
			this.changeMaterial.ChangeMaterial();
		}
		if (this.changeMesh != null)
		{
			this.changeMesh.ChangeMesh();
		}
		// The bounce override on the other's ElvinixOffset is switched off again at the hit
		// response or in Abort.
		this.otherOffset = other.GetComponent<ElvinixOffset>();
		if (this.otherOffset != null)
		{
			this.otherOffset.OverrideBounceOnCollision(true);
		}
	}

	public override void Abort()
	{
		if (this.otherOffset != null)
		{
			this.otherOffset.OverrideBounceOnCollision(false);
			this.otherOffset = null;
		}
		// This restores the collisions that Initialize disabled on the other elvinix and clears
		// the hit flag so a later activation starts fresh.
		this.other.CollideWith(this.me);
		this.alreadyCollided = false;
		this.rigidbody.angularVelocity = Vector3.zero;
		this.rigidbody.velocity = Vector3.zero;
		if (this.animator != null)
		{
			this.animator.speed = 1f;
			if (!string.IsNullOrEmpty(this.animBoolParam))
			{
				this.animator.SetBool(this.animBoolParam, false);
			}
		}
		if (this.sphereCollider != null && this.modifyCollider)
		{
			this.sphereCollider.center = this.colliderDefCenter;
		}
		if (this.usingChangeMaterial && this.changeMaterial != null)
		{
			this.changeMaterial.AbortChanging();
		}
		this.me.ElvinixTrail(false);
		base.Abort();
	}

	protected override void UpdateBehaviour(float dt)
	{
		this.timer += dt;
		// With timer 1.3 and timePerJump 0.5 this gives jump 2 at progress 0.6. A new jump index
		// fires an upward FakeCollision, including the index that equals jumpCount just before
		// Abort.
		int jumpIndex = Mathf.FloorToInt(this.timer / this.timePerJump);
		if (jumpIndex > this.lastJumpIndex)
		{
			this.lastJumpIndex = jumpIndex;
			this.me.FakeCollision(null, new Vector3(0f, 15f, 0f));
		}
		// Stops once every jump is done, before jumpIndex can index past lastJumpTarget.
		if (jumpIndex >= this.jumpCount)
		{
			this.Abort();
			return;
		}
		// With hitJumpIndex 2 and hitCount 3, jumps 2, 3 and 4 land on the other elvinix.
		bool landsOnOther = jumpIndex >= this.hitJumpIndex && jumpIndex < this.hitJumpIndex + this.hitCount;
		Vector3 jumpTarget;
		Vector3 jumpDirection;
		if (jumpIndex < this.hitJumpIndex + this.hitCount)
		{
			Vector3 toOther = this.other.transform.position - this.me.transform.position;
			toOther.y = 0f;
			toOther.Normalize();
			if (jumpIndex < this.hitJumpIndex)
			{
				// The approach target lies on the line to the other elvinix and stays short of it
				// by the steps still left. With distancePerJump 2 and hitJumpIndex 2, jump 0 aims
				// 4 units short and jump 1 aims 2 units short.
				jumpTarget = this.other.transform.position - toOther * this.distancePerJump * (this.hitJumpIndex - jumpIndex);
				jumpDirection = toOther;
			}
			else if (!this.alreadyCollided)
			{
				jumpTarget = this.other.transform.position;
				jumpDirection = toOther;
			}
			else
			{
				// After OnCollidedWith has already handled the hit during the last hit jump, that
				// jump keeps aiming at the recorded hit point.
				jumpTarget = this.lastJumpPosition;
				jumpDirection = this.lastJumpDirection;
			}
		}
		else
		{
			// If the hit jumps end without a contact, the response is forced here so that
			// lastJumpPosition and lastJumpDirection are set before the next line uses them.
			if (!this.alreadyCollided)
			{
				this.alreadyCollided = true;
				this.PerformCollisionResponse(this.other);
			}
			// Each jump after the hit moves one more step past the hit point. With hit jumps 2 to
			// 4 and distancePerJump 2, jump 5 aims 2 units beyond it and jump 6 aims 4 units
			// beyond it.
			jumpTarget = this.lastJumpPosition + this.lastJumpDirection * this.distancePerJump * (jumpIndex - (this.hitJumpIndex + this.hitCount - 1));
			jumpDirection = this.lastJumpDirection;
		}
		RaycastHit raycastHit;
		// The ray starts raycastDistance/2 above the target and is cast down raycastDistance, so
		// ground within 10 units above or below is found at the default of 20. On a miss the
		// target keeps its unsnapped height.
		if (Physics.Raycast(jumpTarget + new Vector3(0f, this.raycastDistance * 0.5f, 0f), Vector3.down, out raycastHit, this.raycastDistance, this.jumpLayers))
		{
			jumpTarget = raycastHit.point + new Vector3(0f, this.colliderOffset, 0f);
			if (landsOnOther)
			{
				// On the hit jumps the target is raised by 0.9 of the radius so the elvinix rests
				// on top of the other.
				jumpTarget.y += this.colliderRadius * 0.9f;
			}
		}
		// This frame's target becomes the start point of the next jump. Because it is rewritten
		// every frame, the next jump begins where this one last aimed. The final jump has no slot
		// to write.
		if (jumpIndex + 1 < this.lastJumpTarget.Length)
		{
			this.lastJumpTarget[jumpIndex + 1] = jumpTarget;
		}
		float jumpProgress = this.timer / this.timePerJump;
		jumpProgress -= jumpIndex;
		jumpProgress = Mathf.Clamp01(jumpProgress);
		Vector3 position = Vector3.Lerp(this.lastJumpTarget[jumpIndex], jumpTarget, jumpProgress);
		// Approach and post-hit jumps, and the first hit jump, use jumpHeight. The repeated hops
		// on the other elvinix use the lower targetJumpHeight. The sine offset is 0 at both ends
		// of a jump and peaks at progress 0.5.
		if (!landsOnOther || jumpIndex == this.hitJumpIndex)
		{
			position.y += this.jumpHeight * Mathf.Sin(jumpProgress * Mathf.PI);
		}
		else
		{
			position.y += this.targetJumpHeight * Mathf.Sin(jumpProgress * Mathf.PI);
		}
		Quaternion targetRotation = Quaternion.LookRotation(jumpDirection);
		this.rigidbody.MovePosition(position);
		// Rotation is turned by me.Settings.rotationSpeed degrees per second using Time.deltaTime,
		// not dt.
		this.rigidbody.MoveRotation(Quaternion.RotateTowards(base.transform.rotation, targetRotation, this.me.Settings.rotationSpeed * Time.deltaTime));
	}

	/// <summary>
	/// Returns false when a elvinix was hit and handled here. Hits from the other count only from the
	/// last hit jump on, and only once. Any other elvinix is always knocked away.
	/// </summary>
	public override bool OnCollidedWith(ElvinixControl elvinix, Vector3 relativeVelocity)
	{
		if (elvinix != null)
		{
			if (elvinix == this.other)
			{
				// The jump index is computed with the same formula as in UpdateBehaviour, so both
				// agree on when the last hit jump has started.
				int jumpIndex = Mathf.FloorToInt(this.timer / this.timePerJump);
				if (!this.alreadyCollided && jumpIndex >= this.hitJumpIndex + this.hitCount - 1)
				{
					this.alreadyCollided = true;
					this.PerformCollisionResponse(this.other);
				}
			}
			else
			{
				this.PerformCollisionResponse(elvinix);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Pushes elvinix in a random horizontal direction with a small upward part, at about 15.7 units
	/// of force. For the other, it also records the hit point and direction used by the later
	/// jumps.
	/// </summary>
	private void PerformCollisionResponse(ElvinixControl elvinix)
	{
		if (elvinix == this.other)
		{
			Vector3 forward = this.other.transform.position - this.me.transform.position;
			forward.y = 0f;
			forward.Normalize();
			// The hit point is the other's position at the moment of the response, and the
			// direction is the horizontal line from this elvinix to it.
			this.lastJumpPosition = this.other.transform.position;
			this.lastJumpDirection = forward;
			elvinix.CollideWith(this.me);
			if (this.otherOffset != null)
			{
				this.otherOffset.OverrideBounceOnCollision(false);
			}
		}
		// The angle is uniform over a full circle, so the knock goes in any horizontal direction
		// with a fixed 0.3 upward component before scaling by 15.
		float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
		Vector3 force = new Vector3(Mathf.Cos(angle), 0.3f, Mathf.Sin(angle)) * 15f;
		elvinix.FakeCollision(this.me, force);
	}
}
