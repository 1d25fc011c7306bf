// Stand-in for UnityEngine.UI.VertexHelper (Unity engine replacement, UI and event system).
namespace UnityEngine.UI
{
	public class VertexHelper
	{
	}
}
