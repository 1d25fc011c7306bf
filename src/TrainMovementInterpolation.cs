using UnityEngine;

/// <summary>
/// Slides the train along local x over a set time and spins its wheels to match.
/// </summary>
public class TrainMovementInterpolation : MonoBehaviour 
{
	#region attributes
	private float startPos;
	public float wheelspeed	= 3f;
	private float targetPos;
	private float movementTime;
	private float factor;
	private bool easing;
	
	//keep track of state
	private bool IsMoving;
	
	//children references to parts that need to be updated
	private Transform[] wheels = new Transform[13];
	#endregion
	
	#region mono
	/// <summary>
	///  initialize
	///</summary>
	void Start () 
	{
		// Expects 13 children named wheel_0 to wheel_12. A missing child leaves a null that makes
		// the wheel loop throw.
		for (int i=0;i<wheels.Length;i++)
		{
			//save references to wheels
			wheels[i] = gameObject.transform.Find("chairtrain_wheelsrig/main/wheel_" + i);
		}
	}
	#endregion

	#region trigger
	//=======================================================================
	/// <summary>
	/// called to start movement
	/// </summary>
	/// <param name='xTarget'>
	/// X target.
	/// </param>
	/// <param name='time'>
	/// Time.
	/// </param>
	public void startMoveTrain(float xTarget, float time, bool ease)
	{
		factor = 0.0f;
		startPos = gameObject.transform.localPosition.x;
		targetPos = xTarget;
		easing = ease;
		movementTime = time;
		IsMoving = true;
	}
	//=======================================================================
	#endregion

	#region movement
	//------------------------------------
	/// <summary>
	/// move on the x axis
	/// </summary>
	private void interpolateXPos()
	{
		// movementTime must be above 0. A time of 0 gives infinity, which snaps the train to the
		// target on the first frame.
		factor += Time.deltaTime / movementTime;
		float newPos;
		// Clamping sets the exact target on the last frame, so the lerp cannot stop just short of
		// it.
		if (factor >= 1.0f)
		{
			factor = 1.0f;
			newPos = targetPos;
			gameObject.transform.localPosition = new Vector3(newPos,gameObject.transform.localPosition.y,gameObject.transform.localPosition.z);
			IsMoving = false;
		}
		else
		{
			if (easing)
				newPos = Mathf.SmoothStep(startPos,targetPos,factor);
			else
				newPos = Mathf.Lerp(startPos,targetPos,factor);
			gameObject.transform.localPosition = new Vector3(newPos,gameObject.transform.localPosition.y,gameObject.transform.localPosition.z);
		}
		
		interpolateWheelRot();
		
	}
	//------------------------------------
	/// <summary>
	/// increase the rotation of the wheels when moving
	/// </summary>
	private void interpolateWheelRot()
	{
		float speed = 360.0f;
		if (easing)
		{
			// With easing on, wheel speed ramps 0→360 degrees per second over the first quarter
			// and 360→0 over the last. For example, factor 0.125 gives SmoothStep at 0.5, which is
			// 180.
			if (factor< 0.25f){
				speed = Mathf.SmoothStep(0.0f, 360.0f, factor*4);
			}
			else if (factor> 0.75f)
			{
				speed = Mathf.SmoothStep(360f, 0.0f, (factor-0.75f)*4);
			}
			
		}
		
		
		foreach (Transform w in wheels){
			// Rotation is speed × wheelspeed × deltaTime. With the defaults that is 1080 degrees
			// per second.
			w.Rotate((Vector3.up * Time.deltaTime * speed*wheelspeed));
		}
	}
	#endregion
	//------------------------------------
	/// <summary>
	/// return if the train is moving or not
	/// </summary>
	/// <returns>
	/// The is moving.
	/// </returns>
	public bool getIsMoving()
	{
		return IsMoving;
	}
	//------------------------------------
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () 
	{
		if(IsMoving)
			interpolateXPos();

	}
	//------------------------------------
}
