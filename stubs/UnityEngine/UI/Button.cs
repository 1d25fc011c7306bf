// Stand-in for UnityEngine.UI.Button (Unity engine replacement, UI and event system).
namespace UnityEngine.UI
{
	public class Button : Selectable
	{
	}
}
