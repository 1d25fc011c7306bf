// Part of the Unity engine stand-in (UI and event system): TEMPORARY. Lets this area compile before the Camera
// stand-in (physics area) has WorldToScreenPoint and ScreenPointToRay. Once Camera has those instance methods,
// C# binds every call to them instead of these, and this file should be deleted.
using System;

namespace UnityEngine
{
	static class CameraBridge
	{
		public static Vector3 WorldToScreenPoint(this Camera camera, Vector3 position)
		{
			throw new NotSupportedException("Camera.WorldToScreenPoint: the Camera stand-in is not merged yet.");
		}

		public static Ray ScreenPointToRay(this Camera camera, Vector3 position)
		{
			throw new NotSupportedException("Camera.ScreenPointToRay: the Camera stand-in is not merged yet.");
		}
	}
}
