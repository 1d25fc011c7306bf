using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the elvinix state and forwards every change to all ElvinixStateBehaviour components on
/// this object.
/// </summary>
[RequireComponent(typeof(ElvinixAnimator), typeof(ElvinixOffset), typeof(ElvinixRotator))]
public class ElvinixControl : MonoBehaviour
{
	// The type of elvinix
	private ElvinixTypes elvinixType;
	
	// The state behaviour components
	private ElvinixStateBehaviour[] stateBehaviours;
	
	// The state the elvinix is in
	private ElvinixStates elvinixState;
	
	// The child transform - used for visuals
	private Transform childTransform = null;
	
	[SerializeField]
	private ElvinixSettings settings = null;
	
	// <ELVINIX CONTROLLERS>
	
	private ElvinixBehaviourControl behaviourControl;
	
	private DestroyScaleDown destroyer;
	
	private ElvinixHitDetector hitDetector;
	
	private ElvinixTrail elvinixTrail;
	
	private ElvinixAutoCollector autoCollector;
	
	private ElvinixMovement elvinixMovement;
	
	private Renderer[] childRenderers;
	
	private ParticleSystem elvinixParticles;
	
	// </ELVINIX CONTROLLERS>
	
	// Reveal rules (what affects the elvinix or not)
	
	private List<string> elvinixDefines = null;
	
	// -------------
	// / getters & setters
	// -------------
	
	public ElvinixTypes ElvinixType
	{
		get{
			return this.elvinixType;
		}
		
		set
		{
			this.elvinixType = value;
		}
	}
	
	public char ElvinixCharacter
	{
		get
		{
			// Enum value 0 gives 'A' and 2 gives 'C'.
			return (char)('A' + (int)elvinixType);
		}
	}
	
	public ElvinixStates ElvinixState
	{
		get
		{
			return this.elvinixState;
		}
	}
	
	public Transform ChildTransform
	{
		get
		{
			return childTransform;
		}
		set
		{
			childTransform = value;
		}
	}
	
	public bool DetectCollisions
	{
		get
		{
			// hitDetector is assigned in Start, so this throws before Start has run.
			return hitDetector.DetectCollisions;
		}
		
		set
		{
			hitDetector.DetectCollisions = value;
		}
	}
	
	public bool PhysicsActive
	{
		get
		{
			// Always reports true, and the setter ignores its value.
			return true;
		}
		set
		{
			// no-op
		}
	}
	
	public bool PhysicsKinematic
	{
		get
		{
			return GetComponent<Rigidbody>().isKinematic;
		}
		
		set
		{
			GetComponent<Rigidbody>().isKinematic = value;
		}
	}
	
	public bool UseGravity
	{
		get
		{
			return GetComponent<Rigidbody>().useGravity;
		}
		set
		{
			GetComponent<Rigidbody>().useGravity = value;
		}
	}
	
	public float SpeedMod
	{
		get
		{
			// Falls back to 1 when there is no ElvinixMovement.
			return elvinixMovement == null ? 1.0f : elvinixMovement.SpeedMod;
		}
		
		set
		{
			if(elvinixMovement != null)
			{
				elvinixMovement.SpeedMod = value;
			}
		}
	}
	
	public ElvinixSettings Settings
	{
		get
		{
			return settings;
		}
	}
	
	// Is the elvinix busy, without the behaviours being interpreted as busy (used to block new behaviours)
	// e.g. behaviours are random actions, but should not be blocked but the user or other behaviours
	public bool IsBusyWithoutBehaviour
	{		
		get
		{
			// Everything except the four free states counts as busy.
			return elvinixState != ElvinixStates.Flying && elvinixState != ElvinixStates.Walking && elvinixState != ElvinixStates.Climbing && elvinixState != ElvinixStates.Behaviour;
		}
	}
	
	public bool IsBusy
	{
		get
		{
			return IsBusyWithoutBehaviour || elvinixState == ElvinixStates.Behaviour;
		}
	}
	
	// -------------
	// / messages
	// -------------
	
	void Awake ()
	{
		destroyer = GetComponent<DestroyScaleDown>();
		
		// Registered in Awake so the system knows it before any Start. OnDestroy unregisters it.
		ElvinixSystem.OnSpawnedElvinix(this);
		
		if(childTransform == null)
		{
			// Visuals default to the first child, or to this transform when it has none.
			if(transform.childCount > 0)
			{
				childTransform = transform.GetChild(0);
			}
			else
			{
				childTransform = transform;
			}
		}
	}
	
