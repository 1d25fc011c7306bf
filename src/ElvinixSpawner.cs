/*
 * Places a tappable spawner that registers with ElvinixSystem in Awake and unregisters in
 * OnDestroy. In Start it parents a visual prefab under itself, reads the creature prefabs and
 * ground flag from the database, and collects its child triggers. It then disables itself and its
 * colliders, so it cannot be tapped until ActivateSpawner fades children in and turns the
 * colliders back on. A tap notifies ElvinixSystem and then fires the triggers. SpawnElvinix builds
 * a creature from the shared base prefab with the type-specific model as a child.
 */
using UnityEngine;

/// <summary>
/// Tappable object that spawns a creature of elvinixType and runs its child triggers.
/// </summary>
public class ElvinixSpawner : InteractableObject
{
    [SerializeField]
    private Transform spawnOrigin;
    [SerializeField]
    private GameObject overridePrefab;
    [SerializeField]
    private ElvinixMovementArea[] movementAreas;

    public ElvinixDatabase elvinixDB;
    public ElvinixTypes elvinixType;
    private GameObject spawnerObj;

    public GameObject SpawnerObj { get { return spawnerObj; } }
    public float PriorityValue { get; set; }

    public ElvinixMovementArea[] MovementAreas
    {
        get { return movementAreas; }
        set { movementAreas = value; }
    }

    /// <summary>
    /// Allows OnTapInteraction to collect triggers itself if a tap arrives before Start has run.
    /// </summary>
    private bool hasCollectedTriggers;
    private BaseTrigger[] triggers;

    private GameObject basePrefab;
    private GameObject elvinixPrefab;
    private bool movingOnGround;

    /// <summary>
    /// Filled on the first activation or deactivation.
    /// </summary>
    private FadeInOut[] cachedFadeInOut;
    private Collider[] cachedColliders;

    [SerializeField]
    private Vector3 elvinixScale = Vector3.one;

    private void Awake()
    {
        // Only colliders on this object; child colliders are not toggled.
        cachedColliders = GetComponents<Collider>();
        ElvinixSystem.RegisterSpawner(this);
    }

    private void Start()
    {
        if (elvinixDB != null)
        {
            // overridePrefab, when set, takes precedence over the database entry for elvinixType.
            GameObject spawnerPrefab = overridePrefab != null ? overridePrefab : elvinixDB.GetElvinixSpawnerPrefab(elvinixType);
            if (spawnerPrefab != null)
            {
                spawnerObj = Instantiate(spawnerPrefab);
                // Zero local offset and identity rotation make the visual sit exactly on the
                // spawner and follow it.
                spawnerObj.transform.parent = transform;
                spawnerObj.transform.localPosition = Vector3.zero;
                spawnerObj.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.LogError("Unable to find spawner prefab for elvinix: " + elvinixType.ToString(), this);
            }

            basePrefab = elvinixDB.BasePrefab;

            elvinixPrefab = elvinixDB.GetElvinixPrefab(elvinixType);
            if (elvinixPrefab == null)
            {
                Debug.LogError("Unable to find prefab for elvinix: " + elvinixType.ToString(), this);
            }

            // Stored for SpawnElvinix, where it selects the GroundMover state.
            movingOnGround = elvinixDB.IsMovingOnGround(elvinixType);
        }
        else
        {
            Debug.LogError("Elvinix database is not set!", this);
        }

        if (!hasCollectedTriggers)
        {
            CollectTriggers();
        }

        // enabled doubles as the active flag for ActivateSpawner and DeactivateSpawner, and the
        // colliders stay off until activation.
        enabled = false;
        for (int i = 0; i < cachedColliders.Length; i++)
        {
            cachedColliders[i].enabled = false;
        }
    }

    private void OnDestroy()
    {
        ElvinixSystem.UnregisterSpawner(this);
    }

