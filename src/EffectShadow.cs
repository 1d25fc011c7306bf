using UnityEngine;

/// <summary>
/// Blob shadow from an orthographic projector held facing straight down under the object.
/// </summary>
public class EffectShadow : MonoBehaviour {
	public float shadowSize=0.5f; 		//how big the shadow should be.. choose:  < 0 is invert sign to > 0 
	private float shadowSizeLast;		//monitor change

	// User
	public Material materialReference;
	public float axisOffsetY;

	// Position offset
	public float positionOffsetX;
	public float positionOffsetY;
	public float positionOffsetZ;

	// Toggle design mode
	public bool isDesignMode=false;

	// Shadow position
	private float positionX;
	private float positionY;
	private float positionZ;

	// Shadow rotation
	private Euler euler;

	// Child projector
	private GameObject shadow;
	private GameObject shadowChild;
	private Projector  projector;	

	/// <summary>
	/// Offsets are read only here, so changing them at runtime has no effect.
	/// </summary>
	void Start () {
		// Create reference object
		shadow = new GameObject ();
		shadow.transform.parent=transform;
		shadow.transform.localPosition=new Vector3(0,0,0);

		//
		// Player position
		//
		positionX = shadow.transform.position.x + positionOffsetX;
		positionY = shadow.transform.position.y + positionOffsetY;
		positionZ = shadow.transform.position.z + positionOffsetZ;

		// Position
		shadow.transform.position = new Vector3(positionX, positionY, positionZ);
		shadow.transform.localScale = new Vector3(1,1,1);
		shadow.name="__shadowOffset";

		// Ensure no deactivation when creation
		isDesignMode=false;

		// Create projector-object
		shadowChild = new GameObject ();
		shadowChild.name="__shadowRotation";
		shadowChild.transform.parent=shadow.transform;
		shadowChild.transform.localPosition=new Vector3(0,0,0);
		shadowChild.transform.localScale=new Vector3(1,1,1);
		shadowChild.transform.eulerAngles=new Vector3(90, axisOffsetY, 0);
		shadowChild.AddComponent<Projector>();  
		projector = shadowChild.GetComponent<Projector>();

		// Assign material
		if(materialReference) {
			projector.material=materialReference;
		} else {
			Debug.Log("Projector shadow assigned to [" + name + "] lacks material");
		}      

		// Projector settings
		if(shadowSize < 0) {
			shadowSize = Mathf.Abs(shadowSize);
		}
		// Projects only 1.2 units down from the offset point, so the shadow appears only on
		// surfaces within that distance.
		projector.nearClipPlane = 0; 
		projector.farClipPlane = 1.2f;         
		projector.orthographic = true; //shape of the shadow
		projector.orthographicSize = shadowSize; // vertical frustum size
	}

	void Update () {
		// Pins the pitch at 90 every frame so parent rotation cannot tip the projector off
		// vertical; yaw and roll are left as they are.
		euler.x = 90;
		euler.y = shadowChild.transform.eulerAngles.y;
		euler.z = shadowChild.transform.eulerAngles.z;
		shadowChild.transform.eulerAngles = euler.xyz;
	}
}
