/*
 * Pushes a set of transforms along their own up axis by moveLength, holds them out, then pulls
 * them back, once per trigger. Start works out both end poses in each parent's space. Update steps
 * through moving out, staying out and moving in, and the trigger reports done once the return
 * finishes.
 */
using UnityEngine;

public class TriggerMoveSpike : BaseTrigger
{
    private bool isActive;
    public Transform[] moveTransforms;
    /// <summary>
    /// Both arrays hold positions in each transform's parent space, so they can be assigned to
    /// localPosition directly.
    /// </summary>
    private Vector3[] originalPositions;
    private Vector3[] outPositions;
    public float moveLength = 1;

    private float moveTimer;
    public float moveTime = 1;
    public float stayOutTime = 1;
    /// <summary>
    /// 0 is moving out, 1 is staying out, and anything else is moving in.
    /// </summary>
    private int moveStep;

    public AnimationCurve moveOutCurve;
    public AnimationCurve moveInCurve;

    public bool startInside = true;

    private void Start()
    {
        originalPositions = new Vector3[moveTransforms.Length];
        outPositions = new Vector3[moveTransforms.Length];

        if (startInside)
        {
            for (int i = 0; i < originalPositions.Length; i++)
            {
                originalPositions[i] = moveTransforms[i].localPosition;
            }

            // TransformPoint applies the transform's own rotation and scale, so a localScale.y of
            // 2 with moveLength 1 moves two parent-space units along its up axis.
            Vector3 vp = new Vector3(0, moveLength, 0);
            for (int i = 0; i < outPositions.Length; i++)
            {
                Vector3 wp = moveTransforms[i].TransformPoint(vp);
                // Converted back to parent space; a transform without a parent keeps the world
                // point, which equals its local position.
                outPositions[i] = moveTransforms[i].parent != null ? moveTransforms[i].parent.InverseTransformPoint(wp) : wp;
            }
        }
        else
        {
            // Starting outside: the current pose becomes the out pose, the inside pose is one
            // moveLength down, and the transforms jump there immediately.
            for (int i = 0; i < outPositions.Length; i++)
            {
                outPositions[i] = moveTransforms[i].localPosition;
            }

            Vector3 vp = new Vector3(0, -moveLength, 0);
            for (int i = 0; i < originalPositions.Length; i++)
            {
                originalPositions[i] = moveTransforms[i].TransformPoint(vp);
                // As in the branch above, a transform without a parent keeps the world point.
                originalPositions[i] = moveTransforms[i].parent != null ? moveTransforms[i].parent.InverseTransformPoint(originalPositions[i]) : originalPositions[i];
                moveTransforms[i].localPosition = originalPositions[i];
            }
        }
    }

    protected override void OnTriggered()
    {
        // A call during a move restarts from step 0, so positions jump back onto the move-out
        // path.
        isActive = true;
        moveTimer = 0;
        moveStep = 0;
    }

    private void Update()
    {
        if (isActive)
        {
            moveTimer += Time.deltaTime;

            if (moveStep == 0)
            {
                //Move out
                float t = moveTimer / moveTime;
                // The curve is sampled only for t in [0, 1); the last frame snaps to the exact end
                // pose.
                if (t < 1)
                {
                    t = moveOutCurve.Evaluate(t);
                    for (int i = 0; i < moveTransforms.Length; i++)
                    {
                        moveTransforms[i].localPosition = Vector3.Lerp(originalPositions[i], outPositions[i], t);
                    }
                }
                else
                {
                    for (int i = 0; i < moveTransforms.Length; i++)
                    {
                        moveTransforms[i].localPosition = outPositions[i];
                    }
                    // Each phase times itself from zero. With moveTime 1 and stayOutTime 1, a full
                    // cycle takes about three seconds.
                    moveStep++;
                    moveTimer = 0;
                }
            }
            else if (moveStep == 1)
            {
                //Stay out
                if (moveTimer >= stayOutTime)
                {
                    moveStep++;
                    moveTimer = 0;
                }
            }
            else
            {
                //Move in
                float t = moveTimer / moveTime;
                if (t < 1)
                {
                    // The move-in has its own curve, lerping from the out pose back to the inside
                    // pose.
                    t = moveInCurve.Evaluate(t);
                    for (int i = 0; i < moveTransforms.Length; i++)
                    {
                        moveTransforms[i].localPosition = Vector3.Lerp(outPositions[i], originalPositions[i], t);
                    }
                }
                else
                {
                    for (int i = 0; i < moveTransforms.Length; i++)
                    {
                        moveTransforms[i].localPosition = originalPositions[i];
                    }
                    // Clearing isActive is what makes IsTriggerDone return true and lets the
                    // spawner fire again.
                    isActive = false;
                    moveTimer = 0;
                }
            }
        }
    }

    public override bool IsTriggerDone()
    {
        return !isActive;
    }
}
