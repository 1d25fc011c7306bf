// Replacement for the script-graph framework's scripts, actors and channels (CalmScript stand-in). A Script
// holds a graph's actors, events and running actions and updates them; a ScriptHolder updates its script
// every frame; a ScriptChannel delivers broadcasts to the listeners that added those messages.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalmScript
{
	public class Script
	{
		static readonly List<Script> loaded = new List<Script>();

		readonly List<ScriptActor> actors = new List<ScriptActor>();
		readonly List<ScriptEvent> events = new List<ScriptEvent>();
		readonly List<ScriptAction> running = new List<ScriptAction>();

		public static IEnumerable<Script> LoadedScripts
		{
			get { return loaded.ToArray(); }
		}

		public void Load()
		{
			if (!loaded.Contains(this))
			{
				loaded.Add(this);
			}
		}

		public void Unload()
		{
			loaded.Remove(this);
		}

		public ScriptActor AddActor(string name, GameObject gameObject)
		{
			ScriptActor actor = new ScriptActor(name, gameObject);
			actors.Add(actor);
			return actor;
		}

		public ScriptActor FindActor(string name)
		{
			return actors.FirstOrDefault(a => a.Name == name);
		}

		public void AddEvent(ScriptEvent scriptEvent)
		{
			scriptEvent.Script = this;
			events.Add(scriptEvent);
		}

		public void Run(ScriptAction action)
		{
			action.Execute(this);
		}

		internal void Track(ScriptAction action)
		{
			if (!running.Contains(action))
			{
				running.Add(action);
			}
		}

		public void Update(float dt)
		{
			foreach (ScriptEvent scriptEvent in events.ToArray())
			{
				scriptEvent.Update(dt);
			}
			foreach (ScriptAction action in running.ToArray())
			{
				if (action.IsRunning)
				{
					action.Update(dt);
				}
			}
			running.RemoveAll(a => !a.IsRunning);
		}
	}

	public class ScriptActor
	{
		readonly List<string> receivedEvents = new List<string>();

		public ScriptActor(string name, GameObject gameObject)
		{
			Name = name;
			GameObject = gameObject;
		}

		public string Name { get; private set; }
		public GameObject GameObject { get; private set; }

		public Transform Transform
		{
			get { return GameObject.transform; }
		}

		// The actor events sent to this actor, in order.
		public IList<string> ReceivedEvents
		{
			get { return receivedEvents; }
		}

		public T GetComponentInChildren<T>()
		{
			return GameObject.GetComponentInChildren<T>();
		}

		public void SendEvent(string eventName)
		{
			receivedEvents.Add(eventName);
		}
	}

	public class ScriptHolder : MonoBehaviour
	{
		public Script Script { get; set; }

		void OnEnable()
		{
			if (Script != null)
			{
				Script.Load();
			}
		}

		void Update()
		{
			if (Script != null)
			{
				Script.Update(Time.deltaTime);
			}
		}

		void OnDisable()
		{
			if (Script != null)
			{
				Script.Unload();
			}
		}
	}

	public interface IChannelListener
	{
		void OnMessageReceived(ScriptChannel channel, string messageName, object[] args);
	}

	public class ScriptChannel
	{
		static readonly Dictionary<string, ScriptChannel> channels = new Dictionary<string, ScriptChannel>();

		readonly List<KeyValuePair<IChannelListener, string>> listeners = new List<KeyValuePair<IChannelListener, string>>();

		ScriptChannel(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public static ScriptChannel Find(string name)
		{
			ScriptChannel channel;
			return channels.TryGetValue(name, out channel) ? channel : null;
		}

		public static ScriptChannel FindOrCreate(string name)
		{
			ScriptChannel channel = Find(name);
			if (channel == null)
			{
				channel = new ScriptChannel(name);
				channels[name] = channel;
			}
			return channel;
		}

		public void AddListener(IChannelListener listener, string messageName)
		{
			listeners.Add(new KeyValuePair<IChannelListener, string>(listener, messageName));
		}

		public void Broadcast(string messageName, params object[] args)
		{
			foreach (KeyValuePair<IChannelListener, string> listener in listeners.ToArray())
			{
				if (listener.Value == messageName)
				{
					listener.Key.OnMessageReceived(this, messageName, args);
				}
			}
		}
	}
}
