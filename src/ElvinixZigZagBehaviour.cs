/*
 * Moves the elvinix along three straight segments through four key points laid out on the camera's
 * right and up axes. The points sit either around its own position or around a spot in front of
 * the camera, and each segment takes a third of activeTime. Initialize builds the points and
 * resets the index and timer. Each update lerps along the current segment and drives the trail
 * override time on the first and last segments.
 */
using UnityEngine;

public class ElvinixZigZagBehaviour : ElvinixBehaviour
{
    public enum DanceTypes
    {
        AtPosition,
        AtScreen,
    }

    public DanceTypes danceType = DanceTypes.AtPosition;

    public float distanceFromScreen = 6f;
    public float moveDistance = 1f;
    public LayerMask groundLayers = 0;
    public bool activateElvinixTrail = false;

    Transform cameraTransform;
    Vector3[] keyPoints;
    int currentPoint;
    float timer;
    float timePerLine;

    Vector3 centerViewportPos = Vector3.zero;

    protected override bool RequireOtherElvinix => false;

    protected override bool UsePhysics => false;


    public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
    {
        Initialize(elvinix, null, activeTime);
    }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        cameraTransform = Camera.main.transform;

        // Ground within moveDistance below makes the zigzag go up; otherwise it goes down, so the
        // path isn't driven into the ground.
        bool upWards = Physics.Raycast(me.transform.position, Vector3.down, moveDistance, groundLayers);

        timer = 0f;
        // For example, an activeTime of 3 gives one second per segment.
        timePerLine = activeTime / 3f;
        // Starting at 1 makes the first segment run from keyPoints[0] to keyPoints[1]. The index
        // passes the end at 4, which stops all movement.
        currentPoint = 1;
        keyPoints = new Vector3[4];

        ElvinixAutoCollector autoCollector = me.GetComponent<ElvinixAutoCollector>();
        if (autoCollector != null)
        {
            // The path centre is the collector's stop point in viewport space, or the middle of
            // the screen when there is no collector.
            centerViewportPos = autoCollector.stopViewportPos; 
        }
        else
        {
            centerViewportPos = new Vector3(0.5f, 0.5f, 0);
        }


        if (danceType == DanceTypes.AtScreen)
        {
            Camera mCamera = Camera.main;
            Ray ray = mCamera.ViewportPointToRay(centerViewportPos);
            // The point lies distanceFromScreen along the viewport ray. keyPoints[0] is still the
            // elvinix itself, so the first segment carries it over to the screen path.
            Vector3 position = ray.origin + ray.direction * distanceFromScreen;

            keyPoints[0] = me.transform.position;
            keyPoints[1] = position + cameraTransform.right * moveDistance;
            if (upWards)
            {
                keyPoints[2] = position + cameraTransform.up * moveDistance;
                // The points go centre-right, centre-up, then up-right, so the segments run right,
                // diagonally back, then right again, tracing a Z.
                keyPoints[3] = position + (cameraTransform.up + cameraTransform.right) * moveDistance;
            }
            else
            {
                keyPoints[2] = position + -cameraTransform.up * moveDistance;
                keyPoints[3] = position + (-cameraTransform.up + cameraTransform.right) * moveDistance;
            }
        }
        else
        {
            keyPoints[0] = me.transform.position;
            keyPoints[1] = me.transform.position + cameraTransform.right * moveDistance;
            if (upWards)
            {
                keyPoints[2] = me.transform.position + cameraTransform.up * moveDistance;
                keyPoints[3] = me.transform.position + (cameraTransform.up + cameraTransform.right) * moveDistance;
            }
            else
            {
                keyPoints[2] = me.transform.position + -cameraTransform.up * moveDistance;
                keyPoints[3] = me.transform.position + (-cameraTransform.up + cameraTransform.right) * moveDistance;
            }
        }

        if(activateElvinixTrail)
        {
            me.ElvinixTrailOverride(true);
            // A trail time of -1 is set before the first update changes it.
            me.ElvinixTrailOverrideTime(-1);
        }
    }

    public override void Abort()
    {
        if(activateElvinixTrail)
        {
            me.ElvinixTrailOverride(false);
        }

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        if(currentPoint < keyPoints.Length)
        {
            timer += dt;
            if(timer < timePerLine)
            {
                float t = timer / timePerLine;
                if(currentPoint == 1)
                {
                    me.ElvinixTrailOverrideTime(t);
                }
                else if(currentPoint == 3)
                {
                    // On the last segment the trail time falls from 1 to -1, passing 0 at t = 0.5.
                    // The middle segment leaves it where the first segment ended.
                    me.ElvinixTrailOverrideTime(1f - (2 * t));
                }
                Vector3 start = keyPoints[currentPoint - 1];
                Vector3 end = keyPoints[currentPoint];

                Vector3 pos = Vector3.Lerp(start, end, t);
                transform.position = pos;
            }
            else
            {
                // The frame that ends a segment only resets the timer and advances the index; it
                // moves nothing.
                timer = 0;
                currentPoint ++;
            }
        }
    }
}
