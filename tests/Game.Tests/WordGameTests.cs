/*
 * End-to-end tests of the word game on the example scene built by WordGameScene.Build. The test
 * plays the GUI's part over GuiPart: it sends messages with Send and reads the GUI's received list
 * of key and argument pairs. Taps and drags go through Input's mouse position and button, with the
 * Engine stepped one frame at a time. The constructor clears ElvinixSystem, builds the scene and
 * installs a hub of the animals database followed by an extra one, so keys without a database name
 * are searched in both. Most tests then Prompt a word, spawn or tap creatures, and check the GUI
 * messages and the creatures' states.
 */
using System.Linq;
using Movement.Components;
using UnityEngine;
using Xunit;

/// <summary>
/// The word game (issue 4) on the example's scene: the test does the GUI's part over the channel and
/// taps and drags through the mouse input, as a player would.
/// </summary>
public class WordGameTests : SceneTest
{
	/// <summary>
	/// One 60 Hz frame, used by every Press, MoveTo, Release and Spawn step.
	/// </summary>
	const float Frame = 1f / 60;

	// A second word database: "sheep" has a digraph and a run of equal letters.
	const string ExtraWords = "{\"databaseKey\":\"extra\",\"entries\":[{\"key\":\"sheep\",\"text\":\"Count [sh]eep.\",\"keywordIndex\":1}]}";

	readonly WordGameScene scene;

	public WordGameTests()
	{
		// Clearing first keeps the static ElvinixSystem from carrying anything over from an
		// earlier test.
		ElvinixSystem.CleanUp(true);
		scene = WordGameScene.Build();
		// The scene's first database, the one behind keys such as animals.cat.
		WordDatabase animals = scene.wordHub.GetAllDatabases()[0];
		WordDatabase extra = WordGameScene.LoadAsset<WordDatabase>(ExtraWords);
		// The hub lists animals before extra, so a key without a database name is tried in animals
		// first.
		ElvinixSystem.UseDatabase(WordGameScene.LoadAsset<WordDatabaseHub>("{\"databases\":[" + WordGameScene.Ref(animals) + "," + WordGameScene.Ref(extra) + "]}"));
	}

	GuiPart Gui
	{
		get { return scene.gui; }
	}

	// After a first frame (the scene's Start), prompts a word and ends its subtitle, so the slots open.
	void Prompt(string key)
	{
		// This first frame runs the scene's Start before the word is prompted.
		Engine.Step(Frame);
		Assert.True(ElvinixSystem.PromptForWord(key));
		// SubtitleDone is the GUI's reply that the subtitle has finished. Only after it does the
		// prompt show and the slots open.
		GuiPart.Send("SubtitleDone");
		Engine.Step(Frame);
	}

	Vector3 ScreenOf(Vector3 world)
	{
		// Mouse input is given in screen coordinates of the main camera.
		return scene.mainCamera.WorldToScreenPoint(world);
	}

	Vector3 SlotPoint(int index)
	{
		// Slots are RectTransforms drawn by the overlay camera, so their screen point has to come
		// through RectTransformUtility with that camera.
		return RectTransformUtility.WorldToScreenPoint(scene.overlayCamera, Gui.slots[index].position);
	}

	static void Press(Vector3 screen)
	{
		Input.SetMousePosition(screen);
		Input.PressMouseButton(0);
		// A frame with the button held registers the press before any move or release.
		Engine.Step(Frame);
	}

	// Moves the held mouse in steps of one frame each.
	static void MoveTo(Vector3 screen, int frames)
	{
		// Frame i moves i / frames of the way from the current position, so the last frame lands
		// exactly on the target.
		Vector3 from = Input.mousePosition;
		for (int i = 1; i <= frames; i++)
		{
			Input.SetMousePosition(Vector3.Lerp(from, screen, (float)i / frames));
			Engine.Step(Frame);
		}
	}