	// Evaluate on the first frame, to let ElvinixMovement set its' values first (Will overwrite them if started on walking)
	IEnumerator Start ()
	{		
		hitDetector = GetComponent<ElvinixHitDetector>();
		
		elvinixTrail = GetComponent<ElvinixTrail>();
		
		autoCollector = GetComponent<ElvinixAutoCollector>();
		
		elvinixMovement = GetComponent<ElvinixMovement>();
		
		stateBehaviours = GetComponents<ElvinixStateBehaviour>();
		
		for(int i = 0; i < stateBehaviours.Length; i++)
		{
			stateBehaviours[i].SetParent(this);
		}
		
		childRenderers = GetComponentsInChildren<Renderer>(true);
		
		behaviourControl = GetComponentInChildren<ElvinixBehaviourControl>();
		
		elvinixParticles = GetComponentInChildren<ParticleSystem>();
		
		// Waiting one frame lets ElvinixMovement set its values first. The broadcast below then
		// sends the initial state to every behaviour, even if the state never changed.
		yield return null;
		
		for(int i = 0; i < stateBehaviours.Length; i++)
		{
			stateBehaviours[i].SetState(elvinixState);
		}
	}
	
	void OnDestroy ()
	{
		ElvinixSystem.OnDespawnedElvinix(this);
	}
	
	// -------------
	// / functions
	// -------------
	
	public void SetStateIfState (ElvinixStates setState, ElvinixStates ifState)
	{		
		if(elvinixState == ifState)
		{			
			SetState(setState);
		}
	}
	
	public void SetStateIfState (ElvinixStates setState, params ElvinixStates[] ifStates)
	{
		if(ifStates != null)
		{
			bool isState = false;
		
			// Check if current state is among the list
			for(int i = 0; i < ifStates.Length; i++)
			{
				if(elvinixState == ifStates[i])
				{
					isState = true;
					break;
				}
			}
			
			if(isState)
			{
				SetState(setState);
			}
		}
	}
	
	public void SetState (ElvinixStates state)
	{
		// Only set state of the state is actually changed
		if(elvinixState != state)
		{
			elvinixState = state;
						
			Debug.Log("New state: "+state);
			
			// Call subscribing behaviours that implements the OnStateChanged function
			if(stateBehaviours != null)
			{
				for(int i = 0; i < stateBehaviours.Length; i++)
				{
					stateBehaviours[i].SetState(state);
				}
			}
		}
	}
	
	public void Despawn (bool instant)
	{
		Despawn(instant, transform.position);
	}
	
	public void Despawn (bool instant, Vector3 endPosition)
	{
		// With no DestroyScaleDown, even a non-instant despawn destroys immediately. Only the
		// animated path guards against repeated calls.
		if(instant || destroyer == null)
		{
			SetState(ElvinixStates.Despawning);
			
			Destroy(gameObject);
		}
		else
		{
			if(elvinixState != ElvinixStates.Despawning)
			{
				SetState(ElvinixStates.Despawning);
			
				destroyer.Activate(endPosition);
			}
		}
	}
	
	// Avoid any collisions with the targeted elvinix
	public void IgnoreCollision (ElvinixControl elvinix)
	{
		if(hitDetector != null)
		{
			hitDetector.IgnoreCollision(elvinix.GetComponent<Collider>());
		}
	}
	
	// Enables collision with the targeted elvinix
	public void CollideWith (ElvinixControl elvinix)
	{
		if(hitDetector != null)
		{
			hitDetector.CollideWith(elvinix.GetComponent<Collider>());
		}
	}
	
	// Makes the elvinix attempt to interpret whether it's supposed to react on interact or not
	public bool Interact ()
	{
		// Holding still accepts interaction although it counts as busy.
		if(IsBusy && elvinixState != ElvinixStates.Holding)
		{
			return false;
		}
		
		Debug.Log("Interacted with elvinix: "+elvinixType);
		
		if(behaviourControl != null)
		{
			return behaviourControl.OnInteract();
		}
		
		return false;
	}
	
	// Attaches this elvinix to the targeted UI element, and collecting the elvinix to the UI element with some animation
	// Currently only used for Nemies spawned by elvinix container (coin container for example)
	public void AutoCollect (RectTransform transform)
	{
		if(autoCollector != null)
		{
			autoCollector.Activate(transform);
		}
	}
	
	// Enables or disables the trail on a Elvinix
	public void ElvinixTrail (bool state)
	{
		if(elvinixTrail != null)
		{
			elvinixTrail.IsActive = state;
			// A plain toggle always clears the override. ElvinixTrailOverride sets it equal to the
			// state.
			elvinixTrail.IsOverriden = false;
		}
	}
	
	// Enables or disables the trail on a Elvinix, overrides speed check
	public void ElvinixTrailOverride (bool state)
	{
		if(elvinixTrail != null)
		{
			elvinixTrail.IsActive = state;
			elvinixTrail.IsOverriden = state;
		}
	}
	
