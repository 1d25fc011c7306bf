// Part of the Unity engine stand-in: the script messages (Awake, OnEnable, OnDisable, OnDestroy and any
// message sent by name), looked up by name on the most-derived type, private and inherited ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

		// The first method of that name met from the most-derived type up; with an argument, one parameter
		// is preferred but a parameterless one is taken too, as Unity does.
		internal static MethodInfo Find(Type type, string name, bool withArgument)
		{
			MethodInfo method;
			if (cache.TryGetValue((type, name, withArgument), out method))
			{
				return method;
			}
			for (Type t = type; t != null && !Serialization.IsEngineType(t); t = t.BaseType)
			{
				MethodInfo[] candidates = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
				method = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0))
					?? candidates.FirstOrDefault(m => m.GetParameters().Length <= 1);
				if (method != null)
				{
					break;
				}
			}
			cache[(type, name, withArgument)] = method;
			return method;
		}

		// Calls the message and returns what it returned (an IEnumerator for coroutine messages).
		internal static object Call(Object target, string name, object argument, bool withArgument)
		{
			MethodInfo method = Find(target.GetType(), name, withArgument);
			if (method == null)
			{
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new[] { argument } : null;
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// Sends a message; a message returning IEnumerator runs as a coroutine, as Start and collision
		// messages may in Unity. Returns whether the target had the method.
		internal static bool Invoke(Object target, string name, object argument = null, bool withArgument = false)
		{
			if (Find(target.GetType(), name, withArgument) == null)
			{
				return false;
			}
			IEnumerator routine = Call(target, name, argument, withArgument) as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && behaviour != null && !behaviour.destroyed)
			{
				Engine.StartCoroutine(behaviour, routine);
			}
			return true;
		}
	}

	static class Lifecycle
	{
		static bool ShouldRun(Component c)
		{
			Behaviour b = c as Behaviour;
			return c.go.activeInHierarchy && (b == null || b.enabled);
		}

		// Brings one component's Awake/OnEnable/OnDisable up to date with its object's active state.
		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.go == null)
			{
				return;
			}
			if (!c.awakened && c.go.activeInHierarchy)
			{
				c.awakened = true;
				c.EngineAwake();
				if (c is MonoBehaviour)
				{
					Messages.Invoke(c, "Awake");
				}
				if (c.destroyed)
				{
					return;
				}
			}
			if (!c.enableCalled && c.awakened && ShouldRun(c))
			{
				c.enableCalled = true;
				c.EngineEnabled(true);
				if (c is MonoBehaviour)
				{
					Messages.Invoke(c, "OnEnable");
					if (!c.started)
					{
						Engine.QueueStart((MonoBehaviour)c);
					}
				}
			}
			else if (c.enableCalled && !ShouldRun(c))
			{
				Disable(c);
			}
		}

		// After an object was (de)activated or moved in the hierarchy: every component below it, parents first.
		internal static void RefreshHierarchy(GameObject root)
		{
			foreach (GameObject go in root.SelfAndDescendants(true).ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					Refresh(c);
				}
			}
		}

		internal static void Disable(Component c)
		{
			if (!c.enableCalled)
			{
				return;
			}
			c.enableCalled = false;
			c.EngineEnabled(false);
			if (c is MonoBehaviour)
			{
				Messages.Invoke(c, "OnDisable");
				if (!c.go.activeInHierarchy)
				{
					Engine.StopCoroutines((MonoBehaviour)c);
				}
			}
		}

		internal static void Destroyed(Component c)
		{
			if (c is MonoBehaviour)
			{
				if (c.awakened)
				{
					Messages.Invoke(c, "OnDestroy");
				}
				Engine.StopCoroutines((MonoBehaviour)c);
				Engine.CancelInvoke((MonoBehaviour)c, null);
			}
		}
	}
}
