using UnityEngine;

/// <summary>
/// Drops its object with gravity until it reaches the ground that a downward ray finds below it.
/// </summary>
public class FallWithGravity : MonoBehaviour
{
    public float raycastDistance = 20;
    public LayerMask groundLayers = -1;

    private float fallSpeed;

    private void Update()
    {
        fallSpeed -= Physics.gravity.y * Time.deltaTime;
        float step = fallSpeed * Time.deltaTime;

        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, raycastDistance, groundLayers) && hit.distance <= step)
        {
            transform.position = hit.point;
            enabled = false;
        }
        else
        {
            transform.position += Vector3.down * step;
        }
    }
}
