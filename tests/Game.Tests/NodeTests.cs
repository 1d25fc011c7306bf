/*
 * Exercises the game's script nodes one at a time inside a simulated scene. Each test builds the
 * few objects a node needs, sets the node's input ports by name through Exec or Start, lets
 * Execute run, then steps the engine with Run or Engine.Step before checking outputs, IsDone,
 * Errors, log messages and scene state. Exec gives the node no script, while Start gives it a
 * Script kept in the scene by a ScriptHolder, for nodes that go on working over several frames.
 * Some tests change shared engine state such as level names, platform, OS string or the active
 * database, and some of them put it back.
 */
using System;
using System.Linq;
using Analytics.ScriptingNodes;
using CalmScript;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VolumeControl;
using Xunit;
using Object = UnityEngine.Object;

public class NodeTests : SceneTest
{
	// Runs a node as a graph does: its input ports set by name/value pairs, then Execute.
	static T Exec<T>(T node, params object[] ports) where T : ScriptAction
	{
		// Execute gets a null script here; the node itself is returned so the caller can read its
		// outputs, IsDone, Branch or Errors right away.
		return Start(node, null, ports);
	}

	// The same in a script, which updates the node every frame until it is done.
	static T Start<T>(T node, Script script, params object[] ports) where T : ScriptAction
	{
		// ports alternate name and value, so Start(node, s, "a", 1, "b", 2) sets a to 1 and b to
		// 2; an odd count reads past the end and throws, and a name that is not a string fails the
		// cast.
		for (int i = 0; i < ports.Length; i += 2)
		{
			node.SetInput((string)ports[i], ports[i + 1]);
		}
		// Inputs are set before Execute because the node reads them when it runs; calling Start
		// again on a running node, as the splash test does, sets new inputs and executes it once
		// more.
		node.Execute(script);
		return node;
	}

	// A script held in the scene, updated every frame.
	static Script Holder(Transform parent = null)
	{
		ScriptHolder holder = new GameObject("script").AddComponent<ScriptHolder>();
		// An optional parent places the holder in another hierarchy, as the splash test does with
		// its root.
		holder.transform.SetParent(parent);
		holder.Script = new Script();
		return holder.Script;
	}

	static Camera MainCamera()
	{
		Camera camera = new GameObject("camera", typeof(Camera)).GetComponent<Camera>();
		// The tag lets nodes that look up the main camera find this one.
		camera.tag = "MainCamera";
		// Under a rig the camera's localPosition, which the shake test reads, is measured against
		// that parent.
		camera.transform.SetParent(new GameObject("cameraRig").transform);
		return camera;
	}

	[Fact]
	public void CharacterNameIsReadAndSetThroughTheNodes()
	{
		CharacterInfo info = new GameObject("hero").AddComponent<CharacterInfo>();
		// Filling the serialized field from JSON sets it the way a loaded scene would.
		JsonUtility.FromJsonOverwrite("{\"characterName\":\"Ava\"}", info);
		Assert.Equal("Ava", Exec(new CharacterInfoGetName(), "characterInfo", info).GetOutput("characterName"));

		Exec(new CharacterInfoSetName(), "characterInfo", info, "characterName", "Bo");
		Assert.Equal("Bo", Exec(new CharacterInfoGetName(), "characterInfo", info).GetOutput("characterName"));
		// A null component gives an empty name instead of throwing.
		Assert.Equal("", Exec(new CharacterInfoGetName(), "characterInfo", null).GetOutput("characterName"));
	}

