// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity engine replacement, UI and event system).
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
	}
}
