using UnityEngine;

namespace Movement.Splines
{
    /// <summary>
    /// A cubic Bezier curve from p0 to p3, shaped by the control points p1 and p2.
    /// </summary>
    public class CubicBezierCurve
    {
        private readonly Vector3 p0, p1, p2, p3;

        public CubicBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
        }

        /// <summary>
        /// The point at t, from p0 at 0 to p3 at 1.
        /// </summary>
        public Vector3 Evaluate(float t)
        {
            float u = 1 - t;
            return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
        }
    }
}