	static void Release()
	{
		Input.ReleaseMouseButton(0);
		Engine.Step(Frame);
	}

	void Tap(Vector3 world)
	{
		Press(ScreenOf(world));
		// The press and the release fall on consecutive frames.
		Release();
	}

	void Drag(ElvinixControl elvinix, Vector3 toScreen)
	{
		Press(ScreenOf(elvinix.transform.position));
		// Twenty frames, a third of a second, for the drag itself.
		MoveTo(toScreen, 20);
		Release();
	}

	ElvinixControl Spawn(ElvinixTypes type)
	{
		// The spawner is called directly instead of tapped, and the frame lets the creature
		// appear.
		scene.spawners[type].SpawnElvinix();
		Engine.Step(Frame);
		return Creatures(type).Last();
	}

	static ElvinixControl[] Creatures(ElvinixTypes type)
	{
		return Object.FindObjectsOfType<ElvinixControl>().Where(c => c.ElvinixType == type).ToArray();
	}

	static object Arg(object[] args, int index)
	{
		object value = args[index];
		// Unity objects are compared by name, other values as they are.
		return value is Object ? ((Object)value).name : value;
	}

	string[] Pings()
	{
		// Each PingLetter becomes "slot,length,name"; for example, "0,2,sh" is the sh group
		// starting at slot 0.
		return Gui.received.Where(m => m.Key == "PingLetter").Select(m => m.Value[0] + "," + m.Value[1] + "," + Arg(m.Value, 2)).ToArray();
	}

	// ---- the ten jobs ----

	[Fact]
	public void PromptingAWordShowsItsSubtitleThenOpensTheSlotsAndSpawners()
	{
		// Without the Prompt helper the subtitle is shown and played once, but ShowPrompt still
		// waits for SubtitleDone.
		Assert.True(ElvinixSystem.PromptForWord("animals.cat"));
		Assert.Equal("The cat naps in the sun.", Gui.Last("ShowSubtitle")[0]);
		Assert.Equal(1, Gui.Count("PlaySubtitle"));
		Assert.Equal(0, Gui.Count("ShowPrompt"));

		// Without a database name every database is tried in order.
		Prompt("sheep");
		Assert.Equal("Count sheep.", Gui.Last("ShowSubtitle")[0]);
		object[] prompt = Gui.Last("ShowPrompt");
		// Every letter gets its own empty sprite and letter clip, including the repeated E.
		Assert.Equal(new[] { "S empty", "H empty", "E empty", "E empty", "P empty" }, ((Sprite[])prompt[0]).Select(s => s.name));
		Assert.Equal(new[] { "S", "H", "E", "E", "P" }, ((AudioClip[])prompt[1]).Select(s => s.name));
		// Only the spawners of the word's distinct letters are enabled, with E counted once.
		Assert.Equal(new[] { ElvinixTypes.E, ElvinixTypes.H, ElvinixTypes.P, ElvinixTypes.S },
			scene.spawners.Values.Where(s => s.enabled).Select(s => s.elvinixType).OrderBy(t => t));
		// Their visuals fade in to full size.
		Run(1.6f);
		// After 1.6 s the fade-in has reached full scale.
		Assert.Equal(Vector3.one, scene.spawners[ElvinixTypes.S].GetComponentInChildren<FadeInOut>().transform.localScale);
	}

	[Fact]
	public void StoryParametersFillThePlaceholdersOfTheSubtitle()
	{
		ElvinixSystem.SetPlayerName("Robin");
		Assert.True(ElvinixSystem.PromptForWord("ship"));
		Assert.Equal("Robin sails a big ship.", Gui.Last("ShowSubtitle")[0]);

		// The story parameter replaces the same placeholder that SetPlayerName filled.
		ElvinixSystem.SetStoryParameter("player", "Ann");
		Assert.True(ElvinixSystem.PromptForWord("ship"));
		// The second argument holds the subtitle's words split at spaces.
		Assert.Equal(new[] { "Ann", "sails", "a", "big", "ship." }, (string[])Gui.Last("ShowSubtitle")[1]);
		// The narrator gets one float for each of the five words.
		Assert.Equal(5, ((float[])Gui.Last("SubtitleNarrator")[1]).Length);
	}

