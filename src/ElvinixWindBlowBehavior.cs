/*
 * When the dance starts, gives every listed elvinix that isn't busy a blow-away behaviour lasting
 * danceTime, reusing an attached one or adding a new one. Each is aimed away from this elvinix and
 * tilted upward. The list comes only from the array overload, and StopDancing clears it.
 */
using UnityEngine;

/// <summary>
/// Dance that blows every idle elvinix in the list away from this one.
/// </summary>
public class ElvinixWindBlowBehavior : ElvinixDanceBehaviour
{
    public float windForce = 5f;

    public ParticleSystem windBlowingParticles;

    ElvinixControl[] blowAwayNemies;

	protected override bool RequireOtherElvinix => false;

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        blowAwayNemies = nemies;

        base.Initialize(elvinix, nemies);
    }

    protected override void StartDancing()
    {
        base.StartDancing();

        if(windBlowingParticles != null)
        {
            windBlowingParticles.Play(true);
        }

        for(int i = 0; i < blowAwayNemies.Length; i++)
        {
            if(blowAwayNemies[i] != null && !blowAwayNemies[i].IsBusy)
            {
                ElvinixWindBlowAwayBehavior windBlowAway = blowAwayNemies[i].GetComponent<ElvinixWindBlowAwayBehavior>();

                if (windBlowAway == null)
                {
                    windBlowAway = blowAwayNemies[i].gameObject.AddComponent<ElvinixWindBlowAwayBehavior>();
                }

                // windVector is set right after this call, and the blow-away update reads it every
                // frame, so the push starts on the first update.
                windBlowAway.Initialize(blowAwayNemies[i], me, danceTime);

                Vector3 windDirection = blowAwayNemies[i].transform.position - me.transform.position;
                windDirection = windDirection.normalized;
                // Adding 0.5 to y and normalizing again lifts the push: flat (1,0,0) becomes about
                // (0.894,0.447,0), roughly 27 degrees upward.
                windDirection.y += 0.5f;
                windDirection = windDirection.normalized;

                windBlowAway.windVector = windDirection * windForce;
            }
		}
    }

    protected override void StopDancing()
    {
        if (windBlowingParticles != null)
        {
            windBlowingParticles.Stop(true);
        }

        blowAwayNemies = null;

        base.StopDancing();
    }
}
