using UnityEngine;

/// <summary>
/// Base of everything a touch can interact with. TouchCamera hands the touch that landed on the
/// object's collider to it: the press, every drag and the release.
/// </summary>
public abstract class InteractableObject : MonoBehaviour
{
    /// <summary>
    /// Called on the press; returning true claims the touch. The base accepts every touch.
    /// </summary>
    public virtual bool OnBeginInteraction(Vector3 interactPos)
    {
        return true;
    }

    public virtual void OnDragInteraction(Vector3 interactPos)
    {
    }

    /// <summary>
    /// Called on the release; tapped is true when the release is still on the object, and then the
    /// touch counts as a tap.
    /// </summary>
    public virtual void OnEndInteraction(bool tapped, Vector3 interactPos)
    {
        if (tapped)
        {
            OnTapInteraction(interactPos);
        }
    }

    public virtual void OnTapInteraction(Vector3 interactPos)
    {
    }
}