	[Fact]
	public void LettersArePingedEverySecondWithAPauseAfterEachRound()
	{
		Prompt("sheep");
		// Within 3.1 s the three groups are pinged one second apart: sh, E covering both Es, then
		// P.
		Run(3.1f);
		Assert.Equal(new[] { "0,2,sh", "2,2,E", "4,1,P" }, Pings());
		// Until 6.9 s no new ping arrives; this is the pause after the round.
		Run(3.8f);
		Assert.Equal(3, Pings().Length);
		// By 7.1 s the next round has begun with sh again.
		Run(0.2f);
		Assert.Equal("0,2,sh", Pings()[3]);
	}

	[Fact]
	public void TappingASpawnerSpawnsItsCreatureAndFiresItsTriggers()
	{
		ElvinixSpawner spawnerE = scene.spawners[ElvinixTypes.E];
		GameObject trigger = new GameObject("Trigger", typeof(AudioSource), typeof(TriggerPlayAudio));
		trigger.transform.SetParent(spawnerE.transform, false);
		// The trigger child under spawner E should start playing its chime when that spawner is
		// tapped.
		trigger.GetComponent<TriggerPlayAudio>().audioClip = WordGameScene.Clip("chime", 1);
		Prompt("sheep");
		// Waits for the spawners to fade in before tapping them.
		Run(1.6f);

		TapSpawner(ElvinixTypes.E);
		ElvinixControl e = Creatures(ElvinixTypes.E).Single();
		Assert.True(trigger.GetComponent<AudioSource>().isPlaying);
		// The new creature takes its spawner's first movement area.
		Assert.Equal(spawnerE.MovementAreas[0], e.GetComponent<ElvinixMovement>().MovementArea);
		// E's creature has GroundMover off, while P's creature later has it on.
		Assert.False(e.GetComponent<GroundMover>().enabled);
		Assert.NotNull(e.ChildTransform.GetComponent<ScaleUpOnSpawn>());
		// "sheep" needs a second E, so the spawner stays until it is tapped again.
		Assert.True(spawnerE.enabled);
		TapSpawner(ElvinixTypes.E);
		Assert.Equal(2, Creatures(ElvinixTypes.E).Length);
		Assert.False(spawnerE.enabled);
		// The used-up spawner's collider is turned off as well as the spawner itself.
		Assert.False(spawnerE.GetComponent<Collider>().enabled);
		// A used-up spawner's visual shrinks away.
		FadeInOut visualE = spawnerE.GetComponentInChildren<FadeInOut>(true);
		Run(0.75f);
		// Mid-shrink after 0.75 s: neither full size nor gone.
		Assert.InRange(visualE.transform.localScale.x, 0.01f, 0.99f);

		TapSpawner(ElvinixTypes.S);
		TapSpawner(ElvinixTypes.H);
		// AllNemiesSpawned arrives only once the last needed letter, P, has been spawned.
		Assert.Equal(0, Gui.Count("AllNemiesSpawned"));
		TapSpawner(ElvinixTypes.P);
		Assert.True(Creatures(ElvinixTypes.P).Single().GetComponent<GroundMover>().enabled);
		Assert.Equal(1, Gui.Count("AllNemiesSpawned"));
		Run(2);
		// After 2 more seconds the shrunk visual is deactivated.
		Assert.False(visualE.gameObject.activeSelf);

		// A spawner of two colliders starts with both off.
		ElvinixSpawner two = new GameObject("Spawner Z", typeof(BoxCollider), typeof(SphereCollider)).AddComponent<ElvinixSpawner>();
		two.elvinixDB = spawnerE.elvinixDB;
		two.MovementAreas = spawnerE.MovementAreas;
		// One frame is enough for the new spawner to turn both of its colliders off.
		Engine.Step(1f / 60);
		Assert.All(two.GetComponents<Collider>(), c => Assert.False(c.enabled));
	}

