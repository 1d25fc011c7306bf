using UnityEngine;

/// <summary>
/// Plays start and stop one-shots and a looping engine sound whose volume and pitch follow the
/// per-frame distance moved.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(AudioSource))]
public class TruckSoundController : MonoBehaviour {
	private AudioSource truckAudioSource;
	[SerializeField]
	private AudioClip startSound;
	[SerializeField]
	private AudioClip stopSound;
	[SerializeField]
	private AudioClip moveSound;
	[SerializeField]
	private AnimationCurve movingSpeedVolumeCurve = AnimationCurve.Linear(0, 0.2f, 1, 1);
	[SerializeField]
	private AnimationCurve movingSpeedPitchCurve = AnimationCurve.Linear(0, 0.2f, 1, 1);

	[SerializeField]
	private float maxSpeed = 2;
	private Vector3 lastPosition = Vector3.zero;
	private bool moving = false;
	private float speed = 0;
	private float startStopT = 0;

	private void Start() {
		this.truckAudioSource = GetComponent<AudioSource>();
		this.speed = 0;
		lastPosition = transform.position;
	}

	private void Update() {
		// Speed is distance per frame, not per second, so it depends on frame rate and maxSpeed is
		// in the same units.
		speed = (lastPosition - transform.position).magnitude;
		// Any movement at all counts as moving, so tiny jitter can retrigger start and stop
		// sounds.
		var newMoving = speed > 0;
		lastPosition = transform.position;

		if (moving && !newMoving) {
			if (stopSound != null) {
				truckAudioSource.PlayOneShot(stopSound);
			}

			moving = false;
		}

		if (!moving && newMoving) {
			if (startSound != null) {
				truckAudioSource.PlayOneShot(startSound);
			}

			moving = true;
		}

		if (moving) {
			// Fades in over about 0.2 s while moving and out over about 0.1 s when stopped.
			startStopT += 5 * Time.deltaTime;
			startStopT = Mathf.Clamp01(startStopT);

			// The loop clip is set only when nothing is playing, so a running start one-shot is
			// not cut off.
			if (!truckAudioSource.isPlaying) {
				truckAudioSource.clip = moveSound;
				truckAudioSource.loop = true;
				truckAudioSource.Play();
			}

			speed = Mathf.Clamp(speed, 0, maxSpeed);
			// Speed is clamped first so the curves are evaluated on 0 to 1.
			var speedFactor = speed / maxSpeed;

			float volume = movingSpeedVolumeCurve.Evaluate(speedFactor);
			float pitch = movingSpeedPitchCurve.Evaluate(speedFactor);

			truckAudioSource.volume = volume * startStopT;
			truckAudioSource.pitch = pitch;
		} else {
			startStopT -= 10 * Time.deltaTime;
			startStopT = Mathf.Clamp01(startStopT);

			truckAudioSource.volume = Mathf.Min(truckAudioSource.volume, startStopT);
		}
	}
}
