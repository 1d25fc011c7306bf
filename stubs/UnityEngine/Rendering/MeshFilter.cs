// Stand-in for UnityEngine.MeshFilter (Unity engine replacement, rendering): the mesh of a MeshRenderer, with
// Unity's rule that reading mesh gives this filter its own copy of the shared mesh.
using System;

namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		// The copy this filter made itself (a clone of the object makes its own again).
		[NonSerialized] Mesh instance;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		// First read copies the shared mesh (named "<name> Instance") and assigns the copy; with no mesh a new
		// empty mesh is made and assigned.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					instance = m_Mesh;
				}
				else if (!ReferenceEquals(m_Mesh, instance))
				{
					Mesh copy = (Mesh)m_Mesh.CloneAsset();
					copy.name = m_Mesh.name + " Instance";
					instance = copy;
					m_Mesh = copy;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}
}
