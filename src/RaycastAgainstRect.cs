using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used in toys that need to capture input for whole canvas rect.
/// (For yellow button example)
/// </summary>
public class RaycastAgainstRect : Graphic
{
	// > Make a full canvas raycast blocker/rect without a image/text:
	// https://answers.unity.com/questions/1031293/ui-catching-input-on-whole-screen-from-non-ui-obj.html

    public override bool Raycast(Vector2 sp, Camera eventCamera) { return true; }

    /// <summary>
    /// No vertices are produced, so nothing is drawn, while the raycast override above makes the
    /// whole rect catch input.
    /// </summary>
    protected override void OnPopulateMesh (VertexHelper vh) {
        vh.Clear ();
    }
}
