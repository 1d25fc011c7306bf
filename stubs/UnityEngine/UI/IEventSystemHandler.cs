// Stand-in for UnityEngine.EventSystems.IEventSystemHandler (Unity engine replacement, UI and event system).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
