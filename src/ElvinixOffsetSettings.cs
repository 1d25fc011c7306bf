/*
 * Per-prefab tuning read by ElvinixOffset: the transform to shift, per-state visual offsets (y, or
 * negative z when climbing), collider center offsets, and the collider shape used while bounced
 * on.
 */
using UnityEngine;

public class ElvinixOffsetSettings : MonoBehaviour
{
    [System.Serializable]
    public class BouncedOnSettings
    {
        public bool enabled;
        public Vector3 collisionOffset;
        public float collisionRadius;
    }

    public Transform offsetTransform;

    public float groundMoveOffset = 1;
    public float groundCollisionOffset = 0.5f;
    public float draggedMoveOffset = 0;
    public float tossedMoveOffset = 0;
    public float climbMoveOffset = 1;
    public float climbCollisionOffset = 0.5f;

    public BouncedOnSettings bouncedOn;
}
