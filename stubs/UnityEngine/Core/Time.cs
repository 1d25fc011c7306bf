// Stand-in for UnityEngine.Time (Unity engine replacement): kept by the frame driver (Engine.Step).
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = Mathf.Max(0f, value); }
		}

		internal static void Advance(float unscaledDelta)
		{
			frameCount++;
			unscaledDeltaTime = unscaledDelta;
			unscaledTime += unscaledDelta;
			// Unity caps deltaTime at Time.maximumDeltaTime; this stub never caps it.
			deltaTime = unscaledDelta * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
