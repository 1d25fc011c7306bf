// Stand-in for UnityEngine.MeshRenderer (Unity engine replacement, rendering): draws (nothing of) its MeshFilter's mesh.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override Mesh BoundsMesh()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			return filter != null ? filter.sharedMesh : null;
		}
	}
}
