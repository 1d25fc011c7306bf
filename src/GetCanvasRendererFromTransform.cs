/*
 * Looks up a CanvasRenderer on the input Transform, optionally also searching its children, and
 * writes it to the output port, or null if none is found. A missing transform and a missing
 * renderer are both logged as errors, but the node still completes.
 */
using UnityEngine;
using CalmScript;

/// <summary>
/// Returns CanvasRenderer from Transform or its children.
/// </summary>
[ScriptNode("Actions/Custom/Transform/Get CanvasRenderer", "Returns CanvasRenderer from Transform or its children.")]
public class GetCanvasRendererFromTransform : ScriptAction {

	/// <summary>
	/// The transform.
	/// </summary>
	[ScriptPort("transform", "The Transform.")]
	InputPort<Transform> transformPort = new InputPort<Transform>();

	/// <summary>
    /// Get children.
    /// </summary>
	[ScriptPort("GetFromChildren", "Wether or not to check children of the transform.")]
	InputPort<bool> getchildren = new InputPort<bool>(false);


	/// <summary>
    /// CanvasRenderer.
    /// </summary>
    [ScriptPort("canvasRenderer", "The canvas renderer.")]
    OutputPort<CanvasRenderer> result = new OutputPort<CanvasRenderer>();

    protected override void OnExecuted()
    {
		CanvasRenderer canvasRenderer = null;
		Transform t = transformPort.GetValue();
		if(t != null)
		{
			CanvasRenderer temp = null;
			// The port is used directly as a bool. Its default of false limits the search to the
			// transform's own GameObject.
			if(getchildren)
			{
				// GetComponentInChildren checks the transform's own GameObject first, and by
				// default it skips inactive children.
				temp = t.GetComponentInChildren<CanvasRenderer>();
			}
			else
			{
				temp = t.GetComponent<CanvasRenderer>();
			}

			if(temp != null)
				canvasRenderer = temp;
			else
				Debug.LogError("No CanvasRenderer found on transform", t.gameObject);
		}
		else
		{
			// Reached when the transform port is null, and the output below is still written as
			// null.
			Debug.LogError("No CanvasRenderer found on transform");
		}




        // Null whenever a lookup failed, so downstream nodes must handle a missing renderer.
        result.Value = canvasRenderer;

        SetAsDone();
    }
}