	// A letter strip of "abc" 80 apart, its content at x -100, started.
	static ScrollRectSnapping Scroller()
	{
		GameObject go = new GameObject("scroller", typeof(RectTransform), typeof(ScrollRect));
		ScrollRectSnapping snapping = go.AddComponent<ScrollRectSnapping>();
		// scrollRect is the content RectTransform that moves, not the ScrollRect component on the
		// scroller itself.
		snapping.scrollRect = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
		snapping.scrollRect.anchoredPosition = new Vector2(-100, 0);
		snapping.snappingPosition = new GameObject("focus", typeof(RectTransform)).GetComponent<RectTransform>();
		// Letters a, b, c are placed at x 0, 80 and 160 inside the content.
		snapping.snappingElements = "abc".Select((c, i) =>
		{
			GameObject letter = new GameObject(c.ToString(), typeof(RectTransform), typeof(Text));
			letter.GetComponent<Text>().text = c.ToString();
			letter.transform.SetParent(snapping.scrollRect);
			letter.GetComponent<RectTransform>().anchoredPosition = new Vector2(80 * i, 0);
			return letter.GetComponent<RectTransform>();
		}).ToArray();
		// Lets the component start up; the first test already sees uppercase text right after
		// this.
		Run(0.1f);
		return snapping;
	}

	[Fact]
	public void LetterScrollerChangesCaseDriftsAndJumpsToALetter()
	{
		ScrollRectSnapping snapping = Scroller();
		GameObject go = snapping.gameObject;
		// The letter was created lowercase, so an uppercase C shows the case the scroller applies
		// when it starts.
		Assert.Equal("C", snapping.snappingElements[2].GetComponent<Text>().text);

		Exec(new LetterCase(), "scrollRectSnapping", snapping, "useUppercase", false);
		Assert.Equal("c", snapping.snappingElements[2].GetComponent<Text>().text);

		Exec(new LetterState(), "scrollRectSnapping", snapping, "state", ScrollRectSnapping.ScrollerState.idle);
		// In the idle state the content drifts by itself, from -100 to about -125 in one second.
		Run(1f);
		Assert.InRange(snapping.scrollRect.anchoredPosition.x, -126f, -124f);

		// The jump needs a script holder because it takes several frames: after 0.5 s it is still
		// running, and the ScrollRect stays disabled until it ends near -240 and is enabled again.
		LetterScrollSnap jump = Start(new LetterScrollSnap(), Holder(), "scrollRectSnapping", snapping, "index", 2);
		Run(0.5f);
		Assert.False(jump.IsDone);
		Assert.False(go.GetComponent<ScrollRect>().enabled);
		Run(3f);
		Assert.True(jump.IsDone);
		Assert.InRange(snapping.scrollRect.anchoredPosition.x, -240.2f, -239.8f);
		Assert.True(go.GetComponent<ScrollRect>().enabled);
	}

	[Fact]
	public void LetterJumpTakesTheShorterWayThroughTheStripsSeam()
	{
		ScrollRectSnapping snapping = Scroller();
		// Index 25 is past the three letters; the content first moves right from -100, then shows
		// up near -2100 and settles at -2080, so the jump crosses the seam instead of going the
		// long way left.
		LetterScrollSnap jump = Start(new LetterScrollSnap(), Holder(), "scrollRectSnapping", snapping, "index", 25);
		Run(0.2f);
		Assert.InRange(snapping.scrollRect.anchoredPosition.x, -99f, -40f);
		Run(0.4f);
		Assert.InRange(snapping.scrollRect.anchoredPosition.x, -2120f, -2081f);
		Run(3f);
		Assert.True(jump.IsDone);
		Assert.InRange(snapping.scrollRect.anchoredPosition.x, -2080.2f, -2079.8f);
	}

