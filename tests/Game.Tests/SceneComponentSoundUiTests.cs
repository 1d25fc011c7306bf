/*
 * Tests scene components for sound ducking, engine sounds, menus, UI raycasting, script channels,
 * timed jobs and the online toy database update. Each test builds the objects a scene would hold,
 * fills serialized fields from JSON and steps the engine frame by frame. Listener records the
 * arguments of messages posted on a named ScriptChannel, and UpdateCounter counts how often its
 * script updates it. The toy database test serves files from stubs/toys through a local
 * HttpListener on a free loopback port, and runs the updater until it destroys itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalmScript;
using FirstStep;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SceneComponentSoundUiTests : SceneComponentTest
{
	class Listener : IChannelListener
	{
		public readonly List<object[]> Received = new List<object[]>();

		public void OnMessageReceived(ScriptChannel channel, string messageName, object[] args)
		{
			// Only the arguments are kept; channel and message name are not recorded.
			Received.Add(args);
		}
	}

	class UpdateCounter : ScriptEvent
	{
		public int Updates;

		public override void Update(float dt)
		{
			Updates++;
		}
	}

	static Listener Listen(string channel, string message)
	{
		Listener listener = new Listener();
		ScriptChannel.FindOrCreate(channel).AddListener(listener, message);
		return listener;
	}

	// A sound of the group, with its inspector values set before it wakes up, as a scene loads it.
	static SoundGroup Sound(string group, AudioClip clip = null)
	{
		GameObject go = new GameObject(group);
		go.SetActive(false);
		go.AddComponent<AudioSource>().clip = clip;
		SoundGroup sound = go.AddComponent<SoundGroup>();
		sound.groupName = group;
		go.SetActive(true);
		return sound;
	}

	static GameObject UiElement(string name, Canvas canvas, Vector2 position, params Type[] components)
	{
		GameObject go = Child(name, canvas.gameObject);
		foreach (Type component in components)
		{
			go.AddComponent(component);
		}
		((RectTransform)go.transform).anchoredPosition = position;
		return go;
	}

	[Fact]
	public void HigherPrioritySoundDucksLowerGroupsUntilTheTimedResetAfterItStops()
	{
		new GameObject("timed jobs").AddComponent<TimedJobs>();
		AudioSource music = Sound("music").GetComponent<AudioSource>();
		AudioSource effects = Sound("effects").GetComponent<AudioSource>();
		SoundGroup narrator = Sound("narrator", Clip("line", 0.5f));
		Engine.Step(Frame);
		Assert.Equal(0.6f, music.volume, 3); // from Settings/SoundGroups
		Assert.Equal(1f, effects.volume, 3);

		narrator.Play();
		narrator.Play(); // playing it again while it plays counts once
		Run(0.2f); // fades lower groups to exclusiveOtherVolume 0.2 in 0.1 s
		Assert.Equal(0.6f * 0.2f, music.volume, 3);
		Assert.Equal(0.2f, effects.volume, 3);
		Assert.Equal(1f, narrator.GetComponent<AudioSource>().volume, 3);

		Run(0.4f); // the line ended at 0.5 s; the reset is queued for exclusiveIdleTime 0.2 s
		narrator.Play(); // playing again cancels that reset
		Run(0.4f);
		Assert.Equal(0.2f, effects.volume, 3);

		Run(0.8f); // ended again, idle 0.2 s, then back up over exclusiveOtherResetTime 0.3 s
		Assert.Equal(0.6f, music.volume, 3);
		Assert.Equal(1f, effects.volume, 3);

		// A lower sound played during the line waits, takes over when the line ends, and its end resets too.
		SoundGroup chime = Sound("effects", Clip("chime", 0.7f));
		narrator.Play();
		chime.Play();
		Run(0.6f);
		Assert.Equal(0.6f * 0.2f, music.volume, 3);
		Run(0.7f); // the chime ended at 0.7 s
		Assert.Equal(0.6f, music.volume, 3);
	}

	[Fact]
	public void TruckEngineLoopFollowsSpeedBetweenStartAndStopSounds()
	{
		AudioClip start = Clip("start", 0.05f), stop = Clip("stop", 0.05f), move = Clip("move", 1f);
		GameObject truck = new GameObject("truck");
		TruckSoundController controller = truck.AddComponent<TruckSoundController>();
		JsonUtility.FromJsonOverwrite(Json(("startSound", start), ("stopSound", stop), ("moveSound", move)), controller);
		AudioSource source = truck.GetComponent<AudioSource>();
		Engine.Step(Frame);
		for (int i = 0; i < 30; i++) // 1 unit a frame, half of maxSpeed 2
		{
			truck.transform.position += Vector3.right;
			Engine.Step(Frame);
		}

		// Moving at half the maximum speed has played only the start sound; the move clip loops
		// with volume and pitch at 0.6.
		Assert.Equal(new[] { start }, source.playedOneShots);
		Assert.Same(move, source.clip);
		Assert.True(source.loop && source.isPlaying);
		Assert.Equal(0.6f, source.volume, 3);
		Assert.Equal(0.6f, source.pitch, 3);

		// With no more movement, within 0.2 s the stop sound plays and the loop volume drops to 0.
		Run(0.2f);
		Assert.Same(stop, source.playedOneShots.Last());
		Assert.Equal(0f, source.volume);
	}

	// The exit menu on the game base with its two hidden dialogs, and a home button, as the scenes hold them.
	static (ExitMenu menu, HomeButton home, GameObject exitDialog, GameObject launcherDialog) Menus()
	{
		new GameObject("event system").AddComponent<EventSystem>();
		GameObject gameBase = new GameObject("game base");
		gameBase.AddComponent<GameBaseInstance>();
		GameObject menuObject = Child("exit menu", gameBase);
		// The menu object stays inactive until its dialog references are set, so the component
		// wakes up with them already filled.
		menuObject.SetActive(false);
		GameObject exitDialog = Child("exit dialog", menuObject), launcherDialog = Child("launcher dialog", menuObject);
		exitDialog.SetActive(false);
		launcherDialog.SetActive(false);
		ExitMenu menu = menuObject.AddComponent<ExitMenu>();
		JsonUtility.FromJsonOverwrite(Json(("exitDialog", exitDialog), ("launcherDialog", launcherDialog)), menu);
		menuObject.SetActive(true);

		GameObject buttonObject = new GameObject("home button");
		Animator animator = buttonObject.AddComponent<Animator>();
		HomeButton home = buttonObject.AddComponent<HomeButton>();
		JsonUtility.FromJsonOverwrite(Json(("animator", animator), ("button", buttonObject.AddComponent<Button>())), home);
		// One frame so the components have started before the test uses them.
		Engine.Step(Frame);
		return (menu, home, exitDialog, launcherDialog);
	}

	static void PressEscape()
	{
		// Press and release fall on separate frames, so a single key-down is seen.
		Input.PressKey(KeyCode.Escape);
		Engine.Step(Frame);
		Input.ReleaseKey(KeyCode.Escape);
		Engine.Step(Frame);
	}

	[Fact]
	public void EscapeAndTheHomeButtonOpenTheExitDialogAndTheBackButtonSignalsTheGuiActor()
	{
		(ExitMenu menu, HomeButton home, GameObject exitDialog, GameObject launcherDialog) = Menus();
		Assert.False(home.HasHomeScreen); // the launcher plug-in answers as absent
		Assert.True(home.GetComponent<Animator>().GetBool("enable")); // shown, since quitting is allowed here

		PressEscape();
		Assert.True(exitDialog.activeSelf);
		menu.CloseDialog();
		Assert.False(exitDialog.activeSelf);
		// The home button opens the same exit dialog as Escape, not the launcher dialog.
		home.OnClick();
		Assert.True(exitDialog.activeSelf);
		Assert.False(launcherDialog.activeSelf);

		Script story = new Script();
		ScriptActor gui = story.AddActor("GUI Actor", home.gameObject);
		story.Load();
		// The script is unloaded in finally so it does not stay loaded if the click throws.
		try
		{
			home.ShowBackButton = true;
			home.OnClick();
		}
		finally
		{
			story.Unload();
		}
		// With the back button shown and a script loaded, the click sends ProductButtonInput to
		// the GUI Actor.
		Assert.Equal(new[] { "ProductButtonInput" }, gui.ReceivedEvents);

		PressEscape();
		Assert.True(Application.quitRequested); // Escape with the dialog open quits
	}

	[Fact]
	public void OnIPhoneWithoutALauncherTheHomeButtonStaysHiddenAndOpensNothing()
	{
		RuntimePlatform platform = Application.platform;
		Application.platform = RuntimePlatform.IPhonePlayer;
		try
		{
			(ExitMenu menu, HomeButton home, GameObject exitDialog, GameObject launcherDialog) = Menus();
			Assert.False(home.GetComponent<Animator>().GetBool("enable"));
			PressEscape();
			home.OnClick();
			// On this platform neither Escape nor the button opens a dialog or requests a quit.
			Assert.False(exitDialog.activeSelf || launcherDialog.activeSelf);
			Assert.False(Application.quitRequested);
		}
		finally
		{
			Application.platform = platform;
		}
	}

	[Fact]
	public void ClickedChoiceIsBroadcastByNameOnTheGuiChannel()
	{
		Listener gui = Listen("GUI", "OnChoiceClicked");
		EventSystem events = new GameObject("event system").AddComponent<EventSystem>();
		GameObject choice = new GameObject("choice");
		JsonUtility.FromJsonOverwrite(Json(("choiceName", "apple")), choice.AddComponent<ChoiceButton>());
		// A pointer click on the choice posts OnChoiceClicked with its name as the only argument.
		ExecuteEvents.Execute(choice, new PointerEventData(events), ExecuteEvents.pointerClickHandler);
		Assert.Equal(new object[] { "apple" }, gui.Received.Single());
	}

	[Fact]
	public void RaycastsPassThroughIgnoringGraphicsAndAreCaughtByRectCatchersAndSelectingTogglesFlipsThem()
	{
		EventSystem events = new GameObject("event system").AddComponent<EventSystem>();
		Canvas canvas = new GameObject("canvas").AddComponent<Canvas>();
		canvas.transform.position = new Vector3(640, 360, 0);
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
		// The canvas is centred at (640, 360), so anchored (-500, -250) sits at screen (140, 110)
		// and (0, -250) at (640, 110).
		GameObject button = UiElement("button", canvas, new Vector2(-500, -250), typeof(Image), typeof(Button));
		UiElement("label over the button", canvas, new Vector2(-500, -250), typeof(Image), typeof(GraphicIgnoreRaycast));
		UiElement("input catcher", canvas, new Vector2(0, -250), typeof(RaycastAgainstRect));
		List<RaycastResult> hits = new List<RaycastResult>();

		events.RaycastAll(new PointerEventData(events) { position = new Vector2(140, 110) }, hits);
		// The label over the button ignores raycasts, so only the button is hit.
		Assert.Equal(new[] { button }, hits.Select(h => h.gameObject));
		// RaycastAll clears the list before filling it, so the list holds only this second
		// raycast's hits.
		events.RaycastAll(new PointerEventData(events) { position = new Vector2(640, 110) }, hits);
		Assert.Equal("input catcher", hits.Single().gameObject.name);

		ToggleAutoSelect toggle = new GameObject("toggle").AddComponent<ToggleAutoSelect>();
		events.SetSelectedGameObject(toggle.gameObject);
		// Selecting the toggle turns it on.
		Assert.True(toggle.isOn);
	}

	[Fact]
	public void PausingTheApplicationIsBroadcastOnTheGlobalChannelAndTheScriptUpdated()
	{
		Listener global = Listen("Global", "OnApplicationPause");
		Script story = new Script();
		UpdateCounter counter = new UpdateCounter();
		story.AddEvent(counter);
		ScriptHolder holder = new GameObject("story").AddComponent<ScriptHolder>();
		holder.Script = story;
		new GameObject("pause notifier").AddComponent<PauseNotifier>().scriptActivator = holder;

		Engine.SendApplicationPause(true);
		// One pause posts true on the Global channel and updates the holder's script exactly once.
		Assert.Equal(new object[] { true }, global.Received.Single());
		Assert.Equal(1, counter.Updates);
	}

	[Fact]
	public void TerminatedTimedJobsDoNotRunAndEachTerminateTakesAnotherJob()
	{
		new GameObject("timed jobs").AddComponent<TimedJobs>();
		List<string> ran = new List<string>();
		TimedJobs.EnqueueJob("reset", 0.01f, () => ran.Add("first")); // all due within the next frame
		TimedJobs.EnqueueJob("reset", 0.01f, () => ran.Add("second"));
		TimedJobs.EnqueueJob("keep", 0.01f, () => ran.Add("keep"));
		// Each call removes one job of that name: two "reset" jobs give two trues, then false.
		Assert.True(TimedJobs.TerminateJob("reset"));
		Assert.True(TimedJobs.TerminateJob("reset"));
		Assert.False(TimedJobs.TerminateJob("reset"));
		Run(0.1f);
		Assert.Equal(new[] { "keep" }, ran);
	}

	static string RepositoryRoot()
	{
		DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
		// Walks up from the test binaries until a folder holds Game.sln; if none does, Parent ends
		// up null and the loop throws.
		while (!File.Exists(Path.Combine(folder.FullName, "Game.sln")))
		{
			folder = folder.Parent;
		}
		return folder.FullName;
	}

	static int FreePort()
	{
		// Port 0 makes the system choose a free port, which is read and released so the server can
		// bind to it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// The toy server: the files of stubs/toys/ by name.
	static HttpListener Serve(string folder, int port)
	{
		HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		ThreadPool.QueueUserWorkItem(_ =>
		{
			while (server.IsListening)
			{
				HttpListenerContext context;
				try
				{
					// GetContext throws once the listener is stopped or disposed, which ends this
					// loop.
					context = server.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				// Only the file name of the request path is used, so requests can only reach files
				// directly inside the folder; a missing file gets 404 with an empty body.
				string file = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
				byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
				context.Response.StatusCode = File.Exists(file) ? 200 : 404;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		});
		return server;
	}

	// A scene's updater with its indexUrl, run until it has logged its outcome and destroyed itself.
	static void RunUpdater(int port)
	{
		// Cleared so the Logged checks that follow see only this run's messages.
		Debug.Messages.Clear();
		GameObject updater = new GameObject("toy database updater");
		JsonUtility.FromJsonOverwrite(Json(("indexUrl", "http://127.0.0.1:" + port + "/index.json")), updater.AddComponent<ToyDatabaseOnlineUpdater>());
		// Up to 1000 frames, sleeping 5 ms each, give the background download time; a destroyed
		// object compares equal to null.
		for (int i = 0; i < 1000 && updater != null; i++)
		{
			Engine.Step(Frame);
			Thread.Sleep(5);
		}
		Assert.True(updater == null, "the updater did not finish");
	}

	[Fact]
	public void ToyDatabaseIsDownloadedWhenTheServerHasANewerOne()
	{
		string toys = Path.Combine(RepositoryRoot(), "stubs", "toys");
		string saved = Path.Combine(dataPath, "toycodes.json");
		int port = FreePort();
		using (HttpListener server = Serve(toys, port))
		{
			RunUpdater(port);
			Assert.True(Logged(LogType.Log, "Successfully updated the toy code database."));
			// The first run saves the server's toycodes.json unchanged under dataPath.
			Assert.Equal(File.ReadAllText(Path.Combine(toys, "toycodes.json")), File.ReadAllText(saved));

			// The second run finds the saved file current.
			RunUpdater(port);
			Assert.True(Logged(LogType.Log, "already up to date"));
		}

		// After the server is disposed the download fails.
		RunUpdater(port); // the server is down
		Assert.True(Logged(LogType.Error, "Failed to download toy code database update"));

		// Without network reachability the updater fails before checking, and reachability is
		// reset in finally.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			RunUpdater(port);
			Assert.True(Logged(LogType.Error, "Unable to start checking for toy code database updates"));
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}
}
