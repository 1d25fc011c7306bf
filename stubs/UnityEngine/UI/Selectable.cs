// Stand-in for UnityEngine.UI.Selectable (Unity engine replacement, UI and event system): an interactable UI
// element that can be the event system's selected object.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				// A selectable that stops being interactable loses the selection, as in Unity.
				EventSystem system = EventSystem.current;
				if (!value && system != null && system.currentSelectedGameObject == gameObject)
				{
					system.SetSelectedGameObject(null);
				}
			}
		}

		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		// Makes this the current event system's selected object, which sends OnSelect here.
		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null || system.alreadySelecting)
			{
				return;
			}
			system.SetSelectedGameObject(gameObject);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}
	}
}
