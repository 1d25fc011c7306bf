/*
 * Moves a creature through a timed three-phase flight run by UpdateBehaviour. With AtScreen it
 * glides from its start pose to a point just in front of the camera, hovers there facing the
 * camera for flyTime, then glides back and restores its pose. With AtPosition it skips both glides
 * and only turns toward the camera and back. The flags isMoving and isReturning pick the phase,
 * and timer restarts at each phase change. Initialize hangs the configured equipment on the
 * creature and starts listed companions on the same flight, and Abort destroys that equipment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElvinixFlyBehaviour : ElvinixBehaviour {

    public enum FlyType {
        /// <summary>
        /// Natürlich fliegt das Elvinix zum Zielpunkt
        /// </summary>
        AtPosition = 0,
        /// <summary>
        /// Das Elvinix fliegt zum Center des Screens, und dann zurück
        /// </summary>
        AtScreen = 1
    }

    [Serializable]
    public class EquipPrefab {
        public string slotName;
        public GameObject prefab;
        public Vector3 localOffset;
    }

    [Serializable]
    public class OtherCharacter {
        public string characterName;
        public Vector3 localOffset;
    }

    protected override bool RequireOtherElvinix { get { return false; } }

    /// <summary>
    /// with AtScreen, the elvinix flys to the center of the screen, and then back to it's origin position
    /// </summary>
    public FlyType flyType;

    public float movementTime = 2f;

    public float flyTime = 2f;

    /// <summary>
    /// Speed to rotate the Elvinix
    /// </summary>
    public float rotationSpeed = 180f;

    public int flyFrequency = 1;
    public float offsetY = 0.5f;
    public string animTriggerParam;


    public string animBoolParam;

    public EquipPrefab[] equipPrefabs;

    public OtherCharacter[] otherCharacters;

    private float timer;

    private bool isMoving = true;
    private bool isFlying;
    private bool isReturning;

    private Vector3 startScale = Vector3.zero;
    private Vector3 startPosition = Vector3.zero;
    private Quaternion startRotation = Quaternion.identity;

    private Camera mainCamera;

    private ElvinixScaler elvinixScaler;

    private Vector3 centerViewportPos = Vector3.zero;

    private List<GameObject> spawnedObjects = new List<GameObject>();

    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        // The active time covers every phase: with the defaults movementTime 2 and flyTime 2 it is
        // 6 seconds for AtScreen (out, hover, back) and 4 seconds for AtPosition.
        if (flyType == FlyType.AtScreen) {
            activeTime = movementTime * 2 + flyTime;
        } else {
            activeTime = movementTime + flyTime;
        }
        // Passes no partner creature; companions are handled separately below.
        Initialize(elvinix, null, activeTime);

        if (nemies == null) return;

        foreach (var other in nemies) {
            // Matching is by the string form of ElvinixCharacter, so a characterName must equal that
            // text exactly or the companion is skipped.
            var index = Array.FindIndex(otherCharacters, (e) => e.characterName.Equals(other.ElvinixCharacter.ToString()));
            if (index == -1) continue;

            // Reuses a fly behaviour already on the companion or adds one; an added component
            // starts with the field defaults, so its timing comes from those and not from this
            // component.
            var companionFly = other.gameObject.GetComponentInChildren<ElvinixFlyBehaviour>();
            if (companionFly == null) {
                companionFly = other.gameObject.AddComponent<ElvinixFlyBehaviour>();
            }

            // Passing null companions makes the companion's Initialize return right after its own
            // start, so it does not go on to start further companions.
            companionFly.Initialize(other, null);
            // Must come after Initialize, which overwrites centerViewportPos. The offset is in
            // viewport units, so an x of 0.1 shifts the companion by a tenth of the screen width.
            companionFly.centerViewportPos += otherCharacters[index].localOffset;
        }
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        if (equipPrefabs != null) {
            for (int i = 0; i < equipPrefabs.Length; i++) {
                EquipItem(equipPrefabs[i]);
            }
        }

        timer = 0;
        // Only AtScreen starts in the glide phase; AtPosition starts directly in the hover phase.
        isMoving = flyType == FlyType.AtScreen;
        isFlying = false;
        isReturning = false;

        startScale = childTransform.localScale;
        // The start pose is recorded on every start, and the return phase lands on it.
        startPosition = me.transform.position;
        startRotation = me.transform.rotation;
        mainCamera = Camera.main;

        elvinixScaler = me.GetComponent<ElvinixScaler>();
        // elvinixScaler is used without null checks in UpdateBehaviour, so a creature without a
        // ElvinixScaler cannot run this behaviour.
        if (elvinixScaler != null) elvinixScaler.SaveCurrentScale(true);
        var collector = me.GetComponent<ElvinixAutoCollector>();
        if (collector != null) {
            // The hover point is a viewport position: the collector's stop position if there is a
            // collector, otherwise the screen centre (0.5, 0.5).
            centerViewportPos = collector.stopViewportPos;
        } else {
            centerViewportPos = new Vector3(0.5f, 0.5f, 0);
        }
    }

    public override void Abort()
    {
        // Equipment spawned by EquipItem belongs to this behaviour and is destroyed when it ends.
        foreach (var item in spawnedObjects) {
            Destroy(item);
        }
        spawnedObjects.Clear();

        isFlying = false;
        isReturning = false;

        timer = 0;

        base.Abort();
    }

    private void EquipItem(EquipPrefab equip)
    {
        if (equip.prefab != null) {
            // An empty slot name attaches to the root; a name that is not found logs a warning and
            // also falls back to the root.
            var slot = string.IsNullOrEmpty(equip.slotName) ? me.transform : me.transform.Search(equip.slotName);
            if (slot == null) {
                Debug.LogWarning("Unable to find the slotname [" + equip.slotName + "] on this elvinix.", this);
                slot = me.transform;
            }

            var go = Instantiate(equip.prefab);
            // The prefab's own local pose is captured before reparenting and set again afterwards,
            // because assigning parent keeps the world pose. This makes the prefab's local pose
            // plus localOffset apply relative to the slot.
            var localPosition = go.transform.localPosition + equip.localOffset;
            var localRotation = go.transform.localRotation;
            var localScale = go.transform.localScale;
            go.transform.parent = slot;
            go.transform.localPosition = localPosition;
            go.transform.localRotation = localRotation;
            go.transform.localScale = localScale;

            spawnedObjects.Add(go);
        }
    }

    protected override void UpdateBehaviour(float dt)
    {
        timer += dt;

        if(isMoving)
        {
            // The target is one unit along the camera ray through centerViewportPos, recomputed
            // every frame so it follows a moving camera.
            var ray = mainCamera.ViewportPointToRay(centerViewportPos);
            var centerPoint = ray.origin + ray.direction;

            var lookDir = mainCamera.transform.position - transform.position;
            var lookingRotation = Quaternion.LookRotation(lookDir);
            if(timer < movementTime) {
                var t = timer / movementTime;   
                // The scaler gets the raw fraction for scaling, and ConvertT then remaps that
                // fraction for the position and rotation blend.
                elvinixScaler.SetScaleAtScreen(t);
                t = elvinixScaler.ConvertT(t);

                var lerpPosition = Vector3.Lerp(startPosition, centerPoint, t);
                // Adds a vertical bob: with flyFrequency 1 and offsetY 0.5, at timer 0.5 the
                // creature is 0.5 above the path, and at timer 1 it is back on it.
                rigidbody.MovePosition(new Vector3(lerpPosition.x, lerpPosition.y + Mathf.Sin(timer * Mathf.PI * flyFrequency) * offsetY,lerpPosition.z));
                rigidbody.MoveRotation(Quaternion.Lerp(startRotation, lookingRotation, t));
            } else {
                // Once movementTime has passed, the creature snaps to full scale, the exact target
                // and the camera-facing rotation, and the timer restarts for the hover phase.
                elvinixScaler.SetScaleAtScreen(1);               
                

                rigidbody.MovePosition(centerPoint);
                rigidbody.rotation = lookingRotation;

                isMoving = false;
                timer = 0;
            }
        }
        else if(isReturning) {

            if(timer < movementTime) {
                var t = timer / movementTime;
                // Only AtScreen glides back, with scale shrinking as 1 - t; AtPosition stays in
                // place and only blends its rotation back.
                if (flyType == FlyType.AtScreen) {

                    elvinixScaler.SetScaleAtScreen(1 - t);
                    t = elvinixScaler.ConvertT(t);

                    var ray = mainCamera.ViewportPointToRay(centerViewportPos);
                    var centerPoint = ray.origin + ray.direction;

                    rigidbody.MovePosition(Vector3.Lerp(centerPoint, startPosition, t));

                } else {
                    t = elvinixScaler.ConvertT(t);
                }

                var lookDir = mainCamera.transform.position - transform.position;
                var lookingRotation = Quaternion.LookRotation(lookDir);
                rigidbody.MoveRotation(Quaternion.Lerp(lookingRotation, startRotation, t));
            } else {
                // Final snap to the recorded start pose, then Abort ends the run and removes the
                // equipment.
                if (flyType == FlyType.AtScreen) {
                    elvinixScaler.SetScaleAtScreen(0);
                    transform.position = startPosition;
                }
                transform.rotation = startRotation;

                Abort();
            }
        }
        else {
            // While hovering, AtScreen stays pinned to the target, and the creature turns toward
            // the camera at rotationSpeed degrees per second (180 by default).
            if (flyType == FlyType.AtScreen) {
                var ray = mainCamera.ViewportPointToRay(centerViewportPos);
                var centerPoint = ray.origin + ray.direction;
                rigidbody.MovePosition(centerPoint);

            }

            var lookDir = mainCamera.transform.position - transform.position;
            var lookingRotation = Quaternion.LookRotation(lookDir);
            rigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, lookingRotation, rotationSpeed * dt));

            if(timer < flyTime) {				
                if(!isFlying) {

                    isFlying = true;

					
                }
            }
            else {
                // After flyTime the return phase starts with a fresh timer.
                isReturning = true;
                timer = 0;
            }
        }
    }
}
