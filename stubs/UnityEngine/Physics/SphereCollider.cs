// Stand-in for UnityEngine.SphereCollider (Unity engine replacement, physics): a sphere in the object's space, scaled by its largest scale axis.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		Vector3 WorldCenter
		{
			get { return transform.TransformPoint(m_Center); }
		}

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
		}

		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - cc;
			if (cc <= 0f || disc < 0f)
			{
				return false;
			}
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f)
			{
				return false;
			}
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}
}
