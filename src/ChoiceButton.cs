/*
 * On a pointer click, broadcasts an OnChoiceClicked message carrying this button's choice name on
 * the script channel named GUI, doing nothing if that channel isn't found.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CalmScript;

public class ChoiceButton : MonoBehaviour, IPointerClickHandler {

	private const string ChannelName = "GUI";
	private const string MessageName = "OnChoiceClicked";

	[SerializeField]
	string choiceName = string.Empty;

	void IPointerClickHandler.OnPointerClick (PointerEventData eventData) 
	{
		BroadcastScriptMessage (choiceName);
	}

	private static void BroadcastScriptMessage(string choiceName)
	{
		ScriptChannel channel = ScriptChannel.Find(ChannelName);

		if(channel != null)
		{
			channel.Broadcast(MessageName, choiceName);
		}
	}
}
