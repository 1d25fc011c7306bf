using UnityEngine;

public class CameraDept : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Makes this camera render a depth texture that shaders can sample.
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
