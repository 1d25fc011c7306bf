// Stand-in for UnityEngine.Rigidbody (Unity engine replacement, physics): a body that flies under gravity and forces (Physics.Simulate), with no collisions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		static readonly List<Rigidbody> all = new List<Rigidbody>();

		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_Drag;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyConstraints m_Constraints;
		[SerializeField] bool m_DetectCollisions = true;
		[SerializeField] float m_MaxAngularVelocity = 7f;

		// Motion is not copied by Instantiate, as in Unity.
		[NonSerialized] Vector3 m_Velocity;
		[NonSerialized] Vector3 m_AngularVelocity;
		// What AddForce/AddTorque gathered for the next step: accelerations (per second) and velocity changes (at once).
		[NonSerialized] Vector3 pendingAcceleration, pendingVelocityChange, pendingAngularAcceleration, pendingAngularChange;

		public Rigidbody()
		{
			all.Add(this);
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set { m_AngularVelocity = value; }
		}

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Mathf.Max(value, 1e-7f); }
		}

		public float drag
		{
			get { return m_Drag; }
			set { m_Drag = Mathf.Max(value, 0f); }
		}

		public bool useGravity
		{
			get { return m_UseGravity; }
			set { m_UseGravity = value; }
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		public RigidbodyConstraints constraints
		{
			get { return m_Constraints; }
			set { m_Constraints = value; }
		}

		public bool detectCollisions
		{
			get { return m_DetectCollisions; }
			set { m_DetectCollisions = value; }
		}

		// The body's pose is its transform's world pose; setting it (or MovePosition/MoveRotation) moves the object at once.
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		// Force and Acceleration act over the next step's duration; Impulse and VelocityChange are applied whole at the
		// next step. Force and Impulse are divided by the mass. A kinematic body ignores forces.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: pendingAcceleration += force / m_Mass; break;
				case ForceMode.Acceleration: pendingAcceleration += force; break;
				case ForceMode.Impulse: pendingVelocityChange += force / m_Mass; break;
				default: pendingVelocityChange += force; break;
			}
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		// Torque in world space; Force and Impulse are divided by the inertia (see Inertia).
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: pendingAngularAcceleration += torque / Inertia(); break;
				case ForceMode.Acceleration: pendingAngularAcceleration += torque; break;
				case ForceMode.Impulse: pendingAngularChange += torque / Inertia(); break;
				default: pendingAngularChange += torque; break;
			}
		}

		// Unity's explosion: a force along the line from the explosion to the body, fading linearly to zero at the
		// radius (a radius of 0 means no fall-off), the distance taken to the nearest point of the body's collider
		// box; the upwards modifier moves the explosion's apparent position down.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 centre = position;
			Vector3 nearest = centre;
			Collider shape = GetComponent<Collider>();
			if (shape != null)
			{
				Bounds b = shape.bounds;
				nearest = Vector3.Min(Vector3.Max(explosionPosition, b.min), b.max);
			}
			float distance = Vector3.Distance(explosionPosition, nearest);
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
			AddForce((centre - from).normalized * (explosionForce * scale), mode);
		}

		// Moment of inertia about any axis: a solid sphere of the first sphere collider's world radius, else a unit cube.
		float Inertia()
		{
			SphereCollider sphere = GetComponent<SphereCollider>();
			float inertia = m_Mass / 6f;
			if (sphere != null)
			{
				float r = sphere.bounds.extents.x;
				inertia = 0.4f * m_Mass * r * r;
			}
			return Mathf.Max(inertia, 1e-7f);
		}

		// One fixed step: every non-kinematic body on an active object gets gravity, its gathered forces, drag and
		// its constraints, then moves by its velocity and turns by its angular velocity.
		internal static void StepAll(float dt)
		{
			all.RemoveAll(b => b.destroyed);
			foreach (Rigidbody body in all.ToArray())
			{
				if (!body.destroyed && body.go != null && body.go.activeInHierarchy)
				{
					body.Step(dt);
				}
			}
		}

		void Step(float dt)
		{
			if (m_IsKinematic)
			{
				ClearPending();
				return;
			}
			Vector3 v = m_Velocity + pendingVelocityChange + pendingAcceleration * dt;
			if (m_UseGravity)
			{
				v += Physics.gravity * dt;
			}
			v *= Mathf.Max(0f, 1f - m_Drag * dt);
			Vector3 w = m_AngularVelocity + pendingAngularChange + pendingAngularAcceleration * dt;
			w *= Mathf.Max(0f, 1f - m_AngularDrag * dt);
			if (w.magnitude > m_MaxAngularVelocity)
			{
				w = w.normalized * m_MaxAngularVelocity;
			}
			ClearPending();
			// Constraints freeze world axes.
			RigidbodyConstraints c = m_Constraints;
			v = new Vector3(Has(c, RigidbodyConstraints.FreezePositionX) ? 0f : v.x, Has(c, RigidbodyConstraints.FreezePositionY) ? 0f : v.y, Has(c, RigidbodyConstraints.FreezePositionZ) ? 0f : v.z);
			w = new Vector3(Has(c, RigidbodyConstraints.FreezeRotationX) ? 0f : w.x, Has(c, RigidbodyConstraints.FreezeRotationY) ? 0f : w.y, Has(c, RigidbodyConstraints.FreezeRotationZ) ? 0f : w.z);
			m_Velocity = v;
			m_AngularVelocity = w;
			if (v != Vector3.zero)
			{
				transform.position += v * dt;
			}
			float speed = w.magnitude;
			if (speed > 0f)
			{
				transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
			}
		}

		static bool Has(RigidbodyConstraints c, RigidbodyConstraints flag)
		{
			return (c & flag) != 0;
		}

		void ClearPending()
		{
			pendingAcceleration = pendingVelocityChange = pendingAngularAcceleration = pendingAngularChange = Vector3.zero;
		}
	}
}
