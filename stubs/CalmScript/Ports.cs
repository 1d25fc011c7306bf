// Replacement for the script-graph framework's ports (CalmScript stand-in). An input port holds the value
// the graph set, or reads the output port it is connected to; a trigger port runs the actions wired to it.
using System.Collections.Generic;

namespace CalmScript
{
	public abstract class Port
	{
		internal abstract void SetObject(object value);
		internal abstract object GetObject();
	}

	public class InputPort<T> : Port
	{
		T value;
		OutputPort<T> source;

		public InputPort()
		{
		}

		public InputPort(T defaultValue)
		{
			value = defaultValue;
		}

		public T GetValue()
		{
			return source != null ? source.Value : value;
		}

		// Graph side: a constant value, or a connection to another node's output.
		public void SetValue(T newValue)
		{
			value = newValue;
			source = null;
		}

		public void Connect(OutputPort<T> output)
		{
			source = output;
		}

		internal override void SetObject(object newValue)
		{
			SetValue((T)newValue);
		}

		internal override object GetObject()
		{
			return GetValue();
		}

		public static implicit operator T(InputPort<T> port)
		{
			return port.GetValue();
		}
	}

	public class ArrayInputPort<T> : InputPort<T[]>
	{
	}

	public class OutputPort<T> : Port
	{
		public T Value { get; set; }

		internal override void SetObject(object newValue)
		{
			Value = (T)newValue;
		}

		internal override object GetObject()
		{
			return Value;
		}
	}

	public class TriggerPort : Port
	{
		readonly List<ScriptAction> targets = new List<ScriptAction>();

		// How many times the port fired.
		public int Count { get; private set; }

		public void Connect(ScriptAction action)
		{
			targets.Add(action);
		}

		public void Trigger(Script executor)
		{
			Count++;
			foreach (ScriptAction action in targets)
			{
				action.Execute(executor);
			}
		}

		internal override void SetObject(object newValue)
		{
		}

		internal override object GetObject()
		{
			return Count;
		}
	}
}
