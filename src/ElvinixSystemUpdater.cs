using UnityEngine;

public class ElvinixSystemUpdater : MonoBehaviour
{
	// Update is called once per frame
	void Update()
	{
		// Driven by unscaled time, so it keeps running while Time.timeScale is zero or slowed.
		ElvinixSystem.Update(Time.unscaledDeltaTime);
	}
}
