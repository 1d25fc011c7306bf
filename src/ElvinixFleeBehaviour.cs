public class ElvinixFleeBehaviour : ElvinixBehaviour
{
	private const float FleeSpeed = 5f;

	private const float FleeMaxSpeed = 8f;

	private const float FleeAcceleration = 10f;

	private const float FleeDeacceleration = 10f;

	private const float FleeRotationSpeed = 200f;

	private const float MaxRangeAway = 50f;

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		// The first entry is taken as the other elvinix, so an empty array throws
		// IndexOutOfRangeException.
		this.Initialize(elvinix, nemies[0], this.activeTime);
	}

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
	}

	public override void Abort()
	{
		this.me.CollideWith(this.other);
		this.other.CollideWith(this.me);
		base.Abort();
	}

	protected override void UpdateBehaviour(float dt)
	{
	}

	private void UpdatePosition()
	{
	}

	private void UpdateMoveRotation()
	{
	}
}