	// Taps the lower part of a spawner, below the creatures that fly above it.
	void TapSpawner(ElvinixTypes type)
	{
		// A point 0.3 below the spawner's centre.
		Tap(scene.spawners[type].transform.position + new Vector3(0, -0.3f, 0));
	}

	[Fact]
	public void DraggingEachCreatureOntoItsSlotFinishesTheWord()
	{
		Prompt("ship");
		ElvinixControl[] creatures = { Spawn(ElvinixTypes.S), Spawn(ElvinixTypes.H), Spawn(ElvinixTypes.I), Spawn(ElvinixTypes.P) };
		// Lets the four creatures settle for 1.5 s before they are dragged.
		Run(1.5f);

		Drag(creatures[0], SlotPoint(0));
		// The first hover during the drag is reported for slot 0.
		Assert.Equal(0, Gui.received.First(m => m.Key == "HoverLetter").Value[0]);
		// S on its own finishes as a plain letter with the "S filled" sprite; no digraph is
		// reported yet.
		Assert.Equal(new object[] { 0, "S filled" }, new[] { Gui.Last("FinishLetter")[0], Arg(Gui.Last("FinishLetter"), 1) });
		Assert.Equal(0, Gui.Count("FinishDigraph"));
		Drag(creatures[1], SlotPoint(1));
		// Once H lands, slots 0 and 1 finish together as the sh digraph.
		Assert.Equal(new[] { 0, 1 }, (int[])Gui.Last("FinishDigraph")[0]);
		Assert.Equal("SH filled", Arg(Gui.Last("FinishDigraph"), 1));
		Drag(creatures[2], SlotPoint(2));
		// PlayPrompt waits until the last slot is filled.
		Assert.Equal(0, Gui.Count("PlayPrompt"));
		Drag(creatures[3], SlotPoint(3));
		Assert.Equal(1, Gui.Count("PlayPrompt"));
		Run(1);
		// Within a second of the word being finished, every placed creature is destroyed.
		Assert.All(creatures, c => Assert.True(c == null));
	}

	[Fact]
	public void TappingACreatureMakesItInteract()
	{
		Prompt("cat");
		ElvinixControl cat = Spawn(ElvinixTypes.C);
		Run(1.5f);
		Tap(cat.transform.position);
		// A tap on a creature logs the interaction and puts the creature into its Behaviour state.
		Assert.True(Logged(LogType.Log, "Interacted with elvinix: C"));
		Assert.Equal(ElvinixStates.Behaviour, cat.ElvinixState);
	}

	[Fact]
	public void ChannelCommandsSpawnPokeAndCollectCreatures()
	{
		Prompt("cat");
		// A joker, a type and an int each spawn one creature through the channel.
		GuiPart.Send("NFCScanJoker");
		GuiPart.Send("NFCScan", ElvinixTypes.A);
		GuiPart.Send("NFCScan", 19);
		// Spawning is reported as soon as the sends arrive, but the creatures appear only after
		// the next frame.
		Assert.Equal(1, Gui.Count("AllNemiesSpawned"));
		Engine.Step(Frame);
		Assert.Equal(3, Object.FindObjectsOfType<ElvinixControl>().Length);
		Run(1.5f);

		// A char pokes an existing creature, and lower case is accepted.
		GuiPart.Send("NFCScan", 'c');
		Assert.True(Logged(LogType.Log, "Interacted with elvinix: C"));
		GuiPart.Send("NFCScan", '?');
		// A char that is not a letter is logged as an error instead.
		Assert.True(Logged(LogType.Error, "Invalid letter for NFC scan event: ?"));

		// Collecting A flies its creature into slot 1, the a of cat, and removes it.
		GuiPart.Send("CollectElvinixType", 'a');
		Run(5);
		Assert.Equal(1, Gui.Last("FinishLetter")[0]);
		Assert.Empty(Creatures(ElvinixTypes.A));
	}

