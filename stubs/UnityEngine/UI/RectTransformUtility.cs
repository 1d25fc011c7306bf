// Stand-in for UnityEngine.RectTransformUtility (Unity engine replacement, UI and event system): screen points
// against RectTransforms. A null camera means a screen-space overlay canvas: world x,y are screen pixels.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			float distance;
			return RayToRectangle(rect, screenPoint, cam, out worldPoint, out distance);
		}

		// Where the screen point's ray (a line along +z for a null camera) meets the rectangle's plane, and how far
		// along the ray that is. A camera's ray only hits in front of it.
		internal static bool RayToRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint, out float distance)
		{
			worldPoint = Vector3.zero;
			distance = 0f;
			Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
			Vector3 direction = Vector3.forward;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
				origin = ray.origin;
				direction = ray.direction;
			}
			Vector3 normal = rect.rotation * Vector3.back;
			float along = Vector3.Dot(normal, direction);
			if (Mathf.Abs(along) < 1e-6f)
			{
				return false;
			}
			distance = Vector3.Dot(normal, rect.position - origin) / along;
			if (cam != null && distance < 0f)
			{
				return false;
			}
			worldPoint = origin + direction * distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
			{
				return false;
			}
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}
	}
}
