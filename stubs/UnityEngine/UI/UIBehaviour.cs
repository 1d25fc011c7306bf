// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity engine replacement, UI and event system).
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}
}
