// Stand-in for UnityEngine.Projector (Unity engine replacement, rendering): a projector's material and frustum
// settings; nothing is projected.
namespace UnityEngine
{
	public sealed class Projector : Behaviour
	{
		Material m_Material;
		float m_NearClipPlane = 0.1f;
		float m_FarClipPlane = 100f;
		float m_FieldOfView = 60f;
		bool m_Orthographic;
		float m_OrthographicSize = 10f;

		public Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public float nearClipPlane
		{
			get { return m_NearClipPlane; }
			set { m_NearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}
	}
}
