using UnityEngine;

/// <summary>
/// A region a creature moves about in. Its forward axis is the depth of the area: the direction a
/// climbing creature's back faces, and the one left out of in-plane distances.
/// </summary>
public abstract class ElvinixMovementArea : MonoBehaviour
{
    /// <summary>
    /// A random point inside the area, in world space.
    /// </summary>
    public abstract Vector3 SampleRandom();

    public Vector3 ClimbDirection
    {
        get { return transform.forward; }
    }

    /// <summary>
    /// The vector without its part along the area's depth.
    /// </summary>
    public Vector3 VecRemoveDepth(Vector3 vector)
    {
        Vector3 depth = ClimbDirection;
        return vector - depth * Vector3.Dot(vector, depth);
    }
}
