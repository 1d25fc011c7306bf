using UnityEngine;

/// <summary>
/// Despawns a creature: shrinks its visual to nothing while moving it to an end point, then destroys
/// the creature.
/// </summary>
public class DestroyScaleDown : MonoBehaviour
{
    public float duration = 0.5f;

    private Transform scaleDownTransform;
    private Vector3 startScale;
    private Vector3 startPosition;
    private Vector3 endPosition;
    private float timer;
    private bool isActive;

    public void SetScaleDownTransform(Transform scaleDown)
    {
        scaleDownTransform = scaleDown;
    }

    public void Activate(Vector3 end)
    {
        if (scaleDownTransform == null)
        {
            scaleDownTransform = transform;
        }

        startScale = scaleDownTransform.localScale;
        startPosition = transform.position;
        endPosition = end;
        timer = 0;
        isActive = true;

        // Physics no longer moves the creature; this component does.
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.velocity = Vector3.zero;
            body.isKinematic = true;
        }
    }

    private void Update()
    {
        if (!isActive)
        {
            return;
        }

        timer += Time.deltaTime;
        float t = duration > 0 ? Mathf.Clamp01(timer / duration) : 1;
        transform.position = Vector3.Lerp(startPosition, endPosition, t);
        scaleDownTransform.localScale = Vector3.Lerp(startScale, Vector3.zero, t);

        if (t >= 1)
        {
            isActive = false;
            Destroy(gameObject);
        }
    }
}