	[Fact]
	public void AutoCompleteSpawnsEveryLetterAndFliesItIntoItsSlot()
	{
		Prompt("cat");
		ElvinixSystem.AutoCollectSpawners();
		ElvinixSystem.AutoCollectNemies();
		// Polls in half-second runs, up to 30 s, until PlayPrompt arrives.
		for (int i = 0; i < 60 && Gui.Count("PlayPrompt") == 0; i++)
		{
			Run(0.5f);
		}
		// The slots finish in order 0, 1, 2.
		Assert.Equal(new object[] { 0, 1, 2 }, Gui.received.Where(m => m.Key == "FinishLetter").Select(m => m.Value[0]));
		Assert.Equal(1, Gui.Count("PlayPrompt"));
	}

	[Fact]
	public void AFinishedWordPlaysItsSubtitleAgainAndCleansUp()
	{
		Prompt("cat");
		ElvinixControl extra = Spawn(ElvinixTypes.C);
		Gui.answer = false;
		ElvinixSystem.AutoCollectSpawners();
		ElvinixSystem.AutoCollectNemies();
		for (int i = 0; i < 60 && Gui.Count("PlayPrompt") == 0; i++)
		{
			Run(0.5f);
		}
		// The PlaySubtitle count before PromptDone, so the next assertion can check for exactly
		// one more.
		int subtitles = Gui.Count("PlaySubtitle");

		// PromptDone hides the prompt and plays the subtitle again, and the prompt does not count
		// as finished until that subtitle ends.
		GuiPart.Send("PromptDone");
		Assert.Equal(1, Gui.Count("HidePrompt"));
		Assert.Equal(subtitles + 1, Gui.Count("PlaySubtitle"));
		Assert.False(ElvinixSystem.IsFinishedWithPrompt);

		// Only this second SubtitleDone hides the subtitle and finishes the prompt.
		GuiPart.Send("SubtitleDone");
		Assert.Equal(1, Gui.Count("HideSubtitle"));
		Assert.True(ElvinixSystem.IsFinishedWithPrompt);
		Run(1);
		Assert.True(extra == null);
		Assert.Empty(Object.FindObjectsOfType<ElvinixControl>());
		// After cleanup no creature is left, including the extra C spawned outside the word, and
		// every spawner is disabled.
		Assert.DoesNotContain(scene.spawners.Values, s => s.enabled);
	}

