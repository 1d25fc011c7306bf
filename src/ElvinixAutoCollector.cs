/*
 * Runs a scripted collect sequence: Activate switches the elvinix to Collecting, freezes its
 * rigidbody, records its starting pose and stores the target slot, then Update steps through three
 * stages kept in stage, each timed by timer from zero. Stage 0 moves, scales and turns it towards
 * a point in front of the camera, stage 1 holds it there while it turns round, and stage 2 moves
 * it to the slot's world position and hands it to ElvinixSystem.OnDropElvinix before despawning
 * it. The screen point and slot position are computed fresh every frame.
 */
using UnityEngine;

/// <summary>
/// Moves a elvinix to the centre of the screen, turns it from facing the camera to facing away, then
/// flies it into a UI slot and drops it there.
/// </summary>
public class ElvinixAutoCollector : ElvinixStateBehaviour
{
    /// <summary>
    /// The middle turn in stage 1 only happens when twice timePerSide is less than timeAtScreen.
    /// </summary>
    public float timeToScreen = 0.3f;
    public float timeAtScreen = 3;
    public float timePerSide = 1;
    public float collectTime = 1;

    /// <summary>
    /// Distance along the camera ray for the screen stop, also passed to UiToWorld for the slot
    /// position.
    /// </summary>
    public float distFromScreen = 1;

    public Vector3 scaleAtScreen = new Vector3(0.35f, 0.35f, 0.35f);

    public Vector3 stopViewportPos = new Vector3(0.5f, 0.5f, 0);

    public AudioClip successSound;

    public string overlayLayerName = "NemiesOverlay";

    private Vector3 startScale = Vector3.one;
    private Vector3 startPosition = Vector3.zero;
    private Quaternion startRotation = Quaternion.identity;
    private float timer;
    private int stage;
    /// <summary>
    /// Stays -1 when the layer name is not found, and the layer change is then skipped.
    /// </summary>
    private int overlayLayer = -1;

    private RectTransform targetTransform;


    private void Start()
    {
        // Stays off until Activate enables it.
        enabled = false;
        overlayLayer = LayerMask.NameToLayer(overlayLayerName);
    }

    private void Update()
    {
        if (ElvinixState != ElvinixStates.Collecting)
        {
            return;
        }

        // Recomputed every frame so the stop point follows the camera if it moves.
        Ray screenRay = Camera.main.ViewportPointToRay(stopViewportPos);
        Vector3 screenPos = screenRay.GetPoint(distFromScreen);

        Vector3 towardsCameraDir = (Camera.main.transform.position - transform.position).normalized;

        timer += Time.deltaTime;
        if (stage == 0)
        {
            if (timer < timeToScreen)
            {
                // E.g. timeToScreen 0.3 and a timer of 0.15 gives t = 0.5, halfway in position,
                // scale and rotation.
                float t = timer / timeToScreen;
                Vector3 interpolatedPos = Vector3.Lerp(startPosition, screenPos, t);
                ChildTransform.localScale = Vector3.Lerp(startScale, scaleAtScreen, t);

                Quaternion towardsCameraRot = Quaternion.LookRotation(towardsCameraDir);
                Quaternion finalRot = Quaternion.Lerp(startRotation, towardsCameraRot, t);

                GetComponent<Rigidbody>().MovePosition(interpolatedPos);
                GetComponent<Rigidbody>().MoveRotation(finalRot);
            }
            else
            {
                // Snaps to the exact end pose, because the last lerp frame can stop short of t =
                // 1.
                Quaternion towardsCameraRot = Quaternion.LookRotation(towardsCameraDir);
                ChildTransform.localScale = scaleAtScreen;
                GetComponent<Rigidbody>().MovePosition(screenPos);
                GetComponent<Rigidbody>().MoveRotation(towardsCameraRot);

                stage = 1;
                timer = 0;
            }
        }
        else if (stage == 1)
        {
            GetComponent<Rigidbody>().MovePosition(screenPos);

            if (timer < timeAtScreen)
            {
                if (timer < timePerSide)
                {
                    Quaternion towardsCameraRot = Quaternion.LookRotation(towardsCameraDir);
                    GetComponent<Rigidbody>().MoveRotation(towardsCameraRot);
                }
                else if (timer < timeAtScreen - timePerSide)
                {
                    // With timeAtScreen 3 and timePerSide 1, the elvinix faces the camera for 0-1
                    // s, turns during 1-2 s with t = (timer - 1) / 1, and faces away for 2-3 s; at
                    // timer 1.5, t is 0.5.
                    float t = (timer - timePerSide) / (timeAtScreen - (timePerSide * 2f));

                    Quaternion towardsCameraRot = Quaternion.LookRotation(towardsCameraDir);
                    Quaternion awayFromCameraRot = Quaternion.LookRotation(-towardsCameraDir);
                    Quaternion interpolatedRot = Quaternion.Lerp(towardsCameraRot, awayFromCameraRot, t);

                    GetComponent<Rigidbody>().MoveRotation(interpolatedRot);
                }
                else
                {
                    Quaternion awayFromCameraRot = Quaternion.LookRotation(-towardsCameraDir);
                    GetComponent<Rigidbody>().MoveRotation(awayFromCameraRot);
                }
            }
            else
            {
                stage = 2;
                timer = 0;
            }
        }
        else
        {
            if (timer < collectTime)
            {
                float t = timer / collectTime;
                Vector3 targetPos = ElvinixSystem.UiToWorld(targetTransform, distFromScreen);
                Vector3 interpolatedPos = Vector3.Lerp(screenPos, targetPos, t);
                GetComponent<Rigidbody>().MovePosition(interpolatedPos);
            }
            else
            {
                Vector3 targetPos = ElvinixSystem.UiToWorld(targetTransform, distFromScreen);
                GetComponent<Rigidbody>().MovePosition(targetPos);

                Vector3 dropPos;
                bool isPopup;
                // On a false result the component stays enabled and the timer stays past
                // collectTime, so the drop is tried again next frame.
                if (ElvinixSystem.OnDropElvinix(Parent.ElvinixType, targetPos, out dropPos, out isPopup))
                {
                    // Disabled first so Update does no more work on the despawning elvinix.
                    enabled = false;
                    // Keeps the elvinix's own depth instead of the slot's depth.
                    dropPos.z = transform.position.z;
                    Parent.Despawn(false, dropPos);
                    if (successSound != null)
                    {
                        AudioSource.PlayClipAtPoint(successSound, transform.position);
                    }
                }
                else
                {
                    Debug.LogError("Auto collecting is not supposed to fail!", this);
                }
            }
        }
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        
    }

    /// <summary>
    /// The parameter hides Component.transform; in here "transform" means the UI slot, not the
    /// elvinix.
    /// </summary>
    public void Activate(RectTransform transform)
    {
        enabled = true;
        Parent.SetState(ElvinixStates.Collecting);
        // Freezing every axis keeps forces and collisions from moving the rigidbody while
        // MovePosition and MoveRotation drive it.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        startScale = ChildTransform.localScale;
        startPosition = GetComponent<Rigidbody>().position;
        startRotation = GetComponent<Rigidbody>().rotation;
        timer = 0;
        stage = 0;

        if (overlayLayer != -1)
        {
            Parent.ChangeLayer(overlayLayer, false);
        }
        targetTransform = transform;

        ScaleUpOnSpawn scaleUpOnSpawn = ChildTransform.GetComponent<ScaleUpOnSpawn>();
        if (scaleUpOnSpawn != null)
        {
            Destroy(scaleUpOnSpawn);
        }
    }
}
