/*
 * Gives a tossed object its bouncing physics and keeps it inside the camera view until it settles.
 * When the parent control's state becomes Tossed, OnStateChanged turns on gravity, swaps in the
 * bounce material and enables this component. Update then caps the speed, grows the child's scale
 * back to one and asks the parent for the Reseting state once the body slows or the time limit
 * passes. While active, FixedUpdate pushes the body back whenever it leaves the viewport. Leaving
 * Tossed restores the default material and disables the component again.
 */
using UnityEngine;

[RequireComponent (typeof(ElvinixControl))]
public class ElvinixBouncer : ElvinixStateBehaviour
{
	public PhysicMaterial bouncePhysMaterial = null;
	/// <summary>
	/// Times are in seconds and speeds in units per second; a speed at or below resetUnderVelocity
	/// ends the bounce at once.
	/// </summary>
	public float maxBounceTime = 5.0f, resetUnderVelocity = 0.5f, resetScaleTime = 0.5f, maximumVelocity = 40.0f;
	
	public bool bounceOnViewport = true;
	public float viewportSideReflect = 0.1f, viewportForwardForce = 10.0f, viewportDownwardForce = 5.0f;
	
	private float bounceTimer = 0.0f;
	private Vector3 startScale = Vector3.zero;
	private bool hasScaleOne = false;
	
	private Camera mainCamera = null;
	private PhysicMaterial defaultPhysMaterial = null;

	void Start ()
	{
		mainCamera = Camera.main;
		
		defaultPhysMaterial = GetComponent<Collider>().sharedMaterial;
		
		// The component starts disabled, so Update and FixedUpdate only run after OnStateChanged
		// enables it on Tossed.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float velMag = GetComponent<Rigidbody>().velocity.magnitude;
		
		if(velMag > resetUnderVelocity)
		{
			// Example: a velocity of (30,40,0) has magnitude 50, which is above 40, so it is
			// rescaled to (24,32,0) with its direction kept.
			if(velMag > maximumVelocity)
			{
				Vector3 maxVelocity = GetComponent<Rigidbody>().velocity.normalized*maximumVelocity;
				GetComponent<Rigidbody>().velocity = maxVelocity;
			}
			
			bounceTimer+=Time.deltaTime;
			
			if(bounceTimer >= maxBounceTime)
			{
				StopBouncing();
			}
			
			if(!hasScaleOne)
			{
				if(bounceTimer < resetScaleTime)
				{
					// The scale ramps linearly from the scale captured at the toss; a timer of
					// 0.25 with resetScaleTime 0.5 gives the halfway point.
					float t = bounceTimer/resetScaleTime;
					
					ChildTransform.localScale = Vector3.Lerp(startScale, Vector3.one, t);
				}
				else
				{
					hasScaleOne = true;
					ChildTransform.localScale = Vector3.one;
				}
			}
		}
		else
		{
			StopBouncing();
		}
	}
	
	void FixedUpdate ()
	{
		if(bounceOnViewport)
		{
			Vector3 viewportPos = mainCamera.WorldToViewportPoint(GetComponent<Rigidbody>().position);
			
			if(viewportPos.x < 0.0f || viewportPos.x > 1.0f)
			{
				float velNormal = Vector3.Dot(GetComponent<Rigidbody>().velocity, mainCamera.transform.forward);
				float velTangentX = Vector3.Dot(GetComponent<Rigidbody>().velocity, mainCamera.transform.right);
				float velTangentY = Vector3.Dot(GetComponent<Rigidbody>().velocity, mainCamera.transform.up);
				
				// The sides are x below 0 (sign -1) or above 1 (sign +1). The sideways speed is
				// only reflected when it moves further out; -10 with a factor of 0.1 becomes +1.
				if(Mathf.Sign(viewportPos.x) == Mathf.Sign(velTangentX))
				{
					velTangentX *= -viewportSideReflect;
				}
				
				// The camera-space components are rotated back into world space.
				GetComponent<Rigidbody>().velocity = mainCamera.transform.rotation * new Vector3(velTangentX, velTangentY, velNormal);
			}
			
			if(viewportPos.y < 0.0f || viewportPos.y > 1.0f)
			{
				float velNormalY = Vector3.Dot(GetComponent<Rigidbody>().velocity, mainCamera.transform.up);
				
				// This only acts while the vertical speed points further out of view. The forward
				// push ignores height because y is zeroed before normalizing.
				if(Mathf.Sign(viewportPos.y) == Mathf.Sign(velNormalY))
				{
					Vector3 camLookDir = transform.position - mainCamera.transform.position;
					camLookDir.y = 0;
					camLookDir.Normalize();
										
					Vector3 force = camLookDir * viewportForwardForce;
					force+= (Vector3.down * viewportDownwardForce);
										
					GetComponent<Rigidbody>().AddForce(force);
				}
			}
			
			// A viewport z below 1 means the body is less than one unit in front of the camera, or
			// behind it.
			if(viewportPos.z < 1.0f)
			{
				GetComponent<Rigidbody>().AddForce(mainCamera.transform.forward*viewportForwardForce);
			}
		}
	}
	
	void StopBouncing ()
	{
		Parent.SetState(ElvinixStates.Reseting);
	}
	
	protected override void OnStateChanged (ElvinixStates newState, ElvinixStates oldState)
	{
		if(newState == ElvinixStates.Tossed)
		{
			GetComponent<Rigidbody>().useGravity = true;
			
			GetComponent<Collider>().sharedMaterial = bouncePhysMaterial;
			
			enabled = true;
			
			bounceTimer = 0;
			// The current scale is captured here so the Update lerp starts from it.
			startScale = ChildTransform.localScale;
			hasScaleOne = false;
		}
		else if(oldState == ElvinixStates.Tossed)
		{
			GetComponent<Rigidbody>().useGravity = false;
			
			GetComponent<Collider>().sharedMaterial = defaultPhysMaterial;
			
			enabled = false;
		}
	}
} // Class: ElvinixBouncer