	[Fact]
	public void ScenePropsReactToTaps()
	{
		GameObject pop = Engine.MakePrefab(new GameObject("Pop"));
		GameObject bubbleGO = new GameObject("Bubble", typeof(SphereCollider));
		// Without gravity, only the bubble's own forces move it.
		bubbleGO.AddComponent<Rigidbody>().useGravity = false;
		bubbleGO.transform.position = new Vector3(0, 2, 0);
		FishBubble bubble = bubbleGO.AddComponent<FishBubble>();
		bubble.initialForwardVelocity = 0.5f;
		bubble.randomForceAmount = 0;
		bubble.popParticleEffect = pop;
		Run(0.5f);
		// No wobble with randomForceAmount 0: the bubble keeps its forward speed.
		Assert.Equal(new Vector3(0, 0, 0.5f), bubbleGO.GetComponent<Rigidbody>().velocity);
		Tap(bubbleGO.transform.position);
		// Tapping the bubble destroys it and spawns the pop effect.
		Assert.True(bubble == null);
		Assert.NotNull(GameObject.Find("Pop(Clone)"));

		GameObject turtlePrefab = Engine.MakePrefab(new GameObject("Baby Turtle"));
		BabyTurtle hatchling = turtlePrefab.AddComponent<BabyTurtle>();
		// The ground layer is set to 1, while the egg below is put on layer 9.
		hatchling.groundLayer = 1;
		hatchling.movementRange = 5;
		// The egg is off the ground layer, so the hatchling snaps to the ground and not onto the egg.
		GameObject eggGO = new GameObject("Egg", typeof(SphereCollider));
		eggGO.layer = 9;
		eggGO.transform.position = new Vector3(1, 1, 0);
		TurtleEgg egg = eggGO.AddComponent<TurtleEgg>();
		egg.babyTurtlePrefab = turtlePrefab;
		egg.eggTransform = new GameObject("Shell").transform;
		egg.eggTransform.SetParent(eggGO.transform, false);
		Run(0.5f);
		// The egg is expected to drop below y 0.9 within 0.5 s.
		Assert.True(eggGO.transform.position.y < 0.9f);
		// The hatchling's target is random: a fixed seed makes the run repeatable.
		Random.InitState(1);
		Tap(eggGO.transform.position);
		BabyTurtle turtle = Object.FindObjectOfType<BabyTurtle>();
		Assert.NotNull(turtle);
		Vector3 hatched = turtle.transform.position;
		// The hatch point is flattened to y 0 so it can be compared with the walking turtle.
		hatched.y = 0;
		Run(1.5f);
		// The egg is gone 1.5 s after the tap.
		Assert.True(egg == null);
		Vector3 start = turtle.transform.position;
		Run(2);
		Assert.NotEqual(start, turtle.transform.position);
		// The turtle is moving and stays on the ground at y 0.
		Assert.Equal(0, turtle.transform.position.y, 3);
		// It walks straight to its target, a point within movementRange of where it hatched, and stays there.
		Run(8);
		Vector3 end = turtle.transform.position;
		Run(1);
		// The turtle has stopped; it moves less than 0.05 in a further second.
		Assert.True(Vector3.Distance(end, turtle.transform.position) < 0.05f);
		// Its resting point is within movementRange of the hatch point.
		Assert.True(Vector3.Distance(hatched, end) < 5);
		// A dot product over 0.99 means the path from the hatch point runs in one straight
		// direction.
		Assert.True(Vector3.Dot((start - hatched).normalized, (end - hatched).normalized) > 0.99f);
	}

	// ---- rules and error paths ----

	[Fact]
	public void UnknownKeysAndWrongSlotListsAreRejectedWithAnError()
	{
		// A key without a database name fails only after every database has been searched.
		Assert.False(ElvinixSystem.PromptForWord("zebra"));
		Assert.True(Logged(LogType.Error, "any database with key: zebra"));
		// The database.key form names a database that exists but a sentence that does not.
		Assert.False(ElvinixSystem.PromptForWord("animals.zebra"));
		Assert.True(Logged(LogType.Error, "sentence in database with key: zebra"));
		Assert.False(ElvinixSystem.PromptForWord("plants.cat"));
		Assert.True(Logged(LogType.Error, "word database with key: plants"));
		// Failed prompts show no subtitle and leave the system finished with its prompt.
		Assert.Equal(0, Gui.Count("ShowSubtitle"));
		Assert.True(ElvinixSystem.IsFinishedWithPrompt);

		Prompt("cat");
		// Wrapping the array in object[] passes it as one argument, of the wrong length.
		GuiPart.Send("GUITransforms", new object[] { new RectTransform[2] });
		Assert.True(Logged(LogType.Error, "Unexpected number of GUI rect transforms: 2. Expected count: 3 (cat)."));
		// Passed unwrapped, the RectTransform[] converts to object[] and fills the params array
		// itself, so the first argument is a single RectTransform, not an array.
		GuiPart.Send("GUITransforms", Gui.slots);
		Assert.True(Logged(LogType.Error, "argument was not rect transform array"));
	}

