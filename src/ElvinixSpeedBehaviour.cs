/*
 * Passive behaviour that adds speedMod to the elvinix's SpeedMod while it runs and takes it off
 * again in Abort. It can also switch on the elvinix trail and drop trail objects at a fixed
 * interval. The isActive flag guards both the addition and the removal, so repeated starts don't
 * stack the bonus.
 */
using UnityEngine;

public class ElvinixSpeedBehaviour : ElvinixBehaviour
{
    public float speedMod;
    public bool activateElvinixTrail;

    public bool spawnTrailObject = false;

    public bool orientTrailObjectAlongGround;

    public float groundYOffset = 0.07f;
    public float trailObjectSpawnDelay;

    public LayerMask trailObjectGroundMask;
    public GameObject trailObjectPrefab;

    bool isActive;

    protected override bool RequireOtherElvinix => false;

    protected override bool PassiveBehaviour => true;

    protected override bool UsePhysics => false;

    float trailObjectSpawnTimer = 0f;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // Returning early while the behaviour is active keeps the array overload from starting it
        // a second time.
        if (isActive) return;

        // activeTime here is the behaviour's own member, so its configured duration is passed back
        // in.
        Initialize(elvinix, null, activeTime);
    }


    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        if (!isActive)
        {
            isActive = true;
            this.me.SpeedMod += speedMod;
        }

        if (activateElvinixTrail)
        {
            this.me.ElvinixTrail(true);
        }
    }

    public override void Abort()
    {
        me.ElvinixTrail(false);

        if (isActive)
        {
            this.me.SpeedMod -= speedMod;
            isActive = false;
        }
        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
	{
        trailObjectSpawnTimer += dt;
        if (trailObjectSpawnTimer >= trailObjectSpawnDelay)
        {
            // Subtracting the delay instead of zeroing the timer keeps the leftover time: with a
            // delay of 0.5 and an accumulated 0.6, the next spawn comes after 0.4 more seconds.
            trailObjectSpawnTimer -= trailObjectSpawnDelay;
            SpawnTrailObject();
        }
	}

    void SpawnTrailObject()
    {
        if (!spawnTrailObject || trailObjectPrefab == null) return;


        GameObject go = Instantiate(trailObjectPrefab, me.transform.position, trailObjectPrefab.transform.rotation);
        if (orientTrailObjectAlongGround)
        {
            // The ray starts 0.3 above the pivot and reaches 2 down, so ground up to 1.7 below is
            // found. On a miss the object keeps the elvinix's position and the prefab's rotation.
            if (Physics.Raycast(me.transform.position + (Vector3.up * 0.3f), Vector3.down, out RaycastHit hitInfo, 2f, trailObjectGroundMask))
            {
                go.transform.position = hitInfo.point + (Vector3.up * groundYOffset);

                // From http://forum.unity3d.com/threads/how-do-i-smoothly-transition-to-my-surface-normal.67927/
                // rotation from -up vector (mesh) to the surface normal
                Vector3 direction = me.transform.forward;
                // Heading is flattened to the horizontal so the object's forward follows the
                // elvinix's facing, not its pitch.
                direction.y = 0;
                direction = direction.normalized;
                Vector3 surfaceNormal = hitInfo.normal;
                // Crossing the heading with the normal gives a sideways axis, and crossing back
                // gives a forward that lies in the surface plane while still following the
                // heading.
                Vector3 right = Vector3.Cross(direction, surfaceNormal);
                Vector3 forward = Vector3.Cross(surfaceNormal, right);
                go.transform.rotation = Quaternion.LookRotation(forward);
            }
        }
    }
}
