using UnityEngine;

/// <summary>
/// Water splash settings; every method body is empty, so no splash is played or spawned.
/// </summary>
public class UnitWaterEvents : MonoBehaviour {
	public AudioClip[] waterSplashSounds;
	public GameObject waterSplashPrefab;

	public float checkRadius = 0.7f;
	public float maximumIncomingVelocity = 15;
	public float waterSplashVolume = 1.0f;

	private bool wasUnderWater;
	private Vector3 lastPosition = Vector3.zero;
	
	private void Start() {

	}
	
	private void LateUpdate() {

	}

	private void PlayWaterSplash(Vector3 velocity, float waterLevel) {

	}
}