	[Fact]
	public void TheBestSpawnerOfALetterIsTheClearVisibleOne()
	{
		// Seen from the camera at (0, 2, -8): one spawner 42 degrees to the side within the view, one 36
		// degrees up out of the view (nearer the view axis, so it wins without the frustum bonus), and
		// one straight ahead behind a wall (it wins without the line-of-sight bonus).
		ElvinixSpawner side = scene.spawners[ElvinixTypes.C];
		side.transform.position = new Vector3(6.69f, 2, -0.57f);
		ElvinixSpawner above = AddSpawner(ElvinixTypes.C, new Vector3(0, 7.88f, 0.09f));
		ElvinixSpawner ahead = AddSpawner(ElvinixTypes.C, new Vector3(0, 2, 2));
		// The wall stands between the camera and the spawner ahead, blocking its line of sight.
		new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(0, 2, -5);

		Prompt("cat");
		Assert.True(side.enabled);
		Assert.False(above.enabled);
		Assert.False(ahead.enabled);
	}

	ElvinixSpawner AddSpawner(ElvinixTypes type, Vector3 position)
	{
		GameObject go = new GameObject("Spawner", typeof(BoxCollider));
		// The object stays inactive while the fields are set, so the spawner's Awake and OnEnable
		// run only after its database, type and areas are in place.
		go.SetActive(false);
		go.transform.position = position;
		ElvinixSpawner spawner = go.AddComponent<ElvinixSpawner>();
		spawner.elvinixDB = scene.elvinixDB;
		spawner.elvinixType = type;
		spawner.MovementAreas = scene.spawners[type].MovementAreas;
		go.SetActive(true);
		return spawner;
	}

	[Fact]
	public void ATrailingStarDigraphIsPingedAndFinishedAsOneGroup()
	{
		Prompt("sing");
		Run(3.1f);
		// The trailing ng is pinged as one group of length 2 at slot 2.
		Assert.Equal(new[] { "0,1,S", "1,1,I", "2,2,ng" }, Pings());

		GuiPart.Send("NFCScan", 'n');
		GuiPart.Send("NFCScan", 'g');
		Run(1.5f);
		GuiPart.Send("CollectElvinixType", 'n');
		GuiPart.Send("CollectElvinixType", 'g');
		Run(5);
		// Collecting n and g finishes slots 2 and 3 together as the ng digraph.
		Assert.Equal(new[] { 2, 3 }, (int[])Gui.Last("FinishDigraph")[0]);
		Assert.Equal("NG filled", Arg(Gui.Last("FinishDigraph"), 1));
	}

	[Fact]
	public void AWrongSlotSendsTheCreatureHomeAndAFlickThrowsItAlongItsFastestMove()
	{
		Prompt("ship");
		ElvinixControl i = Spawn(ElvinixTypes.I);
		Run(1.5f);
		Drag(i, SlotPoint(0));
		Assert.Equal(ElvinixStates.Reseting, i.ElvinixState);
		Assert.Equal(0, Gui.Count("FinishLetter"));

		// Gives the creature 3 s to go home before it is grabbed again.
		Run(3);
		Press(ScreenOf(i.transform.position));
		MoveTo(new Vector3(640, 450), 10);
		// Holding still for 0.4 s keeps the earlier move out of the throw.
		Run(0.4f);
		// Two fast moves to the left, then a slow one upwards just before the release.
		MoveTo(new Vector3(580, 450), 1);
		MoveTo(new Vector3(520, 450), 1);
		MoveTo(new Vector3(520, 453), 1);
		Release();
		Vector3 velocity = i.GetComponent<Rigidbody>().velocity;
		Assert.Equal(ElvinixStates.Tossed, i.ElvinixState);
		// The throw follows the two fast moves to the left rather than the last slow one upward,
		// so x is negative and larger than the vertical part.
		Assert.True(velocity.x < -Mathf.Abs(velocity.y), velocity.ToString());
	}
}