	[Fact]
	public void CraneMagnetCarriesTheAttachedObjectUntilDetached()
	{
		Script script = new Script();
		CraneMagnet magnet = new GameObject("magnet").AddComponent<CraneMagnet>();
		magnet.transform.position = new Vector3(0, 5, 0);
		GameObject box = new GameObject("box");
		box.transform.position = new Vector3(0, 3, 0);
		ScriptActor magnetActor = script.AddActor("magnet", magnet.gameObject);

		// Attaching keeps the box's offset from the magnet, 2 units below it.
		Exec(new CraneMagnetAttachAction(), "magnet", magnetActor, "object", script.AddActor("box", box));
		magnet.transform.position = new Vector3(4, 6, 0);
		Run(0.1f);
		// The magnet moved to (4, 6, 0), so with the offset kept the box is at (4, 4, 0).
		Assert.Equal(new Vector3(4, 4, 0), box.transform.position);

		// After detaching, moving the magnet back to the origin leaves the box where it was.
		Exec(new CraneMagnetDetachAction(), "magnet", magnetActor);
		magnet.transform.position = Vector3.zero;
		Run(0.1f);
		Assert.Equal(new Vector3(4, 4, 0), box.transform.position);
	}

	[Fact]
	public void TicketTrainNodeFinishesWhenTheTrainStops()
	{
		GameObject train = new GameObject("train");
		Transform main = new GameObject("main").transform;
		// Builds train/chairtrain_wheelsrig/main with wheel_0 to wheel_12 under main; later the
		// test checks that wheel_12 has turned.
		main.SetParent(new GameObject("chairtrain_wheelsrig").transform);
		main.parent.SetParent(train.transform);
		for (int i = 0; i < 13; i++)
		{
			new GameObject("wheel_" + i).transform.SetParent(main);
		}
		train.AddComponent<TrainMovementInterpolation>();

		MoveTicketTrain idle = new MoveTicketTrain();
		idle.Update(1f / 60); // a graph may update a node before it runs: no train yet, nothing happens
		Assert.False(idle.IsDone);
		// A move to x 10 over 1 s with easing: halfway it is between 4 and 6, and after 1.1 s it
		// is done and exactly at 10.
		MoveTicketTrain move = Start(new MoveTicketTrain(), Holder(), "Actor", new ScriptActor("train", train), "Target Pos", 10f, "Time", 1f, "Ease", true);
		Run(0.5f);
		Assert.False(move.IsDone);
		Assert.InRange(train.transform.position.x, 4f, 6f);
		Assert.NotEqual(Quaternion.identity, main.Find("wheel_12").localRotation);
		Run(0.6f);
		Assert.True(move.IsDone);
		Assert.Equal(10f, train.transform.position.x);
	}

	[Fact]
	public void CameraShakeNodeShakesTheMainCameraForItsDuration()
	{
		Camera camera = MainCamera();
		// The node shakes the main camera for 0.5 s: at 0.3 s it is running and the camera has
		// moved; at 0.6 s it is done.
		CameraShake shake = Start(new CameraShake(), Holder(), "time", 0.5f, "frequency", new Vector2(20, 30), "intensity", 0.5f);
		Run(0.3f);
		Assert.False(shake.IsDone);
		Assert.NotEqual(Vector3.zero, camera.transform.localPosition);

		Run(0.3f);
		Assert.True(shake.IsDone);
		Run(0.6f);
		// Once the shake ends the camera's local position is back at zero and the shake component
		// on it is disabled.
		Assert.Equal(Vector3.zero, camera.transform.localPosition);
		Assert.False(camera.GetComponent<ElvinixCameraShake>().enabled);
	}

	[Fact]
	public void GameMenuButtonsRaiseTheMenuEventWithTheirPort()
	{
		GameObject menu = new GameObject("menu", typeof(GameMenu));
		GameMenuEvents menuEvent = new GameMenuEvents();
		// With consumeEvents set, each press is counted once and exactly one of the three outputs
		// is true.
		menuEvent.SetInput("consumeEvents", true);
		Holder().AddEvent(menuEvent);

		menu.SendMessage("CountButtonEvent");
		Run(0.1f);
		Assert.Equal(1, menuEvent.Occurrences);
		Assert.Equal(new object[] { false, true, false },
			new[] { "buildButtonPressed", "countButtonPressed", "characterSelectButtonPressed" }.Select(menuEvent.GetOutput));

		menu.SendMessage("CharacterSelectButtonEvent");
		Run(0.1f);
		Assert.Equal(2, menuEvent.Occurrences);
		// A second press of another button flips the outputs, so only the newest button reads
		// true.
		Assert.Equal(true, menuEvent.GetOutput("characterSelectButtonPressed"));
		Assert.Equal(false, menuEvent.GetOutput("countButtonPressed"));
	}

