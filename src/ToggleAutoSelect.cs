/*
 * A Toggle that flips its value whenever it gains selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleAutoSelect : Toggle
{
	public override void OnSelect (BaseEventData eventData)
	{
		base.OnSelect(eventData);
		OnSubmit(eventData);
	}
}
