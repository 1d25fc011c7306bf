// Stand-in for UnityEngine.EventSystems.ISubmitHandler (Unity engine replacement, UI and event system).
namespace UnityEngine.EventSystems
{
	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}
}