	[Fact]
	public void UnconsumedMenuPressFiresEveryFrameUnlessTheMenuResetsEachFrame()
	{
		GameObject menu = new GameObject("menu", typeof(GameMenu));
		GameMenuEvents menuEvent = new GameMenuEvents();
		Holder().AddEvent(menuEvent);
		menu.SendMessage("BuildButtonEvent");
		Run(0.05f);
		// Without consumeEvents one press keeps firing: three occurrences in 0.05 s of frames.
		Assert.Equal(3, menuEvent.Occurrences);

		// With resetEachFrame set, the count only climbs from 3 to 5 over the next 0.1 s, a fresh
		// press included, instead of rising every frame.
		JsonUtility.FromJsonOverwrite("{\"resetEachFrame\":true}", menu.GetComponent<GameMenu>());
		Run(0.05f);
		menu.SendMessage("BuildButtonEvent");
		Run(0.05f);
		Assert.Equal(5, menuEvent.Occurrences);
		Assert.Equal(true, menuEvent.GetOutput("buildButtonPressed"));
	}

	[Fact]
	public void MiBoxEnterEventFiresOnKeyCode10Down()
	{
		MiBoxEnterKeyScriptEvent enter = new MiBoxEnterKeyScriptEvent();
		Holder().AddEvent(enter);
		Input.PressKey(KeyCode.Return);
		// Return does not fire the event.
		Engine.Step(0.02f);
		Assert.Equal(0, enter.Occurrences);

		Input.PressKey((KeyCode)10);
		// Key code 10 fires it only once over 0.1 s of frames, so it fires on the key going down,
		// not while it is held.
		Run(0.1f);
		Assert.Equal(1, enter.Occurrences);
	}

	[Fact]
	public void SplashPreloadsFadesAndActivatesTheNextScene()
	{
		Application.levelNames.Clear();
		Application.levelNames.AddRange(new[] { "boot", "splash", "menu" });
		GameObject loader = new GameObject("loader", typeof(SceneIndexLoader));
		// The loader moves from boot to the splash scene at index 1 and is gone afterwards.
		Run(0.1f);
		Assert.Equal("splash", Application.loadedLevelName);
		Assert.True(loader == null);

		GameObject root = new GameObject("splashRoot");
		GameObject logo = new GameObject("logo");
		Splash splash = new GameObject("splash").AddComponent<Splash>();
		splash.transform.SetParent(root.transform);
		JsonUtility.FromJsonOverwrite("{\"nextSceneIndex\":2}", splash);
		Script script = Holder(root.transform);
		// Executing without a splash input throws with the message "splash is null".
		Assert.Equal("splash is null", Assert.Throws<Exception>(() => Exec(new SplashReadyNode())).Message);
		new SplashReadyNode().Update(1f / 60); // updated before it runs: no splash yet, nothing happens
		SplashReadyNode ready = Start(new SplashReadyNode(), script, "splash", splash);
		SplashFadeScreenNode fade = Start(new SplashFadeScreenNode(), script, "sourceColor", new Color(0, 0, 0), "fadeTime", 0.5f);
		// A 0.5 s fade ends fully transparent after about 30 ticks, while the ready node waits and
		// the level stays on splash.
		Run(1f);
		Assert.True(fade.IsDone);
		Assert.Equal(new Color(0, 0, 0, 0), fade.GetOutput("resultColor"));
		Assert.InRange((int)fade.GetOutput("onTick"), 30, 31);
		Assert.False(ready.IsDone);
		Assert.Equal("splash", Application.loadedLevelName);
		Start(fade, script, "sourceColor", new Color(1, 1, 1), "fadeTime", 0.5f);
		Run(0.2f);
		// Starting the same fade again replaces the running one, so it ends on the red source
		// colour with alpha 0.
		Start(fade, script, "sourceColor", new Color(1, 0, 0), "fadeTime", 0.5f); // again while fading: takes its place
		Run(0.6f);
		Assert.True(fade.IsDone);
		Assert.Equal(new Color(1, 0, 0, 0), fade.GetOutput("resultColor"));

		// Only this message finishes the ready node and activates scene 2, menu; the loose logo is
		// destroyed while the splash object survives.
		splash.SendMessage("LevelActivateEvent");
		Run(0.05f);
		Assert.True(ready.IsDone);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.True(logo == null);
		Assert.True(splash != null);

		// The completed message then destroys the whole root that holds the splash.
		splash.SendMessage("LastSplashCompletedEvent");
		Run(0.05f);
		Assert.True(root == null);
	}

