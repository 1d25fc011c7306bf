using UnityEngine;

/// <summary>
/// Used for starting and stopping particle systems on an animated Elvinix
/// </summary>
public class ElvinixParticlesBehaviour : ElvinixDanceBehaviour {
	public ParticleSystem particleSystem;
	
    /// <summary>
    /// stop the particle system after the elvinix behaviour is over
    /// </summary>
	public bool stopAtAbort = true;
	
	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime) {
        base.Initialize(me, other, activeTime);
        // Play(true) also starts the child particle systems.
        particleSystem.Play(true);
	}
	
	public override void Abort() {
        if (stopAtAbort)
        {
            // With stopAtAbort false, the effect keeps playing after the behaviour ends.
            particleSystem.Stop();
        }
        base.Abort();
	}
}
