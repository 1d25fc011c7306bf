using UnityEngine;

/// <summary>
/// Plays a splash sound and spawns a splash when the unit enters water: a collider on the "Water" layer within
/// checkRadius of its position. The sound's volume grows with the incoming speed, up to maximumIncomingVelocity.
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
		float waterLevel;
		lastPosition = transform.position;
		wasUnderWater = FindWater(lastPosition, out waterLevel);
	}
	
	private void LateUpdate() {
		float waterLevel;
		Vector3 position = transform.position;
		bool isUnderWater = FindWater(position, out waterLevel);

		// Only the frame it enters water splashes; staying in water does not.
		if (isUnderWater && !wasUnderWater && Time.deltaTime > 0) {
			PlayWaterSplash((position - lastPosition) / Time.deltaTime, waterLevel);
		}

		wasUnderWater = isUnderWater;
		lastPosition = position;
	}

	/// <summary>
	/// True when a water collider lies within checkRadius; the water level is the top of its bounds.
	/// </summary>
	private bool FindWater(Vector3 position, out float waterLevel) {
		waterLevel = 0;
		Collider[] water = Physics.OverlapSphere(position, checkRadius, 1 << LayerMask.NameToLayer("Water"));
		for (int i = 0; i < water.Length; i++) {
			if (i == 0 || water[i].bounds.max.y > waterLevel) {
				waterLevel = water[i].bounds.max.y;
			}
		}
		return water.Length > 0;
	}

	private void PlayWaterSplash(Vector3 velocity, float waterLevel) {
		Vector3 splashPosition = new Vector3(transform.position.x, waterLevel, transform.position.z);
		// Full waterSplashVolume at maximumIncomingVelocity or faster, less when slower.
		float volume = Mathf.Clamp01(velocity.magnitude / maximumIncomingVelocity) * waterSplashVolume;

		AudioClip clip = ElvinixUtility.Random(waterSplashSounds);
		if (clip != null) {
			AudioSource.PlayClipAtPoint(clip, splashPosition, volume);
		}

		if (waterSplashPrefab != null) {
			Instantiate(waterSplashPrefab, splashPosition, Quaternion.identity);
		}
	}
}
