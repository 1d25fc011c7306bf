/*
 * Picks random world points inside a sphere of the given radius around this transform, and when
 * selected in the editor draws three circles outlining it on the local axes.
 */
using UnityEngine;

public class ElvinixMovementSphere : ElvinixMovementArea
{
    public float radius = 1;
    
    // *** Gizmos

    private const float ThetaScale = 0.1f;
    private const float PIx2 = 2 * Mathf.PI;

    public override Vector3 SampleRandom()
    {
        // The point is taken in local space, so the transform's rotation and scale apply; a
        // non-uniform scale stretches the sphere.
        return transform.TransformPoint(Random.insideUnitSphere * radius);
    }

    private void OnDrawGizmosSelected()
    {
        DrawCircleXGizmos();
        DrawCircleYGizmos();
        DrawCircleZGizmos();
    }


    /// <summary>
    /// Circle around the local X axis, in the YZ plane, starting at (0, radius, 0).
    /// </summary>
    private void DrawCircleXGizmos()
    {
        
        Vector3 prev = transform.TransformPoint(new Vector3(0, radius, 0));
        Vector3 first = prev;

        // Steps of 0.1 radians give about 62 points; the last DrawLine below closes the gap back
        // to the start.
        for (float theta = ThetaScale; theta < PIx2; theta += ThetaScale)
        {
            Vector3 next = transform.TransformPoint(new Vector3(0, radius * Mathf.Cos(theta), radius * Mathf.Sin(theta)));

            Gizmos.DrawLine(prev, next);
            prev = next;
        }        

        Gizmos.DrawLine(prev, first);
    }

    /// <summary>
    /// Circle around the local Y axis, in the XZ plane.
    /// </summary>
    private void DrawCircleYGizmos()
    {

        Vector3 prev = transform.TransformPoint(new Vector3(radius, 0, 0));
        Vector3 first = prev;

        for (float theta = ThetaScale; theta < PIx2; theta += ThetaScale)
        {
            Vector3 next = transform.TransformPoint(new Vector3(
                radius * Mathf.Cos(theta),
                0,
                radius * Mathf.Sin(theta)
                ));

            Gizmos.DrawLine(prev, next);
            prev = next;
        }

        Gizmos.DrawLine(prev, first);
    }

    /// <summary>
    /// Circle around the local Z axis, in the XY plane.
    /// </summary>
    private void DrawCircleZGizmos()
    {

        Vector3 prev = transform.TransformPoint(new Vector3(radius, 0, 0));
        Vector3 first = prev;

        for (float theta = ThetaScale; theta < PIx2; theta += ThetaScale)
        {
            Vector3 next = transform.TransformPoint(new Vector3(
                radius * Mathf.Cos(theta),
                radius * Mathf.Sin(theta),
                0
                ));

            Gizmos.DrawLine(prev, next);
            prev = next;
        }
        Gizmos.DrawLine(prev, first);
    }
}
