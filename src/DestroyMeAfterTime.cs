using UnityEngine;

/// <summary>
/// Destroys its object lifeTime seconds after it starts.
/// </summary>
public class DestroyMeAfterTime : MonoBehaviour
{
    public float lifeTime = 1;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
