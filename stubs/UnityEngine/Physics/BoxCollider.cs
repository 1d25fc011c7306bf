// Stand-in for UnityEngine.BoxCollider (Unity engine replacement, physics): a box in the object's space (rotated and scaled with it).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		// The world-space box around the eight transformed corners.
		public override Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 e = m_Size * 0.5f;
				Bounds b = new Bounds(m.MultiplyPoint3x4(m_Center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = m_Center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					b.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return b;
			}
		}

		// Slab test in the box's own space; the ray parameter is the same there since the direction is mapped linearly.
		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin);
			Vector3 d = w2l.MultiplyVector(ray.direction);
			if (d == Vector3.zero)
			{
				return false;
			}
			Vector3 lo = m_Center - m_Size * 0.5f;
			Vector3 hi = m_Center + m_Size * 0.5f;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			int enterAxis = 0;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = Axis(o, axis), da = Axis(d, axis), l = Axis(lo, axis), h = Axis(hi, axis);
				if (Mathf.Abs(da) < 1e-12f)
				{
					if (oa < l || oa > h)
					{
						return false;
					}
					continue;
				}
				float t1 = (l - oa) / da, t2 = (h - oa) / da;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					enterAxis = axis;
				}
				tExit = Mathf.Min(tExit, t2);
				if (tEnter > tExit)
				{
					return false;
				}
			}
			if (tEnter < 0f)
			{
				return false;
			}
			float sign = Axis(d, enterAxis) > 0f ? -1f : 1f;
			Vector3 localNormal = new Vector3(enterAxis == 0 ? sign : 0f, enterAxis == 1 ? sign : 0f, enterAxis == 2 ? sign : 0f);
			// Normals map with the inverse transpose of the box's matrix.
			Vector3 n = new Vector3(
				w2l.m00 * localNormal.x + w2l.m10 * localNormal.y + w2l.m20 * localNormal.z,
				w2l.m01 * localNormal.x + w2l.m11 * localNormal.y + w2l.m21 * localNormal.z,
				w2l.m02 * localNormal.x + w2l.m12 * localNormal.y + w2l.m22 * localNormal.z);
			distance = tEnter;
			normal = n.normalized;
			return true;
		}

		static float Axis(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}
	}
}
