// Stand-in for UnityEngine.Collider (Unity engine replacement, physics): base of the colliders; world bounds and ray tests, no contacts.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		// Every collider ever made, in creation order (destroyed ones are dropped when the list is walked).
		static readonly List<Collider> all = new List<Collider>();

		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;
		[SerializeField] PhysicMaterial m_Material;

		protected Collider()
		{
			all.Add(this);
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public PhysicMaterial sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		// The Rigidbody on this object or the nearest parent, as for a compound collider.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public abstract Bounds bounds { get; }

		// Tests this collider alone, whatever its layer; a disabled collider or one on an inactive object is not hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!InScene())
			{
				return false;
			}
			return Hit(ray, maxDistance, out hitInfo);
		}

		internal bool InScene()
		{
			return !destroyed && go != null && m_Enabled && go.activeInHierarchy;
		}

		internal bool Hit(Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (ray.direction == Vector3.zero || !IntersectRay(ray, out distance, out normal) || distance > maxDistance)
			{
				return false;
			}
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}

		// Where a ray with a unit direction enters the shape. As in Unity, a ray that starts inside the shape does not hit it.
		internal abstract bool IntersectRay(Ray ray, out float distance, out Vector3 normal);

		internal static List<Collider> Live()
		{
			all.RemoveAll(c => c.destroyed);
			return all;
		}
	}
}