	// Sets the rendering time of a trail after it has been enabled
	public void ElvinixTrailOverrideTime (float time)
	{
		if(elvinixTrail != null)
		{
			elvinixTrail.TrailTime = time;
		}
	}
	
	// Plays/Stops the particle system
	public void ElvinixParticles (bool play)
	{
		if(elvinixParticles != null)
		{
			if(play)
			{
				elvinixParticles.Play(true);
			}
			else
			{
				elvinixParticles.Stop(true);
			}
		}
	}
	
	public void ChangeLayer (int layer, bool enabledShadows)
	{
		// Returns early when already on the layer, so the shadow flags are then left unchanged.
		// childRenderers includes inactive children and is filled in Start.
		if(gameObject.layer != layer)
		{
			gameObject.layer = layer;
			
			for(int i = 0; i < childRenderers.Length; i++)
			{
				childRenderers[i].gameObject.layer = layer;
				
				childRenderers[i].castShadows = enabledShadows;
				childRenderers[i].receiveShadows = enabledShadows;
			}
		}
	}
	
	public void AddPassiveBehaviour (ElvinixBehaviour behaviour)
	{
		if(behaviourControl != null)
		{
			behaviourControl.AddPassiveBehaviour(behaviour);
		}
	}
	
	public void RemovePassiveBehaviour (ElvinixBehaviour behaviour)
	{
		if(behaviourControl != null)
		{
			behaviourControl.RemovePassiveBehaviour(behaviour);
		}
	}
	
	public void SetBehaviour (ElvinixBehaviour behaviour)
	{
		if(behaviourControl != null)
		{
			behaviourControl.SetBehaviour(behaviour);
		}
	}
	
	public void ResetBehaviour ()
	{
		if(behaviourControl != null)
		{
			behaviourControl.ResetBehaviour();
		}
	}
	
	// Aborts any behaviour
	public void AbortBehaviours ()
	{
		AbortBehaviours(true, true);
	}
	
	// Can control if aborting current behaviour or passive behaviours, or both
	public void AbortBehaviours (bool current, bool passive)
	{
		if(behaviourControl != null)
		{
			behaviourControl.AbortBehaviours(current, passive);
		}
	}
	
	// Add a reference/define to this elvinix
	public void AddDefine (string define, bool unique)
	{
		if(elvinixDefines == null) elvinixDefines = new List<string>();
		
		// Non-unique adds allow duplicates, and each one needs its own ConsumeDefine.
		if(!unique || !elvinixDefines.Contains(define))
		{
			elvinixDefines.Add(define);
		}
	}
	
	public void AddDefine (string define, bool unique, float time)
	{
		// A time of zero or less makes the define permanent.
		if(time > 0.0f)
		{
			if(elvinixDefines == null) elvinixDefines = new List<string>();
			
			if(!unique || !elvinixDefines.Contains(define))
			{
				elvinixDefines.Add(define);
				
				// Add a timer to defines which don't last forever
				RemoveElvinixDefine remove = gameObject.AddComponent<RemoveElvinixDefine>();
				
				remove.timeLeft = time;
				remove.define = define;
			}
			else
			{
				// The define is already present: the first matching timer is extended, never
				// shortened. A define that was added permanently has no timer and stays permanent.
				RemoveElvinixDefine[] removes = gameObject.GetComponents<RemoveElvinixDefine>();
			
				// If the last one has a lower time, make it last longer
				for(int i = 0; i < removes.Length; i++)
				{
					if(removes[i].define == define)
					{
						if(removes[i].timeLeft < time)
						{
							removes[i].timeLeft = time;
						}
						
						break;
					}
				}
			}
		}
		else
		{
			AddDefine(define, unique);
		}
	}
	
	// Are we holding the provided define?
	public bool HasDefine (string define)
	{
		if(elvinixDefines == null) return false;
		
		return elvinixDefines.Contains(define);
	}
	
	// Stop affecting by the define
	public bool ConsumeDefine (string define)
	{
		if(elvinixDefines == null) return false;
	
		// Removes one occurrence and only the first matching timer.
		if(elvinixDefines.Remove(define))
		{
			RemoveElvinixDefine[] removes = gameObject.GetComponents<RemoveElvinixDefine>();
			
			for(int i = 0; i < removes.Length; i++)
			{
				if(removes[i].define == define)
				{
					Destroy(removes[i]);
					
					break;
				}
			}
			
			return true;
		}
		
		return false;
	}
	
	// Bump into this elvinix
	// Function is used to ignore collisions on touch (use this function in tileMapHandler and collideperspective, which require colliders attached to the tiles to detect collisions)
	public void FakeCollision (ElvinixControl elvinix, Vector3 force)
	{
		if(hitDetector != null)
		{
			hitDetector.FakeCollision(elvinix, force);
		}
	}
} // Class: ElvinixControl
