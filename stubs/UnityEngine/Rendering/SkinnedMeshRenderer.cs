// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine replacement, rendering): a skinned mesh with its bones
// and skin quality; nothing is skinned or drawn.
namespace UnityEngine
{
	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

	public class SkinnedMeshRenderer : Renderer
	{
		Mesh m_Mesh;
		Transform[] m_Bones = new Transform[0];
		Transform m_RootBone;
		SkinQuality m_Quality = SkinQuality.Auto;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		// The getter returns a copy of the array, the setter stores a copy.
		public Transform[] bones
		{
			get { return (Transform[])m_Bones.Clone(); }
			set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		}

		public SkinQuality quality
		{
			get { return m_Quality; }
			set { m_Quality = value; }
		}

		internal override Mesh BoundsMesh()
		{
			return m_Mesh;
		}
	}
}
