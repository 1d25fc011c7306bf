using UnityEngine;

public class ElvinixFleeBehaviour : ElvinixBehaviour
{
	private const float FleeSpeed = 5f;

	private const float FleeMaxSpeed = 8f;

	private const float FleeAcceleration = 10f;

	private const float FleeDeacceleration = 10f;

	private const float FleeRotationSpeed = 200f;

	private const float MaxRangeAway = 50f;

	private float speed;

	private float lastDistance;

	private Vector3 fleeDirection = Vector3.zero;

	private Vector3 startPosition = Vector3.zero;

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		// The first entry is taken as the other elvinix, so an empty array throws
		// IndexOutOfRangeException.
		this.Initialize(elvinix, nemies[0], this.activeTime);
	}

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
		base.Initialize(me, other, activeTime);
		// Collisions are ignored in both directions while fleeing and restored in Abort.
		me.IgnoreCollision(other);
		other.IgnoreCollision(me);
		this.speed = 0f;
		this.fleeDirection = Vector3.zero;
		this.startPosition = me.transform.position;
		this.lastDistance = float.MaxValue;
	}

	public override void Abort()
	{
		this.me.CollideWith(this.other);
		this.other.CollideWith(this.me);
		base.Abort();
	}

	protected override void UpdateBehaviour(float dt)
	{
		this.UpdatePosition();
		this.UpdateMoveRotation();
	}

	private void UpdatePosition()
	{
		// Flees over the ground plane, straight away from the other; when right above or below it
		// the last direction is kept.
		Vector3 away = this.me.transform.position - this.other.transform.position;
		away.y = 0f;
		float distance = away.magnitude;
		if (distance > 0f)
		{
			this.fleeDirection = away / distance;
		}

		// Speeds up towards FleeMaxSpeed while the other gains on it, and brakes back to FleeSpeed
		// while it gets away.
		float targetSpeed = distance < this.lastDistance ? FleeMaxSpeed : FleeSpeed;
		float rate = this.speed < targetSpeed ? FleeAcceleration : FleeDeacceleration;
		this.speed = Mathf.MoveTowards(this.speed, targetSpeed, rate * Time.deltaTime);
		this.lastDistance = distance;

		// The step is clamped to MaxRangeAway around the start point, so at that edge the creature
		// slides along it. Physics velocities are cleared so only this step moves it.
		Vector3 next = this.rigidbody.position + this.fleeDirection * this.speed * Time.deltaTime;
		this.rigidbody.velocity = Vector3.zero;
		this.rigidbody.angularVelocity = Vector3.zero;
		this.rigidbody.MovePosition(this.startPosition + Vector3.ClampMagnitude(next - this.startPosition, MaxRangeAway));
	}

	private void UpdateMoveRotation()
	{
		// Turns away from the other, towards where it runs, at most FleeRotationSpeed degrees per
		// second.
		if (this.fleeDirection != Vector3.zero)
		{
			Quaternion targetRotation = Quaternion.LookRotation(this.fleeDirection);
			this.rigidbody.MoveRotation(Quaternion.RotateTowards(this.rigidbody.rotation, targetRotation, FleeRotationSpeed * Time.deltaTime));
		}
	}
}
