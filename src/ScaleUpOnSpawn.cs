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
			// Linear scale over spawnTime. For example, with spawnTime 1 and timer 0.25 the scale
			// is 0.25.
			float percent = Mathf.Clamp01(timer / spawnTime);
			transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, percent);
		}
		else
		{
			transform.localScale = Vector3.one;
			// Ends at exactly one, then removes only this component, not the object.
			Destroy(this);
		}
	}
}
