using UnityEngine;

/// <summary>
/// Smoothly turns the elvinix to face its movement while walking or climbing, and towards the camera
/// while flying, flipping round every flipDelay seconds.
/// </summary>
public class ElvinixRotator : ElvinixStateBehaviour
{
    public float flyingSmoothTime = 1;
    public float walkingSmoothTime = 0.3f;
    public float draggedSmoothTime = 0.2f;

    public float flipDelay = 6;

    private Vector3 angle = Vector3.zero;
    private Vector3 destAngle = Vector3.zero;
    private Vector3 angleVelocity = Vector3.zero;
    private Vector3 lastPosition = Vector3.zero;

    private bool isFlipped;
    private float flipTimer;

    private bool isShowingLetter;
    private float showLetterTimer;

    private Transform mainCamera;

    private ElvinixMovement elvinixMovement;

    private void Start()
    {
        elvinixMovement = GetComponent<ElvinixMovement>();
        mainCamera = Camera.main.transform;
        angle = transform.eulerAngles;
        destAngle = angle;

        // The first flip comes after a full flipDelay.
        flipTimer = flipDelay;
    }

    private void LateUpdate()
    {
        float dt = Time.deltaTime;

        float smoothTime = 1;

        // In the states that return early, other components set the rotation and this one only
        // stops updating.
        switch (ElvinixState)
        {
            case ElvinixStates.Climbing:
                smoothTime = walkingSmoothTime;
                UpdateClimbing(dt);
                break;
            case ElvinixStates.Dragged:
                smoothTime = draggedSmoothTime;
                UpdateFlying(dt);
                break;
            case ElvinixStates.Flying:
            case ElvinixStates.Reseting:
                smoothTime = flyingSmoothTime;
                UpdateFlying(dt);
                break;
            case ElvinixStates.Tossed:
                {
                    // dont mess with angle while in a toss!
                    return;
                }
            case ElvinixStates.Walking:
                smoothTime = walkingSmoothTime;
                UpdateWalking(dt);
                break;
            case ElvinixStates.Despawning:
            case ElvinixStates.Collecting:
            case ElvinixStates.Behaviour:
                return;
        }

        // SmoothDampAngle takes the short way round, so 350 to 10 degrees turns by 20, not 340.
        angle.x = Mathf.SmoothDampAngle(angle.x, destAngle.x, ref angleVelocity.x, smoothTime);
        angle.y = Mathf.SmoothDampAngle(angle.y, destAngle.y, ref angleVelocity.y, smoothTime);
        angle.z = Mathf.SmoothDampAngle(angle.z, destAngle.z, ref angleVelocity.z, smoothTime);

        GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(angle));

        // Used next frame to work out the movement direction; it is not updated in the
        // early-return states.
        lastPosition = transform.position;
    }

    private void UpdateClimbing(float dt)
    {
        // Rotation is driven by hand, so any physics spin is cleared.
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        Vector3 movementVec = (transform.position - lastPosition).normalized;
        // A elvinix that did not move keeps its previous target so it does not snap to a default
        // direction.
        if (movementVec != Vector3.zero)
        {
            ElvinixMovementArea area = elvinixMovement.MovementArea;
            Vector3 up = area != null ? area.ClimbDirection : Vector3.forward;

            Vector3 a = Vector3.Cross(up, movementVec);
            // b is the surface normal, at right angles to the movement; -b is the forward vector, so
            // the belly faces the climb surface and the head points along the movement.
            Vector3 b = Vector3.Cross(a, movementVec);

            Quaternion rotation = Quaternion.LookRotation(-b, movementVec);
            destAngle = rotation.eulerAngles;
        }
    }

    private void UpdateFlying(float dt)
    {
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        if (isShowingLetter)
        {
            // While showing the letter it keeps facing the camera; afterwards the zero timer makes
            // it flip right away.
            isFlipped = false;

            showLetterTimer -= Time.deltaTime;
            if (showLetterTimer <= 0)
            {
                isShowingLetter = false;
                flipTimer = 0; // force ==> instant flip!
            }
        }
        else
        {
            flipTimer -= Time.deltaTime;
            if (flipTimer <= 0)
            {
                flipTimer = flipDelay;
                isFlipped = !isFlipped;
            }
        }

        Vector3 towardsCameraVec = (mainCamera.position - transform.position).normalized;
        if (isFlipped)
        {
            towardsCameraVec = -towardsCameraVec;
        }
        Quaternion rotation = Quaternion.LookRotation(towardsCameraVec, Vector3.up);
        destAngle = rotation.eulerAngles;
    }

    private void UpdateWalking(float dt)
    {
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        Vector3 movementVec = (transform.position - lastPosition).normalized;
        if (movementVec != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(movementVec, Vector3.up);
            destAngle = rotation.eulerAngles;
        }
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        // Starts smoothing from the real pose, since physics or other components may have rotated
        // it while this was not updating.
        angle = transform.eulerAngles;

        if (newState == ElvinixStates.Tossed)
        {
            // Free rotation lets a tossed elvinix tumble; it is locked again once the toss ends.
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
        else if (oldState == ElvinixStates.Tossed)
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        }
    }

    /// <summary>
    /// Makes the elvinix face the camera for the given number of seconds.
    /// </summary>
    public void ShowLetter(float time)
    {
        isShowingLetter = true;
        showLetterTimer = time;
    }
}
