// The host's part for the GUI, which in the game lived in scene graphs: it receives what ElvinixSystem
// broadcasts on its script channel and answers as the GUI would (the letter slots for a shown prompt,
// SubtitleDone when the narration has played, PromptDone when the word has played).
using System;
using System.Collections.Generic;
using System.Linq;
using CalmScript;
using UnityEngine;

/// <summary>
/// Records every message from the channel in received and, while answer is true, replies the way a
/// GUI would: slot transforms for a prompt and the two Done messages once their timers run out.
/// </summary>
public class GuiPart : MonoBehaviour
{
	const string ChannelName = "ElvinixSystem";
	static readonly string[] Messages = { "ShowSubtitle", "SubtitleNarrator", "PlaySubtitle", "HideSubtitle", "ShowPrompt", "HidePrompt",
		"PlayPrompt", "PingLetter", "HoverLetter", "FinishLetter", "FinishDigraph", "AllNemiesSpawned" };
	/// <summary>
	/// The GuiPart that last ran Awake; the one shared listener forwards every message to it.
	/// </summary>
	static GuiPart current;
	/// <summary>
	/// Static, so the listener is registered only once for all GuiParts; a later GuiPart takes over
	/// just by replacing current.
	/// </summary>
	static bool listening;

	public Transform slotParent;
	public bool answer = true;
	public bool print;
	public RectTransform[] slots;
	/// <summary>
	/// Kept in arrival order; Count and Last search it.
	/// </summary>
	public readonly List<KeyValuePair<string, object[]>> received = new List<KeyValuePair<string, object[]>>();

	/// <summary>
	/// Used when no SubtitleNarrator came before PlaySubtitle; timers at -1 are not running.
	/// </summary>
	float narrationTime = 1;
	float subtitleTimer = -1;
	float promptTimer = -1;

	class Listener : IChannelListener
	{
		public void OnMessageReceived(ScriptChannel channel, string messageName, object[] args)
		{
			if (current != null)
			{
				current.Receive(messageName, args);
			}
		}
	}

	void Awake()
	{
		current = this;
		if (!listening)
		{
			listening = true;
			Listener listener = new Listener();
			foreach (string message in Messages)
			{
				ScriptChannel.FindOrCreate(ChannelName).AddListener(listener, message);
			}
		}
	}

	public static void Send(string message, params object[] args)
	{
		ScriptChannel.FindOrCreate(ChannelName).Broadcast(message, args);
	}

	public int Count(string message)
	{
		return received.Count(m => m.Key == message);
	}

	public object[] Last(string message)
	{
		// Enumerable.Last throws InvalidOperationException when no such message was received.
		return received.Last(m => m.Key == message).Value;
	}

	void Receive(string message, object[] args)
	{
		received.Add(new KeyValuePair<string, object[]>(message, args));
		if (print)
		{
			Console.WriteLine("GUI <- " + message + "(" + string.Join(", ", args.Select(Format)) + ")");
		}
		if (!answer)
		{
			return;
		}
		switch (message)
		{
			case "SubtitleNarrator":
				// The first argument must be a boxed float, or the unboxing throws; e.g. 2 with
				// {0.5, 1.0} gives a 3.5 s narration.
				narrationTime = (float)args[0] + (args[1] == null ? 0 : ((float[])args[1]).Sum());
				break;
			case "PlaySubtitle":
				subtitleTimer = narrationTime;
				break;
			case "ShowPrompt":
				ShowSlots(((Sprite[])args[0]).Length);
				// Wrapping the array keeps it as a single argument; passed bare, the
				// RectTransform[] would itself be taken as the params array.
				Send("GUITransforms", new object[] { slots });
				break;
			case "PlayPrompt":
				promptTimer = 1;
				break;
		}
	}

	// One slot per letter, in a row below the middle of the overlay camera's view.
	void ShowSlots(int count)
	{
		slots = new RectTransform[count];
		for (int i = 0; i < count; i++)
		{
			slots[i] = new GameObject("Slot " + i, typeof(RectTransform)).GetComponent<RectTransform>();
			slots[i].SetParent(slotParent, false);
			// Centres the row on x: for 3 slots, i = 0..2 gives x = -0.3, 0 and 0.3, in
			// slotParent's local space.
			slots[i].localPosition = new Vector3((i - (count - 1) * 0.5f) * 0.3f, -0.6f, 2);
			slots[i].sizeDelta = new Vector2(0.25f, 0.25f);
		}
	}

	void Update()
	{
		// The Done message is sent once, on the frame the timer crosses zero; e.g. 0.02 s left
		// with a 0.033 s frame gives -0.013, and the message goes out.
		if (subtitleTimer > 0 && (subtitleTimer -= Time.deltaTime) <= 0)
		{
			Send("SubtitleDone");
		}
		if (promptTimer > 0 && (promptTimer -= Time.deltaTime) <= 0)
		{
			Send("PromptDone");
		}
	}

	static string Format(object value)
	{
		if (value is Array)
		{
			return "[" + string.Join(", ", ((Array)value).Cast<object>().Select(Format)) + "]";
		}
		if (value is UnityEngine.Object)
		{
			// The cast makes == use Unity's overload, so a destroyed object prints as "null"
			// rather than being read.
			return ((UnityEngine.Object)value) == null ? "null" : ((UnityEngine.Object)value).name;
		}
		// Invariant culture, so 1.5f prints as "1.5" whatever the machine's locale.
		return value == null ? "null" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}
}