	[Fact]
	public void ScreenFadeGrabsTheFrameAndFadesItOutInTheNextLevel()
	{
		Application.levelNames.Clear();
		Application.levelNames.AddRange(new[] { "menu", "game" });
		MainCamera().gameObject.AddComponent<ScreenFade>();
		Run(0.1f);
		// The node finishes at once; the fading happens on the ScreenFade components.
		Assert.True(Exec(new ScreenFadeNode(), "fadeLength", 2f).IsDone);
		Application.LoadLevelAsync(1);
		Engine.Step(0.02f);
		Assert.Equal("game", Application.loadedLevelName);
		// Loading a level sets isFadeStart and keeps a 1280 by 720 screenshot of the last frame.
		Assert.True(ScreenFade.isFadeStart);
		Assert.Equal(new Vector2(1280, 720), new Vector2(ScreenFade.screenshot.width, ScreenFade.screenshot.height));

		// A ScreenFade in the new level draws that same screenshot through GUI, at first almost
		// opaque, and the fade flags are cleared after 1.5 s.
		MainCamera().gameObject.AddComponent<ScreenFade>();
		Engine.Step(0.02f);
		Assert.True(ScreenFade.isFading);
		Assert.Same(ScreenFade.screenshot, GUI.LastTexture);
		Assert.InRange(GUI.LastTextureColor.a, 0.98f, 0.99f);
		Run(1.5f);
		Assert.False(ScreenFade.isFading);
		Assert.False(ScreenFade.isFadeStart);
	}

	[Fact]
	public void WorldAndRimColoursFadeToTheNodesColours()
	{
		Color blue = new Color(0, 0, 1);
		Camera camera = MainCamera();
		MeshRenderer ground = new GameObject("ground").AddComponent<MeshRenderer>();
		ground.material = new Material(Shader.Find("x"));
		WorldColor world = new GameObject("world").AddComponent<WorldColor>();
		// The ground renderer is linked by instance ID, the form JsonUtility uses for object
		// references.
		JsonUtility.FromJsonOverwrite("{\"groundRenderer\":{\"instanceID\":" + ground.GetInstanceID() + "}}", world);
		new GameObject("rim").AddComponent<RimlightController>().targetColor = Color.red;
		Engine.Step(0.02f);
		// The rim controller sets the global _RimColor to its target, and the camera background
		// starts white.
		Assert.Equal(Color.red, Shader.GetGlobalColor("_RimColor"));
		Assert.Equal(Color.white, camera.backgroundColor);

		Exec(new WorldColorNode(), "groundColor", Color.green, "skyColor", blue);
		Exec(new RimlightSetColor(), "newColor", blue);
		// Colours change gradually: after 0.5 s neither has reached blue, after 2 s both have.
		Run(0.5f);
		Assert.NotEqual(blue, camera.backgroundColor);
		Assert.NotEqual(blue, Shader.GetGlobalColor("_RimColor"));
		Run(1.5f);
		Assert.Equal(blue, camera.backgroundColor);
		// The ground's _Color follows the sky colour and _VisibleAreaColor the ground colour.
		Assert.Equal(blue, ground.material.GetColor("_Color"));
		Assert.Equal(Color.green, ground.material.GetColor("_VisibleAreaColor"));
		Assert.Equal(blue, Shader.GetGlobalColor("_RimColor"));
	}

