/*
 * Egg that sinks until a short downward ray hits something. After aliveTime seconds, or on its
 * first interaction, it hatches a baby turtle, then sinks its egg model for one second and
 * destroys itself. The removeEgg flag switches between the two phases and blocks a second hatch.
 */
using UnityEngine;

public class TurtleEgg :InteractableObject  
{
	public Transform eggTransform;

	float aliveTimer = 0;
	public float aliveTime = 30;

	float removeTimer = 0;

	public GameObject babyTurtlePrefab;

	bool removeEgg = false;

	void Start ()
    {
		aliveTimer = 0;
		removeTimer = 0;
		removeEgg = false;
    }
	
	void Update ()
    {
        if (!removeEgg)
        {
			if(!IsAtGround())
            {
				transform.Translate(new Vector3(0, -0.5f, 0) * Time.deltaTime);
            }

            aliveTimer += Time.deltaTime;
            if (aliveTimer >= aliveTime)
            {
                removeEgg = true;
				if (babyTurtlePrefab != null) SpawnBabyTurtle();
			}
        }
        else
        {
			removeTimer += Time.deltaTime;
			// Only the child egg model sinks now, not the root.
			eggTransform.Translate(new Vector3(0, -0.75f, 0) * Time.deltaTime);
            if (removeTimer > 1f)
            {
                Destroy(gameObject);
            }
        }
    }

    public override bool OnBeginInteraction(Vector3 interactPos)
    {
		if(!removeEgg)
        {
			removeEgg = true;
			if (babyTurtlePrefab != null) SpawnBabyTurtle();
			// Only the interaction that hatches the egg returns true; later calls return false.
			return true;
		}

		return false;
	}

	bool IsAtGround()
    {
		Ray downRay = new Ray(transform.position, Vector3.down);
		// Anything within 0.15 below the pivot counts as ground; no layer mask is given.
		return Physics.Raycast(downRay, 0.15f);
    }

	void SpawnBabyTurtle()
    {
		Instantiate(babyTurtlePrefab, transform.position, Quaternion.identity);
	}
}
