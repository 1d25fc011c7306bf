// Stand-in for UnityEngine.RectTransform (Unity engine replacement): a Transform with a UI rectangle.
namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
	}
}
