// Stand-in for UnityEngine.Screen (Unity engine replacement, physics): the screen size (1280x720 until SetResolution) and sleep timeout.
namespace UnityEngine
{
	public static class Screen
	{
		const int DefaultWidth = 1280, DefaultHeight = 720;

		static Screen()
		{
			Engine.Resetting += () =>
			{
				width = DefaultWidth;
				height = DefaultHeight;
				fullScreen = true;
				sleepTimeout = -2;
			};
		}

		public static int width { get; private set; } = DefaultWidth;
		public static int height { get; private set; } = DefaultHeight;
		public static bool fullScreen { get; set; } = true;

		// -1 never sleeps (SleepTimeout.NeverSleep), -2 follows the device setting (SleepTimeout.SystemSetting).
		public static int sleepTimeout { get; set; } = -2;

		// Also how the host sets the screen size. Takes effect at once.
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = System.Math.Max(1, width);
			Screen.height = System.Math.Max(1, height);
			fullScreen = fullscreen;
		}
	}
}
