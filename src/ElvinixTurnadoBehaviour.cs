/*
 * Spins elvinix around their shared midpoint in a rising circle of radius 1.5, speeding up to one
 * turn per second. The array overload finds the centre, starts against the first other elvinix and
 * sets the start angle. Each update advances the angle and height and eases the rigidbody toward
 * its point on the circle. The pair ignore collisions with each other until Abort.
 */
using UnityEngine;

public class ElvinixTurnadoBehaviour : ElvinixBehaviour
{
    private const float DegreesAcceleration = 100f;
    private const float MaxDegreesSpeed = 360f;
    private const float HeightPerSec = 0.35f;
    private const float Radius = 1.5f;
    private const float SmoothTime = 0.3f;
    private const float RotationSpeed = 3f;

    public GameObject effectPrefab;
    public AudioClip effectSound;

    float angle = 0;
    float height = 0;
    float speed = 0;
	Vector3 origin = Vector3.zero;
	Vector3 smoothVel = Vector3.zero;

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		Vector3 midPoint = elvinix.transform.position;
        for (int i = 0; i < nemies.Length; i++)
        {
			midPoint += nemies[i].transform.position;
        }
		// The divisor counts the elvinix itself as well as the others.
		midPoint /= nemies.Length + 1;

        // We assume 2 players. Otherwise we would have to guess which two
        // players are closest.
        Initialize(elvinix, nemies[0], activeTime);
        // Setup must come after Initialize, because Initialize resets the origin and angle to
        // zero.
        Setup(midPoint, 0, nemies.Length + 1);

        if (effectPrefab != null)
        {
			Instantiate(effectPrefab, midPoint, Quaternion.identity);
        }

        if (effectSound != null)
        {
			AudioSource.PlayClipAtPoint(effectSound, midPoint);
        }
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
        me.IgnoreCollision(other);
        other.IgnoreCollision(me);
		origin = Vector3.zero;
		angle = 0;
		height = 0;
		speed = 0;
		smoothVel = Vector3.zero;
	}

	public override void Abort()
	{

		me.CollideWith(other);
		other.CollideWith(me);
        base.Abort();
    }


	public void Setup(Vector3 origin, int index, int count)
	{
		// MaxDegreesSpeed doubles as a full circle here: of 2 elvinix, index 0 starts at 0 degrees
		// and index 1 at 180.
		float startAngle = (index / (float)count) * MaxDegreesSpeed;
        Setup(origin, startAngle);
	}

    public void Setup(Vector3 origin, float startAngle)
    {
        this.origin = origin;
        angle = startAngle * Mathf.Deg2Rad;
    }

    protected override void UpdateBehaviour(float dt)
    {
        // Speed rises by 100 degrees per second each second and caps at 360 after 3.6 seconds.
        speed += DegreesAcceleration * dt;
        if (speed > MaxDegreesSpeed)
        {
            speed = MaxDegreesSpeed;
        }

        angle += speed * Mathf.Deg2Rad * dt;
        height += HeightPerSec * dt;
        // The angle is in radians, so it is wrapped at one full turn of 2 pi.
        while (angle > Mathf.PI * 2)
        {
            angle -= Mathf.PI * 2;
        }

		Vector3 target = origin + new Vector3(Mathf.Cos(angle) * Radius, height, Mathf.Sin(angle) * Radius);
		Vector3 look = origin + new Vector3(0, height, 0);
		Vector3 lookDir = look - me.transform.position;

        rigidbody.MovePosition(Vector3.SmoothDamp(rigidbody.position, target, ref smoothVel, SmoothTime));
        // The turn rate scales with spin speed, up to 3 × 360 = 1080 degrees per second.
        rigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(lookDir), RotationSpeed * speed * Time.deltaTime));
        rigidbody.angularVelocity = Vector3.zero;
    }
}
