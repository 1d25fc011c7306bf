/*
 * Runs delayed callbacks and coroutines for static callers through one active component.
 * EnqueueJob adds entries that Update counts down with Time.deltaTime and runs once their wait
 * reaches zero. TerminateJobs marks entries by name so that they are skipped and dropped. While no
 * instance is enabled, enqueueing and terminating do nothing and RunCoroutine returns null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TimedJobs : MonoBehaviour {
	/// <summary>
	/// Set by the most recently enabled component and cleared only when that same one is disabled;
	/// every static method goes through it.
	/// </summary>
	private static TimedJobs instance = null;

	private abstract class BaseEntry
	{
		public string jobName;
		public float waitTime;

		public abstract void Execute ();

		public BaseEntry (string jobName,float waitTime)
		{
			this.jobName = jobName;
			this.waitTime = waitTime;
		}
	}
	
	private class EntryNoArgs : BaseEntry
	{
		public Action action;
		
		public EntryNoArgs (string jobName,float waitTime,Action action) : base(jobName,waitTime)
		{
			this.action = action;
		}
		
		public override void Execute ()
		{
			if (action != null)
			{
				action();
			}
		}
	}
	
	private class EntryOneArg<T> : BaseEntry
	{
		public Action<T> action;
		public T argument;

		public EntryOneArg (string jobName,float waitTime,Action<T> action,T argument) : base (jobName,waitTime)
		{
			this.action = action;
			this.argument = argument;
		}

		public override void Execute ()
		{
			if (action != null)
			{
				action(argument);
			}
		}
	}


	private List<BaseEntry> entries;

	/// <summary>
	/// Holds entries that ran or were terminated; Update removes them from entries after its loop
	/// rather than during it, and the Contains checks use this list to stop a job from running
	/// twice.
	/// </summary>
	private List<BaseEntry> removeEntries;

	public TimedJobs ()
	{

	}

	void Awake ()
	{
		entries = new List<BaseEntry>();
		removeEntries = new List<BaseEntry>();
	}

	void OnEnable ()
	{
		if (instance != null)
		{
			Debug.LogWarning("More than one timed jobs are active at the same time.",this);
		}
		instance = this;
	}

	void OnDisable ()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		// Count is reread each pass, so a job enqueued by an executing job is also counted down in
		// the same frame.
		for (int i = 0; i < entries.Count; i++)
		{
			entries[i].waitTime -= deltaTime;
			// For example, a job enqueued with wait 0.2 runs in the first frame whose deltas sum
			// to 0.2 or more; a terminated job is skipped even when due.
			if (entries[i].waitTime <= 0.0f && !removeEntries.Contains(entries[i]))
			{
				entries[i].Execute();
				removeEntries.Add(entries[i]);
			}
		}
		if (removeEntries.Count > 0)
		{
			for (int i = 0; i < removeEntries.Count; i++)
			{
				entries.Remove(removeEntries[i]);
			}
			removeEntries.Clear();
		}
	}

	public static void EnqueueJob(string jobName,float waitTime,Action action)
	{
		if (instance != null)
		{
			EntryNoArgs entry = new EntryNoArgs(jobName,waitTime,action);
			instance.entries.Add(entry);
		}
	}

	public static void EnqueueJob<T>(string jobName,float waitTime,Action<T> action,T argument)
	{
		if (instance != null)
		{
			EntryOneArg<T> entry = new EntryOneArg<T>(jobName,waitTime,action,argument);
			instance.entries.Add(entry);
		}
	}

	public static bool TerminateJob(string jobName)
	{
		// Marks at most one matching job and reports whether one was found.
		return TerminateJobs(jobName,1) >= 1;
	}

	public static int TerminateJobs(string jobName)
	{
		return TerminateJobs(jobName,int.MaxValue);
	}

	public static int TerminateJobs(string jobName,int limitCount)
	{
		if (instance != null)
		{
			int count = 0;
			for (int i = 0; i < instance.entries.Count && limitCount > 0; i++)
			{
				if (instance.entries[i].jobName == jobName && !instance.removeEntries.Contains(instance.entries[i]))
				{
					// Terminated jobs are only marked here, and a marked one is not run or marked again.
					// They leave the list at the end of the next Update, together with the finished ones.
					instance.removeEntries.Add(instance.entries[i]);
					limitCount--;
					count++;
				}
			}
			return count;
		}
		return 0;
	}

	public static Coroutine RunCoroutine(IEnumerator routine)
	{
		if(instance != null)
		{
			// The coroutine belongs to this component, so it ends if the component's GameObject is
			// deactivated or the component is destroyed.
			return instance.StartCoroutine(routine);
		}
		return null;
	}

}
