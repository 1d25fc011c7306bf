using UnityEngine;

/// <summary>
/// Animation event receivers; all bodies are empty, so the events are accepted and ignored.
/// </summary>
public class CharacterEvents : MonoBehaviour {
	private void OnWalkStep() {

	}

	private void OnLand() {

	}

	private void OnSoftLand() {

	}
}