    public override void OnTapInteraction(Vector3 interactPos)
    {
        if (!hasCollectedTriggers)
        {
            CollectTriggers();
        }

        try
        {
            // Exceptions from ElvinixSystem are logged and swallowed, so the triggers still run
            // for this tap.
            ElvinixSystem.OnClickedSpawner(this);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        ExecuteTriggers();
    }

    public void Ping()
    {

    }

    public void SpawnElvinix()
    {
        // Falls back to a transform named SpawnOrigin, then to the spawner itself; the result is
        // stored, so the lookup runs only once.
        if (spawnOrigin == null)
        {
            spawnOrigin = ElvinixExtensions.Search(transform, "SpawnOrigin");
        }

        if (spawnOrigin == null)
        {
            spawnOrigin = transform;
        }

        // basePrefab is used without a null check, so the database must supply it whenever
        // elvinixPrefab is found.
        if (elvinixPrefab != null)
        {
            // The root comes from the shared base prefab at the spawn origin's pose and carries
            // the control, movement and destroy components used below.
            GameObject elvinixGO = Instantiate(basePrefab, spawnOrigin.position, spawnOrigin.rotation);
            ElvinixControl elvinixControl = elvinixGO.GetComponent<ElvinixControl>();
            elvinixControl.ElvinixType = elvinixType;

            // Scale is applied to the root only; the child is reset to unit scale below, so the
            // overall size equals elvinixScale.
            elvinixGO.transform.localScale = elvinixScale;

            GameObject childGO = Instantiate(elvinixPrefab);
            childGO.transform.parent = elvinixGO.transform;
            childGO.transform.localPosition = Vector3.zero;
            childGO.transform.localRotation = Quaternion.identity;
            childGO.transform.localScale = Vector3.one;

            // Lets ElvinixControl reach the type-specific model under the shared root.
            elvinixControl.ChildTransform = childGO.transform;

            ElvinixMovement elvinixMovement = elvinixGO.GetComponent<ElvinixMovement>();
            if (elvinixMovement != null)
            {
                elvinixMovement.MovingOnGround = movingOnGround;
                // With no areas configured, null comes back and the movement area from the base
                // prefab is left unchanged.
                ElvinixMovementArea area = GetRandomMovementArea();
                if (area != null)
                {
                    elvinixMovement.MovementArea = area;
                }
            }

            // Added to the child, so the spawn scale-up does not fight the root's elvinixScale.
            ScaleUpOnSpawn scaleUpOnSpawn = childGO.AddComponent<ScaleUpOnSpawn>();
            scaleUpOnSpawn.spawnTime = 1.0f;
            
            DestroyScaleDown destroyScaleDown = elvinixGO.GetComponent<DestroyScaleDown>();
            // DestroyScaleDown and GroundMover are used without null checks, so the base prefab
            // must carry both.
            destroyScaleDown.SetScaleDownTransform(childGO.transform);

            Movement.Components.GroundMover groundMover = elvinixGO.GetComponent<Movement.Components.GroundMover>();
            // Ground movement is switched on or off to match the database flag for this type.
            if (movingOnGround)
            {
                groundMover.enabled = true;
            }
            else
            {
                groundMover.enabled = false;
            }
        }
    }

    public void ActivateSpawner()
    {
        // The enabled check makes repeated calls do nothing.
        if (!enabled)
        {
            if (cachedFadeInOut == null)
            {
                // Inactive children are included because a faded-out FadeInOut deactivates its own
                // object.
                cachedFadeInOut = GetComponentsInChildren<FadeInOut>(true);
            }
            for (int i = 0; i < cachedFadeInOut.Length; i++)
            {
                cachedFadeInOut[i].FadeIn();
            }

            for (int i = 0; i < cachedColliders.Length; i++)
            {
                cachedColliders[i].enabled = true;
            }

            enabled = true;
        }
    }

    public void DeactivateSpawner()
    {
        if (enabled)
        {
            if (cachedFadeInOut == null)
            {
                cachedFadeInOut = GetComponentsInChildren<FadeInOut>(true);
            }

            // Colliders go off before the fade-out starts, so the spawner cannot be tapped while
            // it fades.
            for (int i = 0; i < cachedColliders.Length; i++)
            {
                cachedColliders[i].enabled = false;
            }

            for (int i = 0; i < cachedFadeInOut.Length; i++)
            {
                cachedFadeInOut[i].FadeOut();
            }

            enabled = false;
        }
    }

    private void CollectTriggers()
    {
        hasCollectedTriggers = true;
        triggers = GetComponentsInChildren<BaseTrigger>(true);
    }

    private ElvinixMovementArea GetRandomMovementArea()
    {
        if (movementAreas.Length > 1)
        {
            // The integer Random.Range excludes its upper bound, so a length of 3 yields an index
            // from 0 to 2.
            return movementAreas[Random.Range(0, movementAreas.Length)];
        }
        else if (movementAreas.Length == 1)
        {
            return movementAreas[0];
        }

        return null;
    }

    private void ExecuteTriggers()
    {
        if (triggers != null)
        {
            // Triggers on inactive objects are ignored both here and when firing. If any active
            // trigger is still busy, for example a spike halfway through its move, the whole tap
            // fires nothing.
            bool triggerNow = true;

            for (int i = 0; i < triggers.Length; i++)
            {
                if (triggers[i].gameObject.activeInHierarchy && !triggers[i].IsTriggerDone())
                {
                    triggerNow = false;
                    break;
                }
            }

            if (triggerNow)
            {
                for (int i = 0; i < triggers.Length; i++)
                {
                    if (triggers[i].gameObject.activeInHierarchy)
                    {
                        triggers[i].Trigger();
                    }
                }
            }
        }
    }
}
