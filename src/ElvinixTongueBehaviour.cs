/*
 * Dance behaviour that shows a tongue object only between StartDancing and StopDancing. While it
 * is shown, the tongue's local z scale is stretched from pullCurve, scaled by tongueMaxLength.
 */
using UnityEngine;

public class ElvinixTongueBehaviour : ElvinixDanceBehaviour
{
	public Transform tongueTransform;
	public float tongueMaxLength = 7f;

	public AnimationCurve pullCurve;
	public int tonguePullCount = 2;
	private bool isPullingTongue;

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);
		isPullingTongue = false;
	}

    protected override void StartDancing()
    {
        base.StartDancing();

		isPullingTongue = true;
		tongueTransform.gameObject.SetActive(true);
		// A z scale of zero starts the tongue fully retracted until the first update.
		tongueTransform.localScale = new Vector3(1, 1, 0);
    }

    protected override void StopDancing()
    {
		tongueTransform.gameObject.SetActive(false);
		isPullingTongue = false;

		base.StopDancing();
    }

    protected override void UpdateBehaviour(float dt)
    {
        base.UpdateBehaviour(dt);

		if(isPullingTongue)
        {
			// Multiplying DanceT by tonguePullCount replays the curve: with 2 pulls, the curve
			// input moves twice as far as DanceT does.
			float t = DanceT * tonguePullCount;
			float curveValue = pullCurve.Evaluate(t);
			tongueTransform.localScale = new Vector3(1, 1, curveValue * tongueMaxLength);
        }
    }
}
