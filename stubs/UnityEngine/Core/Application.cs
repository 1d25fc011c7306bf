// Stand-in for UnityEngine.Application and AsyncOperation (Unity engine replacement). No scene assets
// exist: loading a level destroys every object not kept with DontDestroyOnLoad and records the level.
// The settable members marked stand-in only are how the host and tests set the machine up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, tvOS = 31
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction
	{
		internal Action activate;
		internal int createdFrame;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public static class Application
	{
		static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

		/// <summary>Stand-in only: the scene names of the build, by index.</summary>
		public static readonly List<string> levelNames = new List<string>();

		/// <summary>Stand-in only: set when the scripts asked to quit.</summary>
		public static bool quitRequested;

		public static RuntimePlatform platform { get; set; } = DefaultPlatform();
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-data");
		public static int targetFrameRate { get; set; } = -1;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = "";

		static Application()
		{
			Engine.Resetting += () =>
			{
				loading.Clear();
				loadedLevel = 0;
				loadedLevelName = "";
				quitRequested = false;
				levelNames.Clear();
				platform = DefaultPlatform();
				internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				targetFrameRate = -1;
			};
		}

		static RuntimePlatform DefaultPlatform()
		{
			if (OperatingSystem.IsWindows())
			{
				return RuntimePlatform.WindowsPlayer;
			}
			return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		}

		/// <summary>Sends OnApplicationQuit to every active script, as Unity does on quitting; the stand-in runs on.</summary>
		public static void Quit()
		{
			quitRequested = true;
			Engine.SendToActive("OnApplicationQuit", null);
		}

		// As in Unity, a load asked for during a frame happens at the end of that frame.
		public static void LoadLevel(int index)
		{
			Defer(() => Load(index, index >= 0 && index < levelNames.Count ? levelNames[index] : ""));
		}

		public static void LoadLevel(string name)
		{
			Defer(() => Load(levelNames.IndexOf(name), name));
		}

		static void Defer(Action load)
		{
			if (Engine.InFrame)
			{
				loading.Add(new AsyncOperation { activate = load, createdFrame = -1 });
			}
			else
			{
				load();
			}
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return LoadAsync(() => Load(index, index >= 0 && index < levelNames.Count ? levelNames[index] : ""));
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return LoadAsync(() => Load(levelNames.IndexOf(name), name));
		}

		static AsyncOperation LoadAsync(Action load)
		{
			AsyncOperation operation = new AsyncOperation { activate = load, createdFrame = Time.frameCount };
			loading.Add(operation);
			return operation;
		}

		// Called by the frame driver at the end of a frame: an asynchronous load reaches 0.9 in the frame
		// after it was asked for, and activates then or later, once allowed.
		internal static void UpdateLoading()
		{
			foreach (AsyncOperation operation in loading.ToArray())
			{
				if (operation.createdFrame >= Time.frameCount)
				{
					continue;
				}
				operation.progress = 0.9f;
				if (operation.allowSceneActivation)
				{
					loading.Remove(operation);
					operation.activate();
					operation.progress = 1f;
					operation.isDone = true;
				}
			}
		}

		static void Load(int index, string name)
		{
			foreach (GameObject go in Object.live.OfType<GameObject>().ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.isAsset)
				{
					Object.DestroyImmediate(go);
				}
			}
			loadedLevel = index;
			loadedLevelName = name;
		}
	}
}
