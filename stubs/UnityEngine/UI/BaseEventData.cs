// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity engine replacement, UI and event system).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}
}
