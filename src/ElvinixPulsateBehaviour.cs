using UnityEngine;

public class ElvinixPulsateBehaviour : ElvinixDanceBehaviour
{
    public float pulsateAmount = 0.2f;
    public float pulsatePeriod = 1.0f;
    public bool pulsate = true;
    public bool particles = true;

    private bool isPulsating;
    private Vector3 standardScale = Vector3.zero;

    /// <summary>
    /// Remembers the scale at the start of the dance so StopDancing can restore it exactly.
    /// </summary>
    protected override void StartDancing()
    {
        base.StartDancing();

        isPulsating = pulsate;
        standardScale = transform.localScale;

        if (particles)
        {
            me.ElvinixParticles(true);
        }
    }

    protected override void StopDancing()
    {
        if (particles)
        {
            me.ElvinixParticles(false);
        }

        isPulsating = false;
        transform.localScale = standardScale;

        base.StopDancing();
    }

    protected override void UpdateBehaviour(float dt)
    {
        base.UpdateBehaviour(dt);

        if (isPulsating)
        {
            // The 1.5π phase makes pulse start at 0 when DanceT is 0, so the scale begins at
            // standardScale and peaks at standardScale * pulsateAmount half a period later.
            float pulse = (Mathf.Sin((DanceT * pulsatePeriod) * (2.0f * Mathf.PI) + (Mathf.PI * 1.5f)) * 0.5f + 0.5f);
            transform.localScale = Vector3.Lerp(standardScale, standardScale * pulsateAmount, pulse);
        }
    }
}
