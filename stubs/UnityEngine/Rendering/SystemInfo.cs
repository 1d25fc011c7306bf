// Stand-in for UnityEngine.SystemInfo (Unity engine replacement, rendering): what the machine supports; image
// effects and render textures are always supported, and the operating system is the real one.
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>Stand-in only: settable so a test can pretend another system (defaults to the real OS description).</summary>
		public static string operatingSystem { get; set; } = RealSystem();

		static SystemInfo()
		{
			Engine.Resetting += () => operatingSystem = RealSystem();
		}

		static string RealSystem()
		{
			return RuntimeInformation.OSDescription + (System.Environment.Is64BitOperatingSystem ? " 64bit" : "");
		}

		public static bool supportsImageEffects
		{
			get { return true; }
		}
	}
}
