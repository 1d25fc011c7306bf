// Stand-in for UnityEngine.Profiling.Profiler (Unity engine replacement, rendering): memory figures
// come from the .NET runtime and from the sizes of textures and meshes.
namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		// The process's working set stands in for the native heap in use.
		public static uint usedHeapSize
		{
			get { return (uint)System.Math.Min(System.Environment.WorkingSet, uint.MaxValue); }
		}

		public static uint GetMonoUsedSize()
		{
			return (uint)System.Math.Min(System.GC.GetTotalMemory(false), uint.MaxValue);
		}

		// Estimated bytes of an object's data: 4 bytes a pixel for textures (plus depth for render textures),
		// the vertex and index arrays for meshes, nothing known for other objects.
		public static int GetRuntimeMemorySize(Object o)
		{
			RenderTexture rt = o as RenderTexture;
			if (rt != null)
			{
				return rt.width * rt.height * (4 + rt.depth / 8);
			}
			Texture t = o as Texture;
			if (t != null)
			{
				return t.width * t.height * 4;
			}
			Mesh m = o as Mesh;
			if (m != null)
			{
				return m.DataSize();
			}
			return 0;
		}
	}
}