	[Fact]
	public void ActorClipIsPlayedOnATemporaryObjectAndMissingOnesAreErrors()
	{
		// 22050 samples at 44100 Hz make a 0.5 s clip, which is the clipLength checked below.
		AudioClip roar = AudioClip.Create("roar", 22050, 1, 44100, false);
		GameObject dragon = new GameObject("dragon");
		ActorAudioBank bank = new GameObject("voice").AddComponent<ActorAudioBank>();
		bank.transform.SetParent(dragon.transform);
		JsonUtility.FromJsonOverwrite("{\"actorAudioList\":[{\"Name\":\"roar\",\"Clip\":{\"instanceID\":" + roar.GetInstanceID() + "}}]}", bank);

		ActorAudioBankNode get = Exec(new ActorAudioBankNode(), "actor", new ScriptActor("dragon", dragon), "audioName", "roar");
		Play2DAudioClipNode play = Exec(new Play2DAudioClipNode(), "clip", get.GetOutput("audioClip"), "volume", 0.5f);
		Assert.Equal(0.5f, play.GetOutput("clipLength"));
		AudioSource source = GameObject.Find("_Temp2DAudio_").GetComponent<AudioSource>();
		Assert.Same(roar, source.clip);
		Assert.True(source.isPlaying);
		// The temporary object lives for the clip's length: still present at 0.4 s, destroyed by
		// 0.6 s.
		Run(0.4f);
		Assert.True(source != null);
		Run(0.2f);
		Assert.True(source == null);

		// An actor without an ActorAudioBank gives a null clip and logs an error.
		Assert.Null(Exec(new ActorAudioBankNode(), "actor", new ScriptActor("rock", new GameObject("rock")), "audioName", "roar").GetOutput("audioClip"));
		Assert.True(Logged(LogType.Error, "No ActorAudioBank found"));
		// A null clip gives length 0, counts one error and creates no temporary object.
		play = Exec(new Play2DAudioClipNode(), "clip", null);
		Assert.Equal(0f, play.GetOutput("clipLength"));
		Assert.Equal(1, play.Errors);
		Assert.Null(GameObject.Find("_Temp2DAudio_"));
	}

	[Fact]
	public void UiNodesSubmitTestThePointerAndFindTheCanvasRenderer()
	{
		new GameObject("events", typeof(EventSystem));
		GameObject canvas = new GameObject("canvas", typeof(Canvas));
		GameObject panel = new GameObject("panel", typeof(Image), typeof(Button));
		panel.transform.SetParent(canvas.transform);
		panel.transform.position = new Vector3(640, 360, 0);
		int clicks = 0;
		panel.GetComponent<Button>().onClick.AddListener(() => clicks++);

		// The fake submit invokes the button's onClick once.
		Exec(new ButtonFakeSubmit(), "Button", panel.GetComponent<Button>());
		Assert.Equal(1, clicks);

		// The panel sits at (640, 360); the pointer at (660, 380) is over it, but the canvas
		// itself does not count as under the pointer.
		Input.SetMousePosition(new Vector3(660, 380, 0));
		Engine.Step(0.02f);
		Assert.True(Exec(new IsPointerOverUIElementScriptAction(), "gameObject", panel).Branch);
		Assert.False(Exec(new IsPointerOverUIElementScriptAction(), "gameObject", canvas).Branch);
		Input.SetMousePosition(new Vector3(100, 100, 0));
		Engine.Step(0.02f);
		Assert.False(Exec(new IsPointerOverUIElementScriptAction(), "gameObject", panel).Branch);

		// With GetFromChildren the renderer is found on the child panel; without it the canvas has
		// none, so the output is null and an error is logged.
		Assert.Same(panel.GetComponent<CanvasRenderer>(),
			Exec(new GetCanvasRendererFromTransform(), "transform", canvas.transform, "GetFromChildren", true).GetOutput("canvasRenderer"));
		Assert.Null(Exec(new GetCanvasRendererFromTransform(), "transform", canvas.transform).GetOutput("canvasRenderer"));
		Assert.True(Logged(LogType.Error, "No CanvasRenderer found on transform"));
	}

