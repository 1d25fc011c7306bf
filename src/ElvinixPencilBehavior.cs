using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This is the complex behaviour of the pencil Elvinix. It use the PencilPaintableObject, to find the objects which are paintable.
/// </summary>
public class ElvinixPencilBehavior : ElvinixBehaviour {

    protected override bool RequireOtherElvinix { get { return false; } }

    /// <summary>
    /// Effect for Instantiate if the Elvinix paints a PaintableObject
    /// </summary>
    public GameObject paintingParticleEffect;

	/// <summary>
	/// The default velocity the Elvinix should move to the target
	/// </summary>
	public float moveToTargetSpeed = 2.5f;

	/// <summary>
	/// Speed by which the Elvinix will rotate to look at the target
	/// </summary>
	public float rotationSpeed = 1f;

    
	/// <summary>
	/// If there are more paintable objects count, then this max. paintable object counts, the PencilElvinix will only paint the max. paintable objects
	/// random
	/// </summary>
	public int maximumPaintObjectCount = 5;

	/// <summary>
	/// The maximum distance for paintable objects
	/// </summary>
	public float maximumPaintObjectsRange = 6;

	/// <summary>
	/// The minimum distance to the object which the elvinix begin to paint on the object
	/// </summary>
	public float minimumPaintDistance = 1;

	/// <summary>
	/// true if the PaintableObject need to be inside the camera view, so the Elvinix will paint only objects which can be seen at the time
	/// </summary>
	public bool requirePaintObjectsInView = true;

    private List<PencilPaintableObject> paintableObjectsQueue = new List<PencilPaintableObject>();

	private PencilPaintableObject currentObject;
	private Vector3 currentVelocity = Vector3.zero;

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // The pencil always runs for a fixed 10 seconds, whatever the activeTime field holds.
        Initialize(elvinix, null, 10);
    }

    public override void Initialize (ElvinixControl me, ElvinixControl other, float activeTime)
	{
        base.Initialize(me, other, activeTime);

        currentVelocity = Vector3.zero;

		var objects = FindObjectsOfType<PencilPaintableObject>();
		paintableObjectsQueue.Clear();

		var camera = Camera.main;
		var cameraFrustum = GeometryUtility.CalculateFrustumPlanes(camera);

		for (int i = 0; i < objects.Length; i++) {
			// The view test uses renderer bounds, so every paintable object needs a renderer.
			var isInview = !requirePaintObjectsInView || GeometryUtility.TestPlanesAABB (cameraFrustum, objects[i].renderer.bounds);
			if(isInview) {
				var inRange = Vector3.Distance(transform.position, objects[i].transform.position) <= maximumPaintObjectsRange;
				if(inRange) {
					if(!objects[i].AlreadyPainted) {
						paintableObjectsQueue.Add(objects[i]);
					}
				}
			}
		}

		// Random objects are removed until the limit is met; with 8 candidates and a limit of 5,
		// three random ones are dropped.
		while(paintableObjectsQueue.Count > maximumPaintObjectCount) {
			var index = UnityEngine.Random.Range(0, paintableObjectsQueue.Count);
			paintableObjectsQueue.RemoveAt(index);
		}

        if(paintableObjectsQueue.Count > 0)
        {
            var soundController = me.GetComponentInChildren<ElvinixSoundController>();
            if(soundController != null)
            {
               soundController.GetComponent<AudioSource>().PlayOneShot(soundController.elvinixLoopSound);
            }
        }

	}

    protected override void UpdateBehaviour(float dt)
    {
        // A null target means pick the next object at random; once the queue is empty the
        // behaviour ends early.
        if (currentObject == null) {
            if (paintableObjectsQueue.Count > 0) {
                var random = UnityEngine.Random.Range(0, paintableObjectsQueue.Count);
                currentObject = paintableObjectsQueue[random];
                paintableObjectsQueue.RemoveAt(random);
            } else {
                Abort();
            }
        } else {

            var dest = currentObject.transform.position;
            var diff = me.transform.position - dest;
            var dir = diff.normalized;
            // The target stops at 0.8 × minimumPaintDistance from the object, which is inside the
            // paint threshold, so the approach can reach it.
            dest += dir *(minimumPaintDistance * 0.8f);

            var destRotation = Quaternion.LookRotation(-diff.normalized);

            // moveToTargetSpeed is used as SmoothDamp's smooth time, so larger values make the
            // approach slower.
            rigidbody.MovePosition(Vector3.SmoothDamp(rigidbody.position, dest, ref currentVelocity, moveToTargetSpeed));
            rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, destRotation, rotationSpeed * dt));
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.velocity = Vector3.zero;

            // diff was measured before this frame's move, so painting triggers on the next frame
            // after reaching range.
            if (diff.magnitude <= minimumPaintDistance) {

                if(paintingParticleEffect != null) {
                    Instantiate(paintingParticleEffect, me.transform.position, paintingParticleEffect.transform.rotation);
                }

                currentObject.OnPencilPaint();
                currentObject = null;
            }
        }
    }

    public override void Abort ()
	{
		paintableObjectsQueue.Clear();
        currentObject = null;
		base.Abort ();
	}
}
