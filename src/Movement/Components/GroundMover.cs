using UnityEngine;

namespace Movement.Components
{
    /// <summary>
    /// Keeps a ground creature on the ground below it. Each physics step a ray is cast down from above
    /// the body: a walking creature is put on the point it hits, a tossed one only stops sinking there.
    /// Turning UsePhysics on again places the creature at once.
    /// </summary>
    public class GroundMover : MonoBehaviour
    {
        public LayerMask groundLayers = -1;
        public float rayStartHeight = 1;
        public float rayLength = 20;

        private bool usePhysics = true;

        public bool UsePhysics
        {
            get { return usePhysics; }
            set
            {
                usePhysics = value;
                if (usePhysics && enabled)
                {
                    FollowGround();
                }
            }
        }

        private void FixedUpdate()
        {
            if (usePhysics)
            {
                FollowGround();
            }
        }

        private void FollowGround()
        {
            ElvinixControl control = GetComponent<ElvinixControl>();
            ElvinixStates state = control != null ? control.ElvinixState : ElvinixStates.Walking;
            if (state != ElvinixStates.Walking && state != ElvinixStates.Tossed)
            {
                return;
            }

            Rigidbody body = GetComponent<Rigidbody>();
            Vector3 position = body.position;
            float groundHeight;
            if (!FindGround(position, out groundHeight) || (state == ElvinixStates.Tossed && position.y > groundHeight))
            {
                return;
            }

            position.y = groundHeight;
            body.position = position;

            Vector3 velocity = body.velocity;
            if (velocity.y < 0)
            {
                velocity.y = 0;
                body.velocity = velocity;
            }
        }

        /// <summary>
        /// The height of the nearest ground hit below the point, leaving out the creature's own colliders.
        /// </summary>
        private bool FindGround(Vector3 position, out float height)
        {
            height = 0;
            float nearest = float.MaxValue;
            foreach (RaycastHit hit in Physics.RaycastAll(position + Vector3.up * rayStartHeight, Vector3.down, rayLength, groundLayers))
            {
                if (hit.distance < nearest && !hit.transform.IsChildOf(transform))
                {
                    nearest = hit.distance;
                    height = hit.point.y;
                }
            }
            return nearest < float.MaxValue;
        }
    }
}
