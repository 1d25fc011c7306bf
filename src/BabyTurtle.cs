/*
 * Walks a creature from where it spawns toward one random point within movementRange on the
 * horizontal plane. Start picks that target once. Each Update speeds the creature up, moves it
 * toward the target, drops it onto any ground hit below, and then turns it toward the distance it
 * actually moved that frame.
 */
using UnityEngine;

public class BabyTurtle : MonoBehaviour 
{
    public LayerMask groundLayer;

	float currentVelocity = 0;
	public float movementSpeed = 2f;
	public float acceleration = 0.2f;
	public float movementRange = 25f;

	Vector3 movementTarget = Vector3.zero;
	Vector3 lastPosition = Vector3.zero;

	void Start () 
	{
		lastPosition = movementTarget;
		movementTarget = FindMovementTarget();
	}
	
	void Update () 
	{
		lastPosition = transform.position;

		if(currentVelocity < movementSpeed)
        {
			// Speed grows by acceleration per second and is capped at movementSpeed, so with the
			// defaults of 0.2 and 2 it reaches full speed after 10 seconds.
			currentVelocity += acceleration * Time.deltaTime;
			currentVelocity = Mathf.Clamp(currentVelocity, 0, movementSpeed);
        }

		// This vector runs from the turtle to the target, in world space.
		Vector3 dir = movementTarget - transform.position;
		transform.Translate(dir.normalized * currentVelocity * Time.deltaTime, Space.World);

		if(Physics.Raycast(transform.position + Vector3.up, Vector3.down, out RaycastHit hitInfo, 2f, groundLayer))
        {
			transform.position = hitInfo.point;
        }

		Vector3 movementDir = transform.position-lastPosition;
		Quaternion newRotation = Quaternion.LookRotation(movementDir.normalized);
		// The heading comes from this frame's real displacement, ground snap included, and the
		// turn is capped at 150 degrees per second.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, 150 * Time.deltaTime);
	}

	Vector3 FindMovementTarget()
    {
		Vector2 randPos = Random.insideUnitCircle;
		Vector3 offset = new Vector3(randPos.x, 0, randPos.y);
		return transform.position + (offset * movementRange);
    }
}
