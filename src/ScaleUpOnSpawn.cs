using UnityEngine;

public class ScaleUpOnSpawn : MonoBehaviour
{
	public float spawnTime = 1.0f;

	public AnimationCurve scaleCurve = AnimationCurve.EaseInOut(0,0,1,1);


	private float timer;

	void Start()
	{
		transform.localScale = Vector3.zero;
	}

	// Update is called once per frame
	void Update()
	{
		timer += Time.deltaTime;
		if (timer < spawnTime)
		{
			// Scale along scaleCurve over spawnTime. For example, with spawnTime 1 and timer 0.25 the
			// scale is scaleCurve at 0.25.
			float percent = Mathf.Clamp01(timer / spawnTime);
			transform.localScale = Vector3.one * scaleCurve.Evaluate(percent);
		}
		else
		{
			transform.localScale = Vector3.one;
			// Ends at exactly one, then removes only this component, not the object.
			Destroy(this);
		}
	}
}
