/*
 * Animates the visual child's local scale between 1 and a screen scale. At Start, scaleAtScreen is
 * divided by this object's own local scale to give realScaleAtScreen. State changes set a target,
 * and Update steps toward it at scaleSpeed per second until it is reached. SetScaleAtScreen(float)
 * instead sets the scale directly from a curve-shaped lerp between the saved start scale and the
 * screen scale, stopping any animation.
 */
using UnityEngine;

public class ElvinixScaler : ElvinixStateBehaviour
{
    bool isScaling;

    public float scaleSpeed = 1;

    public Vector3 scaleAtScreen = new Vector3(0.35f, 0.35f, 0.35f);
    Vector3 targetScale = Vector3.one;

    Vector3 realScaleAtScreen = Vector3.one;
    Vector3 invParentScale = Vector3.one;

    public AnimationCurve scaleInCurve = AnimationCurve.Linear(0, 0, 1, 1);

    Vector3 startScale = Vector3.one;

    private void Start()
    {
        Vector3 parentScale = transform.localScale;
        // With a parent scale of 2 the inverse is 0.5, so a scaleAtScreen of 0.35 becomes 0.175 on
        // the child, giving an apparent size of 0.35.
        invParentScale = new Vector3(1.0f / parentScale.x, 1.0f / parentScale.y, 1.0f / parentScale.z);

        realScaleAtScreen = Vector3.Scale(scaleAtScreen, invParentScale);

        startScale = ChildTransform.localScale;
    }

    private void Update()
    {
        if (isScaling)
        {
            Vector3 currentScale = ChildTransform.localScale;
            // Unity's Vector3 inequality is approximate, so reaching the target through
            // MoveTowards ends the animation.
            if (currentScale != targetScale)
            {
                ChildTransform.localScale = Vector3.MoveTowards(currentScale, targetScale, scaleSpeed * Time.deltaTime);
            }
            else
            {
                isScaling = false;
            }
        }
    }

    protected override void OnStateChanged(ElvinixStates newState, ElvinixStates oldState)
    {
        switch (newState)
        {
            case ElvinixStates.Flying:
            case ElvinixStates.Tossed:
            case ElvinixStates.Walking:
            case ElvinixStates.Climbing:
            case ElvinixStates.Behaviour:

                // Scale to default
                isScaling = true;
                targetScale = Vector3.one;
                break;

            case ElvinixStates.Collecting:

                // Scale to screen
                isScaling = true;
                targetScale = realScaleAtScreen;
                break;

            // Stops animating so the dragger or the resetor can set the scale directly.
            case ElvinixStates.Dragged:
            case ElvinixStates.Reseting:

                // Abort Scaling
                isScaling = false;
                break;
        }
    }

    public void AbortScaling()
    {
        isScaling = false;
    }

    public void SaveCurrentScale(bool abortScaling)
    {
        startScale = ChildTransform.localScale;

        if (abortScaling)
            AbortScaling();
    }

    public void SetTargetScale(Vector3 scale)
    {
        isScaling = true;
        targetScale = scale;
    }

    public void SetTargetFullScale(Vector3 scale)
    {
        isScaling = true;
        // Divided by the parent scale, the same way realScaleAtScreen is.
        targetScale = Vector3.Scale(scale, invParentScale);
    }

    public void SetDefaultScale()
    {
        isScaling = true;
        targetScale = Vector3.one;
    }

    public void SetScaleAtScreen()
    {
        isScaling = true;
        targetScale = realScaleAtScreen;
    }

    public void SetScaleAtScreen(float scaleT)
    {
        // The curve output is clamped so curves that overshoot 0 to 1 can't push the scale beyond
        // either end.
        scaleT = Mathf.Clamp01(scaleInCurve.Evaluate(scaleT));

        isScaling = false;
        ChildTransform.localScale = Vector3.Lerp(startScale, realScaleAtScreen, scaleT);
    }

    /// <summary>
    /// Same curve mapping as SetScaleAtScreen, without touching the scale.
    /// </summary>
    public float ConvertT(float t)
    {
        return Mathf.Clamp01(scaleInCurve.Evaluate(t));
    }

}
