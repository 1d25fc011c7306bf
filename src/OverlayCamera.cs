using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OverlayCamera : MonoBehaviour
{
	private Camera _camera;


	// Use this for initialization
	void Awake()
	{
		_camera = GetComponent<Camera>();

		ElvinixSystem.SetGUICamera(_camera);
	}

	/// <summary>
	/// Runs in LateUpdate so it copies the main camera after that camera has moved this frame.
	/// </summary>
	void LateUpdate()
	{
		Camera mainCamera = Camera.main;
		// Skips syncing while no camera is tagged main or this camera is disabled.
		if (mainCamera != null && _camera.enabled)
		{
			// Sync position and rotation to the main camera.
			transform.position = mainCamera.transform.position;
			transform.rotation = mainCamera.transform.rotation;
			_camera.fieldOfView = mainCamera.fieldOfView;
		}
	}
}
