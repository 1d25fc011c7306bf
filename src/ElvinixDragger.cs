/*
 * Turns a press on the creature into a tap, a drag toward the camera, or a throw.
 * OnBeginInteraction saves the start position, the prior state and the scale, then sets Holding.
 * OnDragInteraction turns the press into a drag once the pointer moves more than 0.2 units, then
 * records pointer velocity samples. Update moves the body along the pointer ray, blending position
 * and scale over timeToScreen. OnEndInteraction chooses between snapping into a slot through
 * ElvinixSystem, resetting, throwing with the strongest recent sample, or calling Interact.
 */
using UnityEngine;

[RequireComponent(typeof(ElvinixControl), typeof(ElvinixResetor))]
public class ElvinixDragger : InteractableObject
{
    /// <summary>
    /// Seconds the drag takes to move from the start position to the point distFromScreen along the
    /// pointer ray; velocity samples are also skipped until this much drag time has passed.
    /// </summary>
    public float timeToScreen = 0.3f;
    public float distFromScreen = 1;

    /// <summary>
    /// The strongest of the three samples must reach minThrowVelocity to throw. Throw speed is maxV
    /// * throwVelocityModifier capped at throwMaxVelocity, e.g. maxV 8 and modifier 1.5 give 12,
    /// capped to 10.
    /// </summary>
    public float minThrowVelocity = 1;
    public float throwVelocityModifier = 1;
    public float throwMaxVelocity = 10;
    public float throwForwardForce = 2;
    public float throwRotationForce = 10;

    /// <summary>
    /// Resolved by name at Start; an unknown name gives -1, and OnStartDrag then leaves the layer
    /// alone.
    /// </summary>
    public string overlayLayerName = "NemiesOverlay";

    public AudioClip wrongSlotSound;
    public AudioClip successSound;

    Vector3 startDragPosition = Vector3.zero;
    Vector3 lastDragPos = Vector3.zero;

    ElvinixControl elvinixControl;
    ElvinixResetor resetor;
    ElvinixScaler elvinixScaler;
    Transform childTransform;

    bool isInteracting = false;
    bool isDragged = false;
    float dragTimer = 0;

    /// <summary>
    /// Captured at press time as !IsBusy; at release it decides whether a tap may call Interact.
    /// </summary>
    bool allowInteraction = false;
    /// <summary>
    /// State before Holding was applied; it decides whether starting a drag records a new reset
    /// point.
    /// </summary>
    ElvinixStates lastElvinixState;

    /// <summary>
    /// The three latest pointer velocities, newest first; they are zeroed on each press so a throw
    /// uses only this drag.
    /// </summary>
    Vector3 previous1Velocity = Vector3.zero;
    Vector3 previous2Velocity = Vector3.zero;
    Vector3 previous3Velocity = Vector3.zero;
    float lastDragTime = 0;

    /// <summary>
    /// Layer captured at Start and restored by OnEndDrag.
    /// </summary>
    int defaultLayer = 0;
    int overlayLayer = -1;

    ElvinixMovement movement = null;

    private void Start()
    {
        elvinixControl = GetComponent<ElvinixControl>();
        resetor = GetComponent<ElvinixResetor>();
        elvinixScaler = GetComponent<ElvinixScaler>();
        childTransform = elvinixControl.ChildTransform;

        movement = GetComponent<ElvinixMovement>();

        overlayLayer = LayerMask.NameToLayer(overlayLayerName);

        defaultLayer = gameObject.layer;
    }

    private void Update()
    {
        if (isDragged)
        {
            // The target point sits a fixed distance along the current pointer ray, so it follows
            // the pointer every frame.
            Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 mousePoint = mouseRay.GetPoint(distFromScreen);

            dragTimer += Time.deltaTime;
            // Once the transition is complete, the body tracks the pointer directly at full screen
            // scale.
            if (dragTimer >= timeToScreen)
            {
                elvinixScaler.SetScaleAtScreen(1);
                GetComponent<Rigidbody>().MovePosition(mousePoint);
            }
            else
            {
                // t runs from 0 to 1. For example, timeToScreen 0.3 and dragTimer 0.15 give t 0.5:
                // halfway from startDragPosition to the pointer point, with scale at curve(0.5).
                float t = dragTimer / timeToScreen;
                Vector3 adjustPosition = Vector3.Lerp(startDragPosition, mousePoint, t);
                elvinixScaler.SetScaleAtScreen(t);
                GetComponent<Rigidbody>().MovePosition(adjustPosition);
            }
        }
    }

    private void FixedUpdate()
    {
        // While held or dragged, physics velocity is zeroed each step so gravity and contacts
        // cannot build up; MovePosition alone drives the body.
        if (isDragged || isInteracting)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }

    public override bool OnBeginInteraction(Vector3 interactPos)
    {
        // Presses during Despawning or Collecting are refused and leave all state untouched.
        if (elvinixControl.ElvinixState == ElvinixStates.Despawning || elvinixControl.ElvinixState == ElvinixStates.Collecting)
            return false;

        isInteracting = true;

        startDragPosition = transform.position;

        // Stores the current child scale as the lerp start for SetScaleAtScreen and stops any
        // running scale animation.
        elvinixScaler.SaveCurrentScale(true);

        // Read before SetState(Holding) below replaces it.
        lastElvinixState = elvinixControl.ElvinixState;

        allowInteraction = (!elvinixControl.IsBusy);

        elvinixControl.SetState(ElvinixStates.Holding);

        previous1Velocity = previous2Velocity = previous3Velocity = Vector3.zero;
        lastDragPos = interactPos;
        lastDragTime = Time.unscaledTime;

        return true;
    }

