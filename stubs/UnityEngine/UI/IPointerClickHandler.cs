// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (Unity engine replacement, UI and event system).
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
