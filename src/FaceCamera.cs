using UnityEngine;

/// <summary>
/// Turns the object to face the same way as the camera rather than towards the camera's position.
/// </summary>
public class FaceCamera : MonoBehaviour {
	
	//camera to face
	Camera referenceCamera;

	/// <summary>
	/// The camera field is never assigned here, so Camera.main is always used; with no camera
	/// tagged main, Update throws.
	/// </summary>
	void Awake () {

		//fall back to the main camera
		if (!referenceCamera)
			referenceCamera = Camera.main;

	}
	void Update () {

		//create a direction based on origins before rotation position and after rotation position
		//to use it as a direction to the camera
		Vector3 positionTowardsCamera = transform.position + referenceCamera.transform.rotation * Vector3.back;

		//border/limitation on rotation direction 
		Vector3 rotationDirection = referenceCamera.transform.rotation * Vector3.up;

		//execute rotation
		transform.LookAt(positionTowardsCamera, rotationDirection);
	}
}
