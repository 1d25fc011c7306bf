/*
 * Holds a texture and an atlas number as inspector-set data, with no behavior.
 */
using UnityEngine;

public class EffectCloth : MonoBehaviour
{
    public Texture indicesSubtractMap;
    public int atlasNumber = 1;
}
