// Stand-in for UnityEngine.UI.Image (Unity engine replacement, UI and event system).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
	}
}
