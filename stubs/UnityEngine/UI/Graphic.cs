// Stand-in for UnityEngine.UI.Graphic (Unity engine replacement, UI and event system).
namespace UnityEngine.UI
{
	public class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return true;
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
		}
	}
}
