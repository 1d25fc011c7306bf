// Stand-in for UnityEngine.Events.UnityEvent and UnityAction (Unity engine replacement, UI and event system):
// listeners added at run time, invoked in the order added. Like Unity's run-time listeners they are not copied
// by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> calls = new List<Delegate>();

		// Calls each listener added before the invoke began; a listener that throws is logged.
		internal void InvokeAll(Action<Delegate> call)
		{
			foreach (Delegate listener in calls.ToArray())
			{
				try
				{
					call(listener);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			calls.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			calls.Remove(call);
		}

		public void Invoke()
		{
			InvokeAll(listener => ((UnityAction)listener)());
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			calls.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			calls.Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeAll(listener => ((UnityAction<T0>)listener)(arg0));
		}
	}
}