    public override void OnEndInteraction(bool tapped, Vector3 interactPos)
    {
        // Cleared first so FixedUpdate stops zeroing velocity; otherwise the throw velocity set
        // below would be wiped next physics step.
        isInteracting = false;

        if (isDragged)
        {
            isDragged = false;

            Vector3 snapPosition;
            bool isSnapLocked;
            // A true result snaps into a matching slot; false with isSnapLocked set means a wrong
            // slot, and false with it clear means a free drop.
            if (ElvinixSystem.OnDropElvinix(elvinixControl.ElvinixType, interactPos, out snapPosition, out isSnapLocked))
            {
                // The slot supplies x and y, while the creature keeps its own depth.
                snapPosition.z = transform.position.z;

                elvinixControl.Despawn(false, snapPosition);

                if(successSound != null)
                {
                    AudioSource.PlayClipAtPoint(successSound, transform.position);
                }
            }
            else if (isSnapLocked)
            {
                OnEndDrag();

                elvinixControl.SetState(ElvinixStates.Reseting);

                if (wrongSlotSound != null)
                {
                    AudioSource.PlayClipAtPoint(wrongSlotSound, transform.position);
                }
            }
            else
            {
                // Picks the sample with the largest magnitude, preferring the newer one on ties.
                // Magnitudes 3, 5, 4 select previous2Velocity.
                float v1 = previous1Velocity.magnitude;
                float v2 = previous2Velocity.magnitude;
                float v3 = previous3Velocity.magnitude;
                Vector3 vDiff = v1 >= v2 ? (v1 >= v3 ? previous1Velocity : previous3Velocity) : (v2 >= v3 ? previous2Velocity : previous3Velocity);
                float maxV = Mathf.Max(v1, v2, v3);

                if(maxV >= minThrowVelocity)
                {
                    float actualVelocity = Mathf.Min(maxV * throwVelocityModifier, throwMaxVelocity);

                    elvinixControl.SetState(ElvinixStates.Tossed);

                    // Direction comes from the same strongest sample (vDiff), flattened to screen x/y. It is
                    // then pushed away from the camera by throwForwardForce and renormalized.
                    Vector3 shootDir = new Vector3(vDiff.x, vDiff.y, 0).normalized;
                    shootDir += (transform.position - Camera.main.transform.position).normalized * throwForwardForce;
                    shootDir.Normalize();

                    GetComponent<Rigidbody>().velocity = shootDir * actualVelocity;
                    GetComponent<Rigidbody>().angularVelocity = UnityEngine.Random.insideUnitSphere * actualVelocity * throwRotationForce;
                }
                else
                {
                    // Too slow to count as a throw, so the creature returns toward its reset
                    // point.
                    elvinixControl.SetState(ElvinixStates.Reseting);
                }

                OnEndDrag();
            }
        }
        else if (allowInteraction)
        {
            // A tap on a creature that wasn't busy at press time: try Interact, and reset if
            // nothing happened.
            bool didInteract = elvinixControl.Interact();

            if (!didInteract)
            {
                elvinixControl.SetState(ElvinixStates.Reseting);
            }
        }
        else
        {
            // A tap on a creature that was busy at press time only resets it.
            elvinixControl.SetState(ElvinixStates.Reseting);
        }
    }

    public override void OnDragInteraction(Vector3 interactPos)
    {
        if (!isDragged)
        {
            // Until dragging starts, lastDragPos still holds the press position, so the threshold
            // is measured from where the press began.
            float dragDist = (interactPos - lastDragPos).magnitude;
            if(dragDist > 0.2f)
            {
                isDragged = true;
                dragTimer = 0;

                OnStartDrag();

                // A new reset point is recorded only when the creature wasn't already resetting,
                // tossed or in a behaviour; otherwise the earlier target is kept.
                if (lastElvinixState != ElvinixStates.Reseting && lastElvinixState != ElvinixStates.Tossed && lastElvinixState != ElvinixStates.Behaviour)
                    resetor.SetReset(transform);
            }
        }
        else
        {
            // Samples start only after the move to the screen finishes, so the lerp motion isn't
            // mistaken for a flick.
            if (dragTimer >= timeToScreen)
            {
                // Speed per unscaled second since the previous drag call; z is dropped so only
                // screen-plane motion counts.
                float deltaTime = Time.unscaledTime - lastDragTime;
                Vector3 speed = (interactPos - lastDragPos) / deltaTime;
                speed.z = 0;

                previous3Velocity = previous2Velocity;
                previous2Velocity = previous1Velocity;
                previous1Velocity = speed;
            }
            
            // Updated on every drag call, including during the transition, so the first sample
            // covers only the last call interval.
            lastDragPos = interactPos;
            lastDragTime = Time.unscaledTime;

            ElvinixSystem.OnDragElvinix(interactPos);
        }
    }

    void OnStartDrag()
    {
        // -1 means the overlay layer name wasn't found at Start.
        if(overlayLayer != -1)
        {
            elvinixControl.ChangeLayer(overlayLayer, false);
        }

        // Running behaviours are aborted before the state becomes Dragged.
        elvinixControl.AbortBehaviours();
        elvinixControl.SetState(ElvinixStates.Dragged);
    }

    void OnEndDrag()
    {
        elvinixControl.ChangeLayer(defaultLayer, true);
    }
}
