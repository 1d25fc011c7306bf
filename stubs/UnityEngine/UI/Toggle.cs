// Stand-in for UnityEngine.UI.Toggle (Unity engine replacement, UI and event system).
namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
	}
}
