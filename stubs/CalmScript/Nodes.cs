// Replacement for the script-graph framework's nodes (CalmScript stand-in). An action runs from Execute
// until it calls SetAsDone, getting Update every frame of its script meanwhile; an event is updated every
// frame and, when it occurs, runs the actions wired to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CalmScript
{
	public abstract class ScriptBlock
	{
		// Graph side: the port field that carries [ScriptPort(name)].
		public Port GetPort(string name)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ScriptPortAttribute port = f.GetCustomAttribute<ScriptPortAttribute>();
					if (port != null && port.Name == name)
					{
						return (Port)f.GetValue(this);
					}
				}
			}
			throw new ArgumentException("No port named " + name + " on " + GetType().Name);
		}

		public void SetInput(string port, object value)
		{
			GetPort(port).SetObject(value);
		}

		public object GetOutput(string port)
		{
			return GetPort(port).GetObject();
		}
	}

	public abstract class ScriptAction : ScriptBlock
	{
		public bool IsRunning { get; private set; }
		public bool IsDone { get; private set; }
		public int Errors { get; private set; }

		protected Script CurrentExecutor { get; private set; }

		// Graph side: starts the node; the script it runs in updates it until it is done.
		public void Execute(Script executor = null)
		{
			CurrentExecutor = executor;
			IsDone = false;
			IsRunning = true;
			if (executor != null)
			{
				executor.Track(this);
			}
			OnInit(true);
			OnExecuted();
		}

		protected virtual void OnInit(bool stage)
		{
		}

		protected virtual void OnExecuted()
		{
		}

		public virtual void Update(float dt)
		{
		}

		protected void SetAsDone()
		{
			IsRunning = false;
			IsDone = true;
		}

		protected void LogError(string message)
		{
			Errors++;
			Debug.LogError(GetType().Name + ": " + message);
		}
	}

	public abstract class BranchScriptAction : ScriptAction
	{
		// The branch taken by the last run: true, false, or null while none was taken.
		public bool? Branch { get; private set; }

		protected void ExecuteOnTrue()
		{
			Branch = true;
			SetAsDone();
		}

		protected void ExecuteOnFalse()
		{
			Branch = false;
			SetAsDone();
		}
	}

	public abstract class ScriptEvent : ScriptBlock
	{
		readonly List<ScriptAction> next = new List<ScriptAction>();

		public Script Script { get; internal set; }
		public int Occurrences { get; private set; }

		public void Connect(ScriptAction action)
		{
			next.Add(action);
		}

		public virtual void Update(float dt)
		{
		}

		protected void OnEventOccured()
		{
			Occurrences++;
			foreach (ScriptAction action in next)
			{
				action.Execute(Script);
			}
		}
	}
}
