using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Added on demand to the main camera. Sums all active shakes into its localPosition and disables
/// itself once none remain.
/// </summary>
public class ElvinixCameraShake : MonoBehaviour
{
	private int currentStackID = 0;
	private Queue<int> unusedIDs = new Queue<int>();
	private List<ShakeStack> stacks = new List<ShakeStack>();
	
	void Update ()
	{
		if(stacks.Count > 0)
		{
			Vector3 pos = Vector3.zero;
			
			for(int i = 0; i < stacks.Count; i++)
			{
				pos+= stacks[i].Evaluate();
				
				// Stepping back keeps the next stack from being skipped. A removed stack returned
				// zero this frame, so the last removal leaves the position at zero.
				if(stacks[i].RemoveFlag)
				{
					stacks.RemoveAt(i);
					i--;
				}
			}
						
			// Overwrites localPosition outright, so no other local offset survives while shaking.
			transform.localPosition = pos;
		}
		else
		{
			enabled = false;
		}
	}
	
	// Enable a shake every frame
	public static int EnableShake (Vector2 shakeFrequency, float shakeIntensity)
	{
		return EnableShake(shakeFrequency, shakeIntensity, true, 0.5f);
	}
	
	// Enable a shake every frame, shakeInterpolation applies a SmoothDamp over the shake, use shakeSmoothTime to define this
	public static int EnableShake (Vector2 shakeFrequency, float shakeIntensity, bool shakeInterpolation)
	{
		return EnableShake(shakeFrequency, shakeIntensity, shakeInterpolation, 0.5f);
	}
	
	// Manually add a camera shake every frame
	// Applies a frequency and intensity value to the camera's local position every frame
	// Option shakeInterpolation lets you smooth the shake using SmoothDamp (inbetween values)
	// shakeSmoothTime defines how smooth it is (how lagged), lower is sharper
	public static int EnableShake (Vector2 shakeFrequency, float shakeIntensity, bool shakeInterpolation, float shakeSmoothTime)
	{
		// Returns 0 without a main camera. Fresh IDs start at 1, so 0 never names a shake.
		Camera mainCam = Camera.main;
		
		if(mainCam != null)
		{
			ElvinixCameraShake handler = mainCam.GetComponent<ElvinixCameraShake>();
			
			if(handler == null)
			{
				handler = mainCam.gameObject.AddComponent<ElvinixCameraShake>();
			}
			
			int shakeID;
			
			// Use an available ID, if there are unused ones
			if(handler.unusedIDs.Count > 0)
			{
				// Reuses IDs freed by DisableShake.
				shakeID = handler.unusedIDs.Dequeue();
			}
			// Queue the next ID if there are none unused
			else
			{
				shakeID = ++handler.currentStackID;
			}
			
			ShakeStack newStack = new ShakeStack(shakeID, shakeFrequency, shakeIntensity, shakeInterpolation, shakeSmoothTime);
			
			// Reenable the handler if it has been disabled
			if(!handler.enabled)
			{
				handler.enabled = true;
			}
			
			handler.stacks.Add(newStack);
			
			return shakeID;
		}
		else
		{
			return 0;
		}
	}
	
	// Disable all camera shakes
	public static void DisableAllShakes ()
	{
		// -1 is the all-shakes sentinel. IDs stopped this way are never queued for reuse.
		DisableShake(-1);
	}
	
