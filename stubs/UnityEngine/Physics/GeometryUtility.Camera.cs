// Stand-in for UnityEngine.GeometryUtility (Unity engine replacement, physics): the frustum planes of a camera (second part of the partial class).
namespace UnityEngine
{
	public static partial class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}
	}
}
