/*
 * Serializable rotation tuning values with no behaviour of their own.
 */
using UnityEngine;

[System.Serializable]
public class ElvinixSettings
{
    public float rotationSpeed = 175;
    public float rotationForceModifier = 3f;
}
