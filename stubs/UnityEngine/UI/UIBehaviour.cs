// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity engine replacement, UI and event system): the base of
// the UI components.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