	[Fact]
	public void AnalyticsNodesReportWhatTheServiceGets()
	{
		// The double at index 3 is not a supported value: it is logged as an error and left out,
		// while the other three parameters are sent and the result is still true.
		AnalyticsSendEventScriptAction send = Exec(new AnalyticsSendEventScriptAction(), "eventName", "word_done",
			"parameterKeys", new[] { "word", "letters", "perfect", "time" },
			"parameterValues", new object[] { "cat", 3, true, 2.5 });
		Assert.Equal(true, send.GetOutput("result"));
		Assert.True(Logged(LogType.Log, "CustomEvent word_done {word: cat, letters: 3, perfect: True}"));
		Assert.True(Logged(LogType.Error, "Unsupported parameter value at index[3]: System.Double"));

		AnalyticsTransactionScriptAction buy = Exec(new AnalyticsTransactionScriptAction(),
			"productId", "letters_pack", "amount", 1.99m, "currency", "EUR");
		Assert.Equal(true, buy.GetOutput("result"));
		Assert.True(Logged(LogType.Log, "Transaction letters_pack {amount: 1.99, currency: EUR, receiptPurchaseData: null, signature: null}"));

		send = Exec(new AnalyticsSendEventScriptAction(), "eventName", "twice",
			"parameterKeys", new[] { "word", "word" }, "parameterValues", new object[] { "a", "b" });
		Assert.True(send.IsDone);
		Assert.True(Logged(LogType.Log, "CustomEvent twice {word: b}"));
		// Fewer values than keys makes the result false.
		Assert.Equal(false, Exec(new AnalyticsSendEventScriptAction(), "eventName", "short",
			"parameterKeys", new[] { "word" }, "parameterValues", new object[0]).GetOutput("result"));
	}

	[Fact]
	public void SystemSoundMuteOnWindowsLogsTheFailedDeviceCall()
	{
		new GameObject("mute", typeof(SystemSoundMute));
		Run(0.1f);
		// Off Windows the component logs nothing.
		Assert.Empty(Debug.Messages);

		RuntimePlatform platform = Application.platform;
		string system = SystemInfo.operatingSystem;
		try
		{
			Application.platform = RuntimePlatform.WindowsPlayer;
			SystemInfo.operatingSystem = "Windows XP Service Pack 3";
			// With the first OS string a focus change logs nothing; with the second, the device
			// call fails and logs a warning.
			Engine.SendApplicationFocus(true);
			Assert.Empty(Debug.Messages);
			SystemInfo.operatingSystem = "Windows 10  (10.0.19045) 64bit";
			Engine.SendApplicationFocus(false);
			Assert.True(Logged(LogType.Warning, "Exception when trying to unmute system sound!"));
			// The mute node is created by name through reflection; the true argument allows a
			// non-public constructor.
			Type muteNode = typeof(VolumeManager).Assembly.GetType("VolumeControl.CalmScript.VolumeControlCallMuteSystemSounds");
			Assert.True(Exec((ScriptAction)Activator.CreateInstance(muteNode, true)).IsDone);
			Assert.True(Logged(LogType.Warning, "Exception when trying to mute system sound!"));
			// Each failure is logged after its warning, whichever exception the platform gives.
			Assert.Equal(2, Debug.Messages.Count(m => m.Key == LogType.Exception));
			Application.Quit();
			// Quitting tries to unmute once more, so the unmute warning appears twice.
			Assert.Equal(2, Debug.Messages.Count(m => m.Value == "Exception when trying to unmute system sound!"));
		}
		finally
		{
			Application.platform = platform;
			SystemInfo.operatingSystem = system;
		}
	}

