/*
 * A branch node that raycasts through the current EventSystem at the mouse position. It takes the
 * true branch only if the given GameObject itself is among the hits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using CalmScript;

/// <summary>
/// Returns if the pointer is currently over the defined UI element.
/// </summary>
[ScriptNode("Actions/UI/Is Pointer Over UI Element", "Returns if the pointer is currently over the defined UI element.")]
public class IsPointerOverUIElementScriptAction : BranchScriptAction {

	/// <summary>
	/// gameObject that should be tested.
	/// </summary>
	[ScriptPort("gameObject", "GameObject to check against.")]
	InputPort<GameObject> gameObj = new InputPort<GameObject>();

	protected override void OnExecuted()
	{
		bool containsPointer = false;
		var system = EventSystem.current;
		var evtPointer = new PointerEventData(system);
		evtPointer.position = Input.mousePosition;

		// With no current EventSystem, execution goes down the false branch without raycasting.
		if(evtPointer != null && system != null)
		{
	        var raycastList = new List<RaycastResult>();
	        system.RaycastAll(evtPointer, raycastList);
	        for(int i = 0; i < raycastList.Count; i++){
	        	// Exact GameObject comparison, so a hit on a child of gameObj does not count. The
	        	// loop keeps going after a match, which leaves the result unchanged.
	        	if(raycastList[i].gameObject == (GameObject)gameObj) {
	        		containsPointer = true;
	        	}
	        }

	        if(containsPointer)
	        	ExecuteOnTrue();
	        else
				ExecuteOnFalse();
		}
		else
		{
			ExecuteOnFalse();
		}
	}
}
