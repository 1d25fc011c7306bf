// Stand-in for UnityEngine.UI.Selectable (Unity engine replacement, UI and event system).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public virtual void OnSelect(BaseEventData eventData)
		{
		}
	}
}