	[Fact]
	public void SpawnerAreaNodesSetTheNextSpawnsAreaAndSpritesComeFromTheDatabase()
	{
		Sprite filledA = new Sprite("A"), emptyA = new Sprite("a"), filledC = new Sprite("C");
		GameObject basePrefab = Engine.MakePrefab(new GameObject("elvinix", typeof(Rigidbody), typeof(ElvinixControl),
			typeof(ElvinixMovement), typeof(DestroyScaleDown), typeof(Movement.Components.GroundMover)));
		GameObject letterA = Engine.MakePrefab(new GameObject("letterA"));
		ElvinixDatabase db = ScriptableObject.CreateInstance<ElvinixDatabase>();
		// Entry 0 has a prefab and both sprites; entry 2 has only a filled sprite, and type 1 has
		// no entry.
		JsonUtility.FromJsonOverwrite("{\"basePrefab\":" + Ref(basePrefab) + ",\"entries\":[{\"elvinixType\":0,\"elvinixPrefab\":" + Ref(letterA)
			+ ",\"filledSprite\":" + Ref(filledA) + ",\"emptySprite\":" + Ref(emptyA) + "},{\"elvinixType\":2,\"filledSprite\":" + Ref(filledC) + "}]}", db);
		// The system uses an instantiated copy of the database.
		ElvinixSystem.UseDatabase(db = Object.Instantiate(db));

		// With the defaults, "Cab!" gives one sprite each for a, b and c in that order and nothing
		// for "!"; b has no entry, so it is null.
		Assert.Equal(new[] { filledA, null, filledC }, (Sprite[])Exec(new GetElvinixSpritesScriptAction(), "text", "Cab!").GetOutput("sprites"));
		// Unsorted with duplicates allowed, "caa" gives one empty sprite per letter: none for c,
		// emptyA for each a.
		Assert.Equal(new[] { null, emptyA, emptyA }, (Sprite[])Exec(new GetElvinixSpritesScriptAction(), "text", "caa",
			"filled", false, "allowDuplicates", true, "sorted", false).GetOutput("sprites"));

		ElvinixSpawner spawner = new GameObject("spawnerA", typeof(SphereCollider)).AddComponent<ElvinixSpawner>();
		spawner.elvinixDB = db;
		ElvinixMovementArea meadow = new GameObject("meadow").AddComponent<ElvinixMovementSphere>();
		ElvinixMovementArea sky = new GameObject("sky").AddComponent<ElvinixMovementSphere>();
		Run(0.1f);
		// Each area node sets the area for the next spawn only, so the two spawned objects get
		// meadow and then sky.
		Exec(new SpawnerSetAreaScriptAction1(), "elvinixSpawner", spawner, "movementArea", meadow);
		spawner.SpawnElvinix();
		Exec(new SpawnerSetAreaScriptAction2(), "elvinixSpawner", spawner, "movementAreas", new[] { sky });
		spawner.SpawnElvinix();
		Assert.Equal(new[] { meadow, sky }, Object.FindObjectsOfType<ElvinixMovement>().Select(m => m.MovementArea));
		// Clears the database so later tests do not see it.
		ElvinixSystem.UseDatabase((ElvinixDatabase)null);
	}

	static string Ref(Object o)
	{
		// Builds the instanceID object that JsonUtility reads as a reference to o.
		return "{\"instanceID\":" + o.GetInstanceID() + "}";
	}
}