	// Disable a single shake, or all shakes if the provided ID is -1
	public static bool DisableShake (int shakeID)
	{
		Camera mainCam = Camera.main;
		
		if(mainCam != null)
		{
			ElvinixCameraShake handler = mainCam.GetComponent<ElvinixCameraShake>();
			
			if(handler != null)
			{
				// Disable all shakes
				if(shakeID == -1)
				{
					for(int i = 0; i < handler.stacks.Count; i++)
					{
						handler.stacks[i].Stop();
					}
					
					return true;
				}
				// Disable a specific shake given an ID
				else
				{
					// The ID is freed at once even though its stack keeps fading. Stop sets that
					// stack's ID to -1, so a reused ID cannot reach it.
					if(!handler.unusedIDs.Contains(shakeID))
					{
						handler.unusedIDs.Enqueue(shakeID);
					}
					
					// A second call with the same ID finds nothing and returns false.
					ShakeStack stack = handler.GetShakeStack(shakeID);
					
					if(stack != null)
					{
						stack.Stop();
						
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	// Uses an ID to find the targeted stack
	private ShakeStack GetShakeStack (int shakeID)
	{
		for(int i = 0; i < stacks.Count; i++)
		{
			if(stacks[i].ID == shakeID)
			{
				return stacks[i];
			}
		}
		
		return null;
	}
	
	// Class that represents a single camera shake
	private class ShakeStack
	{
		/// <summary>
		/// Fixed duration of both the fade-in and the fade-out, in seconds.
		/// </summary>
		private const float InterpolateTime = 0.5f;
	
		private int shakeID;
		private readonly Vector2 shakeFrequency;
		private readonly float shakeIntensity;
		private readonly bool shakeInterpolate;
		private readonly float shakeSmoothTime;
		
		private bool isStarting = false, isStopping = false, shouldRemove = false;
		private float interpolateTimer = 0;
		
		private Vector3 smoothShakeVel = Vector3.zero;
		private Vector3 currentPosition = Vector3.zero;
		
		public ShakeStack (int shakeID, Vector2 shakeFrequency, float shakeIntensity, bool shakeInterpolate, float shakeSmoothTime)
		{
			this.shakeID = shakeID;
			this.shakeFrequency = shakeFrequency;
			this.shakeIntensity = shakeIntensity;
			this.shakeInterpolate = shakeInterpolate;
			this.shakeSmoothTime = shakeSmoothTime;
			
			// Only non-interpolated shakes ramp in linearly. Interpolated ones rise from zero
			// through SmoothDamp.
			isStarting = !shakeInterpolate;
			interpolateTimer = 0;
		}
		
		public int ID
		{
			get
			{
				return shakeID;
			}
		}
		
		public bool RemoveFlag
		{
			get
			{
				return shouldRemove;
			}
		}
		
		// Evaluate the current position
		public Vector3 Evaluate ()
		{
			if(isStarting)
			{
				// Usually don't need a synced timer between cameras, since it shouldn't matter
				interpolateTimer += Time.deltaTime;
				
				// Cosine on x and sine on y, with frequencies in radians per second and amplitude
				// shakeIntensity.
				Vector3 desiredPosition = new Vector3(Mathf.Cos(Time.time*shakeFrequency.x), Mathf.Sin(Time.time*shakeFrequency.y), 0.0f) * shakeIntensity;
								
				if(interpolateTimer < InterpolateTime)
				{
					float t = interpolateTimer/InterpolateTime;
					
					currentPosition = Vector3.Lerp(Vector3.zero, desiredPosition, t);
				}
				else
				{
					isStarting = false;
					currentPosition = desiredPosition;
				}
			}
			else if(isStopping)
			{
				interpolateTimer += Time.deltaTime;
				
				if(interpolateTimer < InterpolateTime)
				{
					float t = interpolateTimer/InterpolateTime;
					
					// Fades from the position frozen at Stop, not from the live oscillation.
					return Vector3.Lerp(currentPosition, Vector3.zero, t);
				}
				else
				{
					// Update adds this zero and then removes the stack.
					shouldRemove = true;
					
					return Vector3.zero;
				}
			}
			else
			{
				Vector3 newPosition = new Vector3(Mathf.Cos(Time.time*shakeFrequency.x), Mathf.Sin(Time.time*shakeFrequency.y), 0.0f) * shakeIntensity;
				
				if(shakeInterpolate)
				{
					currentPosition = Vector3.SmoothDamp(currentPosition, newPosition, ref smoothShakeVel, shakeSmoothTime);
				}
				else
				{
					currentPosition = newPosition;
				}
			}
			
			return currentPosition;
		}
		
		// Sets the ID to -1, this stack will be removed without possibility of disabling it with its' ID
		public void Stop ()
		{
			shakeID = -1;
			
			// Resetting makes every fade-out last the full 0.5 s, even when a shake is stopped mid
			// fade-in.
			interpolateTimer = 0;
			
			isStarting = false;
			isStopping = true;
		}
	}
} // Class: ElvinixCameraShake
