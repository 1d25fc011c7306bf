// Stand-in for UnityEngine.GeometryUtility (Unity engine replacement): frustum planes and plane/box tests. Partial: other files add overloads.
using System;

namespace UnityEngine
{
	public static partial class GeometryUtility
	{
		// Six planes of the frustum of a world-to-clip matrix, in Unity's order: left, right, bottom, top, near, far.
		// Normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
		{
			Plane[] planes = new Plane[6];
			Matrix4x4 m = worldToProjectionMatrix;
			Vector4 r0 = m.GetRow(0);
			Vector4 r1 = m.GetRow(1);
			Vector4 r2 = m.GetRow(2);
			Vector4 r3 = m.GetRow(3);
			planes[0] = MakePlane(r3 + r0);
			planes[1] = MakePlane(r3 - r0);
			planes[2] = MakePlane(r3 + r1);
			planes[3] = MakePlane(r3 - r1);
			planes[4] = MakePlane(r3 + r2);
			planes[5] = MakePlane(r3 - r2);
			return planes;
		}

		static Plane MakePlane(Vector4 p)
		{
			Vector3 n = new Vector3(p.x, p.y, p.z);
			float len = n.magnitude;
			Plane plane = new Plane();
			if (len > 0f)
			{
				plane.normal = n / len;
				plane.distance = p.w / len;
			}
			return plane;
		}

		// True when the box is inside all planes or crosses any of them; false when it lies fully behind one plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center;
			Vector3 e = bounds.extents;
			for (int i = 0; i < planes.Length; i++)
			{
				Vector3 n = planes[i].normal;
				float radius = e.x * MathF.Abs(n.x) + e.y * MathF.Abs(n.y) + e.z * MathF.Abs(n.z);
				if (Vector3.Dot(n, c) + planes[i].distance + radius < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
