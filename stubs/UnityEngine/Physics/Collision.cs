// Stand-in for UnityEngine.Collision (Unity engine replacement, physics): what an OnCollision message carries; the host makes it.
namespace UnityEngine
{
	public class Collision
	{
		readonly Collider m_Collider;
		readonly Vector3 m_RelativeVelocity;

		/// <summary>Stand-in only: the host builds the collision it sends with SendMessage("OnCollisionEnter", collision).</summary>
		public Collision(Collider collider, Vector3 relativeVelocity)
		{
			m_Collider = collider;
			m_RelativeVelocity = relativeVelocity;
		}

		// The collider that was hit, and the relative linear velocity of the two bodies.
		public Collider collider { get { return m_Collider; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
	}
}
