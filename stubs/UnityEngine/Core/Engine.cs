// Part of the Unity engine stand-in: the frame driver (stand-in only, no such class in Unity). The host
// steps frames with a given delta; each frame runs Start, FixedUpdate, Update, coroutines and Invoke,
// LateUpdate, end-of-frame coroutines and then the destroys that fell due, in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal int yieldFrame;
		internal bool done;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public static class Engine
	{
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object target, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static float fixedTimeAccumulator;

		class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float at;
		}

		// Other stand-in parts clear their state here when the host resets the engine.
		internal static event Action Resetting;

		/// <summary>Whether a frame is being run (between the start and the end of Step).</summary>
		public static bool InFrame { get; private set; }

		/// <summary>Runs one frame of deltaTime unscaled seconds.</summary>
		public static void Step(float deltaTime)
		{
			InFrame = true;
			Time.Advance(deltaTime);
			RunStarts();
			fixedTimeAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedTimeAccumulator >= Time.fixedDeltaTime)
			{
				fixedTimeAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendToAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.deltaTime = frameDelta;
			}
			SendToAll("Update");
			RunInvocations();
			ResumeCoroutines(c => !(c.waitingOn is WaitForEndOfFrame));
			SendToAll("LateUpdate");
			SendToAll("OnGUI");
			ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame);
			Application.UpdateLoading();
			RunDestroys();
			InFrame = false;
		}

		/// <summary>Runs frames of deltaTime until seconds of unscaled time have passed.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			int frames = System.Math.Max(1, Mathf.RoundToInt(seconds / deltaTime));
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		/// <summary>Destroys every object and clears time, input and all queues, as for a new run.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Object.live.OfType<GameObject>().Where(g => g.transform.parent == null).ToArray())
			{
				Object.DestroyImmediate(go);
			}
			foreach (Object o in Object.live.ToArray())
			{
				o.MarkDestroyed();
			}
			startQueue.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			invocations.Clear();
			fixedTimeAccumulator = 0f;
			InFrame = false;
			Time.Reset();
			if (Resetting != null)
			{
				Resetting();
			}
		}

		/// <summary>
		/// Stand-in only: marks a game object as a prefab asset, as Unity's prefabs live outside the scene:
		/// it and its children are never awakened or updated and no finder sees them; Instantiate makes
		/// ordinary scene copies of it.
		/// </summary>
		public static GameObject MakePrefab(GameObject prefab)
		{
			prefab.isAsset = true;
			Lifecycle.RefreshHierarchy(prefab);
			return prefab;
		}

		/// <summary>Sends OnApplicationPause to every active script, as the host does when the app is paused.</summary>
		public static void SendApplicationPause(bool paused)
		{
			SendToActive("OnApplicationPause", paused);
		}

		public static void SendApplicationFocus(bool focused)
		{
			SendToActive("OnApplicationFocus", focused);
		}

		internal static void SendToActive(string message, object argument)
		{
			foreach (MonoBehaviour b in Object.live.OfType<MonoBehaviour>().ToArray())
			{
				if (!b.destroyed && b.go.activeInHierarchy)
				{
					Messages.Invoke(b, message, argument, argument != null);
				}
			}
		}

		// ---- phases ----

		internal static void QueueStart(MonoBehaviour behaviour)
		{
			if (!startQueue.Contains(behaviour))
			{
				startQueue.Add(behaviour);
			}
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour b in batch)
				{
					if (!b.destroyed && !b.started && b.enableCalled)
					{
						b.started = true;
						Messages.Invoke(b, "Start");
					}
				}
			}
		}

		static void SendToAll(string message)
		{
			foreach (Object o in Object.live.ToArray())
			{
				MonoBehaviour b = o as MonoBehaviour;
				if (b != null && !b.destroyed && b.enableCalled && b.started && Messages.Find(b.GetType(), message, false) != null)
				{
					Messages.Invoke(b, message);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool IsReady(Coroutine c)
		{
			object wait = c.waitingOn;
			if (!(wait is WaitForEndOfFrame) && c.yieldFrame >= Time.frameCount)
			{
				return false;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).done;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			return true;
		}

		static void ResumeCoroutines(Func<Coroutine, bool> phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && phase(c) && IsReady(c))
				{
					Advance(c);
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0 && !c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (c.done)
				{
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					c.stack.Push((IEnumerator)current);
					continue;
				}
				c.waitingOn = current;
				c.yieldFrame = Time.frameCount;
				return;
			}
			c.done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
			{
				if (ReferenceEquals(c.owner, owner))
				{
					c.done = true;
				}
			}
		}

		// ---- Invoke ----

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}

		static void RunInvocations()
		{
			foreach (Invocation i in invocations.ToArray())
			{
				if (!invocations.Contains(i) || Time.time < i.at)
				{
					continue;
				}
				invocations.Remove(i);
				if (!i.owner.destroyed && i.owner.go.activeInHierarchy)
				{
					Messages.Invoke(i.owner, i.method);
				}
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object target, float delay)
		{
			destroyQueue.Add((target, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach ((Object target, float at) entry in destroyQueue.ToArray())
			{
				if (Time.time >= entry.at)
				{
					destroyQueue.Remove(entry);
					if (Object.IsAlive(entry.target))
					{
						entry.target.DestroyNow();
					}
				}
			}
		}
	}
}
