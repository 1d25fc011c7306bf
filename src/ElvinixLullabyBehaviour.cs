using UnityEngine;

/// <summary>
/// This behaviour is used if a Elvinix starts dancing with Equipment. 
/// After the dance ends, the behaviour removes the equipment.
/// That Elvinix will end up dance for a certain time and make other Nemies sleep!
/// </summary>
public class ElvinixLullabyBehaviour : ElvinixEquipDanceBehaviour
{
    /// <summary>
    /// Overwritten Sleep particles for the Nemies which will fall asleep
    /// Note: if left empty, the standard Elvinix sleep particle is used
    /// </summary>
    public GameObject othersSleepingParticles;

    /// <summary>
    /// the distance to the ground in which the Elvinix drops
    /// </summary>
    public float distanceFromGround;

    private ElvinixControl[] nemiesToSleep;

    /// <summary>
    /// the time in seconds that the other Elvinix will sleep
    /// </summary>
    public float sleepTime = 4f;

    /// <summary>
    /// if true, it will drop to the ground when put to sleep
    /// </summary>
    public bool othersFallToGround = true;

    public LayerMask groundLayers = -1;

    protected override bool RequireOtherElvinix { get { return false; } }

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // The 0.5s is added on top of out, dance and back; with movementTime 1 and danceTime 3 the
        // total is 5.5s.
        activeTime = movementTime * 2 + danceTime + 0.5f;
        Initialize(elvinix, null, activeTime);
        // The creatures to put to sleep are only stored here and handled in StartDancing, so a
        // null list throws there.
        nemiesToSleep = nemies;
    }

    protected override void StartDancing()
    {
        base.StartDancing();

        for (int i = 0; i < nemiesToSleep.Length; i++)
        {
            // Busy creatures are skipped so their current behaviour is not interrupted.
            if (nemiesToSleep[i] != null && !nemiesToSleep[i].IsBusy)
            {
                var behaviour = nemiesToSleep[i].GetComponent<ElvinixSleepBehaviour>();
                if(behaviour == null)
                {
                    behaviour = nemiesToSleep[i].gameObject.AddComponent<ElvinixSleepBehaviour>();
                }
                // A null particle value is also copied over, which per the field's doc means the
                // standard sleep particle is used.
                behaviour.sleepingParticles = othersSleepingParticles;
                behaviour.fallToGround = othersFallToGround;
                behaviour.groundLayers = groundLayers;
                behaviour.distanceFromGround = distanceFromGround;
                behaviour.Initialize(nemiesToSleep[i], me, sleepTime);
            }
        }
    }

    protected override void StopDancing()
    {
        // The reference is dropped so a later dance cannot reuse a stale list.
        nemiesToSleep = null;

        base.StopDancing();
    }
}
