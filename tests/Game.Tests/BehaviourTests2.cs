/*
 * Each test spawns one or two creatures and waits until they fly or walk freely. It then attaches
 * one behaviour to the first creature's letter child as the only entry of its special interaction
 * and sets that behaviour's fields. The behaviour is started by a tap, by Interact on a creature
 * at rest, or by an NFC scan message. The test then steps the engine and checks positions, scales,
 * animator parameters, played clips and spawned clones at chosen times. Spawn has to come before
 * Add, since Add needs the creature's child, and Add has to come before the poke.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The second half of the creature behaviours, each started as the game starts it: a tap reaching
/// ElvinixSpecialInteraction (or Interact, the tap's end), another behaviour, or an NFC scan's poke.
/// </summary>
public class BehaviourTests2 : WordGameTest
{
	/// <summary>
	/// The layer index the Ground object is moved to, so a behaviour's mask of 1 &lt;&lt;
	/// GroundLayer hits only the ground.
	/// </summary>
	const int GroundLayer = 9;

	// Spawns the creatures with their spawners and runs until they are grown and move freely.
	ElvinixControl[] Spawn(params ElvinixTypes[] types)
	{
		// All spawners run before any lookup, so each creature is found after every spawn has
		// happened.
		foreach (ElvinixTypes t in types)
		{
			scene.spawners[t].SpawnElvinix();
		}
		// The result follows the order of the arguments. Single throws if a type was passed twice
		// or its creature isn't found.
		ElvinixControl[] cs = types.Select(t => Object.FindObjectsOfType<ElvinixControl>().Single(c => c.ElvinixType == t)).ToArray();
		Run(1.2f);
		// Waits at most 300 frames (5 s at 60 fps) for every creature to be Flying or Walking.
		// Nothing asserts this, so a creature still growing after that is returned as it is.
		for (int i = 0; i < 300 && cs.Any(c => c.ElvinixState != ElvinixStates.Flying && c.ElvinixState != ElvinixStates.Walking); i++)
		{
			Engine.Step(1f / 60);
		}
		return cs;
	}

	// The behaviour on the creature's letter child, as the tap's only reaction, with partners of the given letters.
	static T Add<T>(ElvinixControl c, string partners = "") where T : ElvinixBehaviour
	{
		// The behaviour goes on the letter child, the same object that holds the
		// ElvinixSpecialInteraction being rewritten.
		T b = c.ChildTransform.gameObject.AddComponent<T>();
		// Replaces every entry with one. With chance 1 it is always the one picked, and with no
		// partners it may run alone.
		c.ChildTransform.GetComponent<ElvinixSpecialInteraction>().interactionEntries = new[] { new ElvinixSpecialInteraction.BehaviourEntry
		{
			elvinixInteractionLetters = partners, canDoAlone = partners == "", chance = 1, availableBehaviours = new ElvinixBehaviour[] { b }
		} };
		return b;
	}

	// The end of a tap (covered by the Tap tests), on a creature brought to rest first.
	static void Poke(ElvinixControl c)
	{
		// Velocity is cleared before Interact; the assert requires the interaction to be accepted.
		c.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Assert.True(c.Interact());
	}

	static GameObject Prefab(string name)
	{
		// Instances of these prefabs are named name + "(Clone)", which is what Count and
		// GameObject.Find look for.
		return Engine.MakePrefab(new GameObject(name));
	}

	static int Count(string name)
	{
		// Matches exact names only, so counting "Poop(Clone)" skips the prefab itself.
		return Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
	}

	static int Sounds(AudioClip clip)
	{
		// Each played clip is counted as one AudioSource holding it, as long as that source still
		// exists.
		return Object.FindObjectsOfType<AudioSource>().Count(s => s.clip == clip);
	}

	static ParticleSystem Particles()
	{
		ParticleSystem p = new GameObject("Particles").AddComponent<ParticleSystem>();
		// Starts stopped, so an isPlaying assert shows the behaviour itself started it.
		p.playOnAwake = false;
		p.Stop(true);
		return p;
	}

	static Vector3 Flat(Vector3 v)
	{
		// Drops the height so only horizontal distances and directions are compared.
		return new Vector3(v.x, 0, v.z);
	}

	void GroundOnOwnLayer()
	{
		// Call before spawning, so every later ground raycast with the layer mask finds it.
		GameObject.Find("Ground").layer = GroundLayer;
	}

	// Within about 10 degrees: turns lerped over a phase stop one frame short of their end.
	bool FacesCamera(ElvinixControl c, bool flat = false)
	{
		// With flat set, only the horizontal direction counts, so a camera above the creature
		// doesn't lower the dot product.
		Vector3 toCamera = scene.mainCamera.transform.position - c.transform.position;
		if (flat)
		{
			toCamera.y = 0;
		}
		// 0.985 is about the cosine of 10 degrees.
		return Vector3.Dot(c.transform.forward, toCamera.normalized) > 0.985f;
	}

	[Fact]
	public void PencilFliesToAPaintableObjectInViewAndRangeAndRepaintsIt()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		Material painted = new Material(Shader.Find("x"));
		// The near object is 2 units to the side and the far one is 8 units ahead; only the near
		// one is expected to be painted.
		PencilPaintableObject near = Paintable(c.transform.position + new Vector3(2, 0, 0), painted);
		PencilPaintableObject far = Paintable(c.transform.position + new Vector3(0, 0, 8), painted);
		Add<ElvinixPencilBehavior>(c).rotationSpeed = 180;
		Tap(c);
		Assert.Equal(ElvinixStates.Behaviour, c.ElvinixState);
		// On its way it turns to face the object.
		Run(1);
		// A dot product above 0.9 means within about 25 degrees of the direction to the near
		// object, after 1 s.
		Assert.True(Vector3.Dot(c.transform.forward, (near.transform.position - c.transform.position).normalized) > 0.9f);
		// 6 s in all, within the behaviour's 10 s.
		Run(5);
		Assert.True(near.AlreadyPainted);
		Assert.Same(painted, near.renderer.sharedMaterial);
		Assert.False(far.AlreadyPainted);
		// With nothing left to paint it ends before its 10 s.
		Assert.NotEqual(ElvinixStates.Behaviour, c.ElvinixState);
	}

	static PencilPaintableObject Paintable(Vector3 position, Material painted)
	{
		// A MeshRenderer is added with the object, so the painted material has a renderer to be
		// checked on.
		GameObject go = new GameObject("Paintable", typeof(MeshRenderer));
		go.transform.position = position;
		PencilPaintableObject p = go.AddComponent<PencilPaintableObject>();
		p.renderer = go.GetComponent<MeshRenderer>();
		// A single painted material, so the assert can require that exact instance.
		p.paintedMaterials = new[] { painted };
		return p;
	}

	[Fact]
	public void PoopHoldsTheCreatureAboveGroundAndDropsAPoopThatLandsAndGoesAfterItsLifetime()
	{
		GroundOnOwnLayer();
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixPoopBehaviour poop = Add<ElvinixPoopBehaviour>(c);
		poop.poopPrefab = Prefab("Poop");
		poop.poopTime = 1;
		poop.distFromGround = 1;
		// Only the ground layer counts when the creature is held above the ground and the poop
		// falls.
		poop.groundLayers = 1 << GroundLayer;
		Poke(c);
		// poopTime is 1: nothing has dropped at 0.9 s, and one poop exists at 1.1 s.
		Run(0.9f);
		Assert.Equal(0, Count("Poop(Clone)"));
		Run(0.2f);
		// The dropped poop must be the only object with FallWithGravity.
		FallWithGravity dropped = Object.FindObjectsOfType<FallWithGravity>().Single();
		Assert.Equal("Poop(Clone)", dropped.name);
		// Just after the drop it is still in the air, above 0.5.
		Assert.True(dropped.transform.position.y > 0.5f);
		Assert.Equal(1, c.ChildTransform.GetComponent<Animator>().TriggerCount("CustomTrigger"));
		Run(2);
		// 3.1 s after the poke it rests on the ground at y 0 and the creature is held 1 unit up
		// (distFromGround).
		Assert.Equal(0f, dropped.transform.position.y, 3);
		Assert.Equal(1f, c.transform.position.y, 1);
		Assert.Equal(1, Count("Poop(Clone)"));
		// Runs on past the poop's lifetime, after which no clone is left.
		Engine.Run(58, 0.5f);
		Assert.Equal(0, Count("Poop(Clone)"));
	}

	[Fact]
	public void PulsateShrinksAndRegrowsTheCreatureDuringTheDance()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixPulsateBehaviour pulsate = Add<ElvinixPulsateBehaviour>(c);
		pulsate.danceTime = 2;
		Poke(c);
		Run(0.5f);
		// The scale falls linearly: 0.6 at 0.5 s and 0.2 at 1 s, which is 0.8 per second from 1.
		Assert.Equal(0.6f, c.transform.localScale.x, 1);
		Run(0.5f);
		Assert.Equal(0.2f, c.transform.localScale.x, 1);
		// At 3.5 s, after the 2 s dance, the scale is exactly one again.
		Run(2.5f);
		Assert.Equal(Vector3.one, c.transform.localScale);
	}

	[Fact]
	public void QuicklyChangeMaterialChangesOncePerPlayTimeWithOneSoundEach()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		Material original = new Material(Shader.Find("x")), first = new Material(Shader.Find("x")), second = new Material(Shader.Find("x"));
		// The renderer whose material the helper swaps sits on the child named "elvinix".
		SkinnedMeshRenderer skin = c.ChildTransform.Find("elvinix").gameObject.AddComponent<SkinnedMeshRenderer>();
		skin.sharedMaterial = original;
		ChangeMaterialHelper helper = c.ChildTransform.gameObject.AddComponent<ChangeMaterialHelper>();
		helper.otherMaterials = new[] { first, second };
		ElvinixQuicklyChangeMaterialBehaviour quickly = Add<ElvinixQuicklyChangeMaterialBehaviour>(c);
		quickly.changeMaterialHelper = helper;
		// At 0.4 s neither the material nor a sound has changed; by 0.7 s the first change has
		// happened.
		quickly.playTime = 0.5f;
		quickly.changeTime = 0.1f;
		quickly.activeTime = 1.3f;
		quickly.changeAudio = WordGameScene.Clip("change", 5);
		Tap(c);
		Run(0.4f);
		Assert.Same(original, skin.sharedMaterial);
		Assert.Equal(0, Sounds(quickly.changeAudio));
		Run(0.3f);
		// The first change lands on the second material in otherMaterials, and the next one goes
		// back to the first.
		Assert.Same(second, skin.sharedMaterial);
		Assert.Equal(1, Sounds(quickly.changeAudio));
		Run(0.5f);
		Assert.Same(first, skin.sharedMaterial);
		Assert.Equal(2, Sounds(quickly.changeAudio));
		// At 2.2 s, past activeTime 1.3, the count is still 2: no more changes play.
		Run(1);
		Assert.Equal(2, Sounds(quickly.changeAudio));
	}

	[Fact]
	public void RageRoarsGrowsFacingTheCameraBlowsAnIdleCreatureAwayAndShrinksBack()
	{
		ElvinixControl[] cs = Spawn(ElvinixTypes.C, ElvinixTypes.E);
		ElvinixControl c = cs[0], e = cs[1];
		ElvinixRageBehaviour rage = Add<ElvinixRageBehaviour>(c, "E");
		rage.targetScale = 2 * Vector3.one;
		rage.scaleUpTime = 0.5f;
		rage.rageTime = 1;
		rage.scaleDownTime = 0.5f;
		rage.roarAudio = WordGameScene.Clip("roar", 3);
		// E is brought to rest, so any motion away from C afterwards comes from the rage's blow.
		e.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Poke(c);
		// The roar plays as soon as Interact returns.
		Assert.Equal(1, Sounds(rage.roarAudio));
		// 0.75 s is past scaleUpTime 0.5 and inside the 1 s rage, so C is at targetScale 2.
		Run(0.75f);
		Assert.Equal(2f, c.transform.localScale.x, 1);
		Assert.True(FacesCamera(c));
		ElvinixWindBlowAwayBehavior wind = e.GetComponent<ElvinixWindBlowAwayBehavior>();
		Assert.True(wind.enabled);
		// A positive dot product between E's velocity and the offset from C means E moves away
		// from C.
		Assert.True(Vector3.Dot(e.GetComponent<Rigidbody>().velocity, e.transform.position - c.transform.position) > 0);
		// At 2.25 s the 0.5 + 1 + 0.5 s of growing, raging and shrinking are over.
		Run(1.5f);
		Assert.Equal(Vector3.one, c.transform.localScale);
		Assert.False(wind.enabled);
		Assert.NotEqual(ElvinixStates.Behaviour, c.ElvinixState);
	}

	[Fact]
	public void WindBlowDancesWithItsParticlesAndBlowsAnIdleCreatureAway()
	{
		ElvinixControl[] cs = Spawn(ElvinixTypes.C, ElvinixTypes.E);
		ElvinixControl c = cs[0], e = cs[1];
		ElvinixWindBlowBehavior blow = Add<ElvinixWindBlowBehavior>(c, "E");
		blow.danceTime = 1;
		blow.windForce = 50;
		blow.windBlowingParticles = Particles();
		// E starts at rest, so its later velocity shows the wind pushing it.
		e.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Poke(c);
		Run(0.5f);
		Assert.True(blow.windBlowingParticles.isPlaying);
		ElvinixWindBlowAwayBehavior wind = e.GetComponent<ElvinixWindBlowAwayBehavior>();
		Assert.True(wind.enabled);
		// The blown creature is itself in the Behaviour state while the wind acts on it.
		Assert.Equal(ElvinixStates.Behaviour, e.ElvinixState);
		Assert.True(Vector3.Dot(e.GetComponent<Rigidbody>().velocity, e.transform.position - c.transform.position) > 0);
		// At 2.5 s, well past danceTime 1, the particles have stopped and the wind is off.
		Run(2);
		Assert.False(blow.windBlowingParticles.isPlaying);
		Assert.False(wind.enabled);
	}

	[Fact]
	public void RandomBounceHopsFromGroundPointToGroundPoint()
	{
		GroundOnOwnLayer();
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixRandomBounceBehaviour bounce = Add<ElvinixRandomBounceBehaviour>(c);
		bounce.activeTime = 4;
		bounce.bounceLayers = 1 << GroundLayer;
		Vector3 start = c.transform.position;
		Poke(c);
		// Bounce 1 of 4 ends on the ground (plus the collider's radius) 5 / 4 units away.
		Run(1);
		// At 1 s it stands on the ground at y 0 plus 0.5.
		Assert.Equal(0.5f, c.transform.position.y, 1);
		Assert.Equal(1.25f, Flat(c.transform.position - start).magnitude, 1);
		Run(0.5f);
		// At 1.5 s it is in the air on a later hop, higher than 2.4.
		Assert.True(c.transform.position.y > 2.4f);
		// At 4.1 s, past activeTime 4, the behaviour is over.
		Run(2.6f);
		Assert.NotEqual(ElvinixStates.Behaviour, c.ElvinixState);
	}

	[Fact]
	public void RandomDancePlaysARunOfConsecutiveAnimatorBools()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixRandomDanceBehaviour dance = Add<ElvinixRandomDanceBehaviour>(c);
		dance.danceTime = 2;
		string[] names = { "hop", "spin", "wave" };
		dance.danceBoolParams = names;
		Animator animator = c.ChildTransform.GetComponent<Animator>();
		Poke(c);
		Run(0.5f);
		// Single throws unless exactly one of the bools is set at 0.5 s.
		int first = System.Array.IndexOf(names, names.Single(animator.GetBool));
		Run(1);
		// One second later the next name in the list is set, wrapping around: if the first was
		// "wave" (2), then (2 + 1) % 3 gives "hop".
		Assert.Equal(names[(first + 1) % 3], names.Single(animator.GetBool));
		Run(2);
		// At 3.5 s, past danceTime 2, none are set.
		Assert.DoesNotContain(names, animator.GetBool);
	}

	[Fact]
	public void TongueStretchesAlongItsCurveDuringTheDance()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixTongueBehaviour tongue = Add<ElvinixTongueBehaviour>(c);
		tongue.danceTime = 2;
		tongue.pullCurve = AnimationCurve.Linear(0, 0, 2, 1);
		tongue.tongueTransform = new GameObject("Tongue").transform;
		tongue.tongueTransform.SetParent(c.ChildTransform, false);
		// Inactive at first, so activeSelf shows the behaviour switched it on.
		tongue.tongueTransform.gameObject.SetActive(false);
		Poke(c);
		// A quarter of the dance, two pulls: the curve at 0.5 gives 0.25 of the 7 units.
		Run(0.5f);
		Assert.True(tongue.tongueTransform.gameObject.activeSelf);
		Assert.Equal(1.75f, tongue.tongueTransform.localScale.z, 1);
		// At 2.5 s the 2 s dance is over and the tongue is hidden again.
		Run(2);
		Assert.False(tongue.tongueTransform.gameObject.activeSelf);
	}

	[Fact]
	public void RandomFleeKeepsTurningBetweenTheFleeAreasWithTheOtherCreatureChasingIt()
	{
		// The flee picks its targets at random: a fixed seed makes the run repeatable; with this one its
		// velocity rounds a hair over the speed cap.
		Random.InitState(3);
		ElvinixControl[] cs = Spawn(ElvinixTypes.C, ElvinixTypes.E);
		ElvinixControl c = cs[0], e = cs[1];
		// Two areas, each 4 units to one side of C and 2 back, so they are 8 units apart. Each has
		// radius 0.5 and is tagged FleeArea.
		GameObject[] areas = new[] { new Vector3(-4, 0, -2), new Vector3(4, 0, -2) }.Select(offset =>
		{
			GameObject area = new GameObject("Flee Area", typeof(ElvinixMovementSphere));
			area.tag = "FleeArea";
			area.transform.position = c.transform.position + offset;
			area.GetComponent<ElvinixMovementSphere>().radius = 0.5f;
			return area;
		}).ToArray();
		ElvinixRandomFleeBehaviour flee = Add<ElvinixRandomFleeBehaviour>(c, "E");
		// With othersHunt set, the partner E is given a running hunt behaviour, which is asserted
		// right after the poke.
		flee.othersHunt = true;
		flee.activeTime = 6;
		Vector3 e0 = e.transform.position;
		Poke(c);
		ElvinixHuntBehaviour hunt = e.ChildTransform.GetComponent<ElvinixHuntBehaviour>();
		Assert.True(hunt.enabled);
		// nearest and farthest track C's distance to whichever area is closer; gap is the largest
		// distance between E and C; chased is how far E gets from its start.
		float nearest = float.MaxValue, farthest = 0, gap = 0, chased = 0;
		float[] reached = { float.MaxValue, float.MaxValue };
		// 340 frames are about 5.7 s, still inside activeTime 6.
		for (int i = 0; i < 340; i++)
		{
			Engine.Step(1f / 60);
			for (int a = 0; a < areas.Length; a++)
			{
				// The closest C ever gets to each area, kept separately, so both areas must be
				// reached.
				reached[a] = Mathf.Min(reached[a], Vector3.Distance(c.transform.position, areas[a].transform.position));
			}
			float distance = areas.Min(a => Vector3.Distance(c.transform.position, a.transform.position));
			nearest = Mathf.Min(nearest, distance);
			farthest = Mathf.Max(farthest, distance);
			gap = Mathf.Max(gap, Vector3.Distance(e.transform.position, c.transform.position));
			chased = Mathf.Max(chased, Vector3.Distance(e.transform.position, e0));
		}
		// It reaches the areas and never strays much beyond where it started (a turn may overshoot a
		// little, a frozen course leaves straight); the hunter follows it close behind.
		Assert.True(nearest < 1);
		Assert.True(farthest < 6);
		// It gets into both areas: it takes each target it reaches and heads for the next, instead of
		// swinging past one target again and again.
		Assert.True(reached.All(r => r < 0.5f));
		Assert.True(gap < 5 && chased > 5);
		// At about 6.2 s the flee has ended and the hunt was switched off with it.
		Run(0.5f);
		Assert.False(flee.enabled);
		Assert.False(hunt.enabled);
	}

	[Fact]
	public void SitTakesItsPartnerFromTheTapsNemiesBobsOnItFacingTheCameraAndIgnoresItsKnocks()
	{
		// The partner heads for random points: a fixed seed makes the run repeatable.
		Random.InitState(5);
		ElvinixControl[] cs = Spawn(ElvinixTypes.C, ElvinixTypes.E);
		ElvinixControl c = cs[0], e = cs[1];
		// The ElvinixBounce tag makes a hard hit from E one that can toss C, as the last knock
		// shows.
		e.tag = "ElvinixBounce";
		ElvinixSitBehaviour sit = Add<ElvinixSitBehaviour>(c, "E");
		sit.activeTime = 3;
		sit.animBoolParam = "sit";
		Tap(c);
		Assert.Equal(ElvinixStates.Behaviour, c.ElvinixState);
		Assert.True(sit.enabled);
		Assert.True(c.ChildTransform.GetComponent<Animator>().GetBool("sit"));
		// A hard upward knock during the sit leaves C in its behaviour.
		c.FakeCollision(e, new Vector3(0, 10, 0));
		Assert.Equal(ElvinixStates.Behaviour, c.ElvinixState);
		Run(1.5f);
		// low and high are the extremes of C's height above E over one second; side is the largest
		// horizontal offset between them.
		float low = float.MaxValue, high = float.MinValue, side = 0;
		for (int i = 0; i < 60; i++)
		{
			Engine.Step(1f / 60);
			Vector3 seat = c.transform.position - e.transform.position;
			low = Mathf.Min(low, seat.y);
			high = Mathf.Max(high, seat.y);
			side = Mathf.Max(side, Flat(seat).magnitude);
		}
		// On its partner, bobbing between the two offsets behind the smoothing.
		Assert.True(side < 1 && low > 0.8f && high - low > 0.3f);
		Assert.True(FacesCamera(c));
		// At about 3.7 s, past activeTime 3, the sit bool is cleared.
		Run(1.2f);
		Assert.False(c.ChildTransform.GetComponent<Animator>().GetBool("sit"));
		// Waits up to 5 s for C to fly freely again.
		for (int i = 0; i < 300 && c.ElvinixState != ElvinixStates.Flying; i++)
		{
			Engine.Step(1f / 60);
		}
		// The same knock as before now tosses it.
		c.FakeCollision(e, new Vector3(0, 10, 0));
		Assert.Equal(ElvinixStates.Tossed, c.ElvinixState);
	}

	[Fact]
	public void LullabyPutsAnIdleCreatureToSleepOnTheGroundFacingTheCamera()
	{
		GroundOnOwnLayer();
		ElvinixControl[] cs = Spawn(ElvinixTypes.C, ElvinixTypes.E);
		ElvinixControl c = cs[0], e = cs[1];
		c.gameObject.AddComponent<ElvinixEquipHelper>();
		ElvinixLullabyBehaviour lullaby = Add<ElvinixLullabyBehaviour>(c, "E");
		// An empty equipment list, so the lullaby has nothing to put on.
		lullaby.equipPrefabs = new ElvinixEquipHelper.EquipPrefab[0];
		lullaby.danceTime = 1;
		lullaby.sleepTime = 4;
		lullaby.groundLayers = 1 << GroundLayer;
		lullaby.othersSleepingParticles = Prefab("Zzz");
		Poke(c);
		// At 2.5 s, after the 1 s dance, E is asleep on the ground at y 0.5 with the Zzz clone as
		// its child.
		Run(2.5f);
		ElvinixSleepBehaviour sleep = e.GetComponent<ElvinixSleepBehaviour>();
		Assert.True(sleep.enabled);
		Assert.NotNull(e.transform.Find("Zzz(Clone)"));
		Assert.Equal(0.5f, e.transform.position.y, 2);
		Assert.True(FacesCamera(e));
		// At 4.5 s the sleep has ended and its particles are gone.
		Run(2);
		Assert.False(sleep.enabled);
		Assert.Equal(0, Count("Zzz(Clone)"));
	}

	[Fact]
	public void SpeedFromAnNfcPokeSpeedsTheFreeCreatureUpWithATrailAndTrailObjectsWhileItLasts()
	{
		// The components go on the base prefab before spawning, so the creature is built with a
		// trail.
		scene.basePrefab.AddComponent<TrailRenderer>();
		scene.basePrefab.AddComponent<ElvinixTrail>();
		// The creature heads for random points: a fixed seed makes the run repeatable.
		Random.InitState(3);
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixSpeedBehaviour speed = Add<ElvinixSpeedBehaviour>(c);
		// With speedMod 1, SpeedMod reads 2 during the boost and 1 after it.
		speed.speedMod = 1;
		speed.activeTime = 3;
		speed.activateElvinixTrail = true;
		speed.spawnTrailObject = true;
		speed.trailObjectPrefab = Prefab("Spark");
		speed.trailObjectSpawnDelay = 0.4f;
		// One second of top speed before the boost, as a baseline.
		float before = TopSpeed(c, 1);
		// A scan of a letter whose creature is about pokes it; the passive boost leaves it moving.
		GuiPart.Send("NFCScan", 'C');
		Assert.Equal(ElvinixStates.Flying, c.ElvinixState);
		Assert.Equal(2f, c.SpeedMod);
		Assert.True(c.GetComponent<ElvinixTrail>().IsActive);
		Run(0.6f);
		// From 0.6 s to 2.6 s after the scan, inside activeTime 3.
		float during = TopSpeed(c, 2);
		// Up to speed times SpeedMod: 2 before and after, 4 while it lasts.
		Assert.True(before < 2.01f && during > 2.3f);
		// A delay of 0.4 s gives 6 sparks by 2.6 s (2.6 / 0.4 = 6.5); sparks aren't removed.
		Assert.Equal(6, Count("Spark(Clone)"));
		Run(0.6f);
		// At 3.2 s the boost is over, and SpeedMod and the trail are back to normal.
		Assert.False(speed.enabled);
		Assert.Equal(1f, c.SpeedMod);
		Assert.False(c.GetComponent<ElvinixTrail>().IsActive);
		Run(0.6f);
		Assert.True(TopSpeed(c, 1) < 2.01f);
		// The count reaches 7 and stays there after the boost (3 / 0.4 = 7.5).
		Assert.Equal(7, Count("Spark(Clone)"));
		// Without spawnTrailObject it drops none.
		speed.spawnTrailObject = false;
		// A second scan starts the boost again, this time with spawnTrailObject off.
		GuiPart.Send("NFCScan", 'C');
		Run(0.6f);
		Assert.True(speed.enabled);
		Assert.Equal(7, Count("Spark(Clone)"));
	}

	// The creature's top speed over the given time.
	static float TopSpeed(ElvinixControl c, float seconds)
	{
		float top = 0;
		// seconds * 60 frames, rounded, with the largest velocity magnitude recorded after each
		// step.
		for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++)
		{
			Engine.Step(1f / 60);
			top = Mathf.Max(top, c.GetComponent<Rigidbody>().velocity.magnitude);
		}
		return top;
	}

	[Fact]
	public void StompingGrowsTheLetterFromItsOwnScaleShakesTheCameraAndShrinksBack()
	{
		// Before spawning, D's spawner is given an elvinixScale of 0.8 on every axis.
		JsonUtility.FromJsonOverwrite("{\"elvinixScale\":{\"x\":0.8,\"y\":0.8,\"z\":0.8}}", scene.spawners[ElvinixTypes.D]);
		ElvinixControl c = Spawn(ElvinixTypes.D)[0];
		ElvinixStompingBehaviour stomp = Add<ElvinixStompingBehaviour>(c);
		stomp.elvinixAnimator = c.ChildTransform.GetComponent<Animator>();
		stomp.targetScale = 2 * Vector3.one;
		stomp.scaleUpTime = 0.5f;
		stomp.stompingTime = 1;
		stomp.scaleDownTime = 0.5f;
		Poke(c);
		// At 1 s, past scaleUpTime 0.5, the child is at targetScale 2, stomps facing the camera,
		// and the camera is shaking.
		Run(1);
		Assert.Equal(2f, c.ChildTransform.localScale.x, 1);
		Assert.True(FacesCamera(c, true));
		Assert.True(stomp.elvinixAnimator.GetBool("stomping"));
		Assert.NotEqual(Vector3.zero, scene.mainCamera.transform.localPosition);
		// At 2.5 s, after the 2 s of growing, stomping and shrinking, the child is back to 1 and
		// stomping is off.
		Run(1.5f);
		Assert.Equal(1f, c.ChildTransform.localScale.x, 1);
		Assert.False(stomp.elvinixAnimator.GetBool("stomping"));
		// At 3.5 s the camera's shake component has been switched off.
		Run(1);
		Assert.False(scene.mainCamera.GetComponent<ElvinixCameraShake>().enabled);
	}

	[Fact]
	public void TurnadoCirclesTheMiddleOfTheCreaturesRisingWithItsEffect()
	{
		ElvinixControl[] cs = Spawn(ElvinixTypes.C, ElvinixTypes.E);
		ElvinixControl c = cs[0], e = cs[1];
		ElvinixTurnadoBehaviour turnado = Add<ElvinixTurnadoBehaviour>(c, "E");
		turnado.effectPrefab = Prefab("Whirl");
		turnado.effectSound = WordGameScene.Clip("whoosh", 3);
		turnado.activeTime = 3;
		// The midpoint between the two creatures is taken before the poke.
		Vector3 middle = (c.transform.position + e.transform.position) / 2;
		Poke(c);
		Assert.Equal(middle, GameObject.Find("Whirl(Clone)").transform.position);
		Assert.Equal(1, Sounds(turnado.effectSound));
		Run(1.5f);
		// Positions relative to the middle at 1.5 s and at 2 s.
		Vector3 a = c.transform.position - middle;
		Run(0.5f);
		Vector3 b = c.transform.position - middle;
		// At 2 s C circles 1.2 to 1.6 units out from the middle, horizontally.
		Assert.InRange(Flat(b).magnitude, 1.2f, 1.6f);
		Assert.True(b.y > a.y && b.y > 0.3f);
		// A dot product below 0.7 means it has swung more than about 45 degrees around the middle
		// in that half second.
		Assert.True(Vector3.Dot(Flat(a).normalized, Flat(b).normalized) < 0.7f);
	}

	[Fact]
	public void ZigZagRunsItsThreeLegsAtTheCreature()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixZigZagBehaviour zigZag = Add<ElvinixZigZagBehaviour>(c);
		zigZag.activeTime = 3;
		Transform cam = scene.mainCamera.transform;
		Vector3 start = c.transform.position;
		Poke(c);
		// No ground within moveDistance below (groundLayers 0): right, then down, then down and right.
		Run(1);
		// Each leg is one unit along the camera's axes and takes about a second.
		Assert.True(Vector3.Distance(start + cam.right, c.transform.position) < 0.05f);
		Run(1);
		Assert.True(Vector3.Distance(start - cam.up, c.transform.position) < 0.05f);
		Run(0.9f);
		// The looser 0.15 tolerance allows for the third leg still finishing at 2.9 s.
		Assert.True(Vector3.Distance(start - cam.up + cam.right, c.transform.position) < 0.15f);
		Run(0.2f);
		// At 3.1 s, past activeTime 3, the behaviour is over.
		Assert.NotEqual(ElvinixStates.Behaviour, c.ElvinixState);
	}

	[Fact]
	public void InstantiateObjectSpawnsItsPrefabsInFrontWithSoundParticlesAndTrigger()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		InstantiateObjectBehaviour spawn = Add<InstantiateObjectBehaviour>(c);
		spawn.instantiatePrefab = Prefab("Gift");
		spawn.instantiateCount = 3;
		spawn.instantiateCooldown = 0.5f;
		spawn.instantiateSound = WordGameScene.Clip("pop", 3);
		spawn.instantiateParticles = Particles();
		spawn.instantiateAnimationTriggerName = "give";
		Poke(c);
		Run(0.1f);
		// The first gift appears at 0.1 s, half a unit in front of the creature.
		Assert.Equal(c.transform.position + c.transform.forward * 0.5f, GameObject.Find("Gift(Clone)").transform.position);
		Assert.True(spawn.instantiateParticles.isPlaying);
		// At 1.6 s a cooldown of 0.5 s has allowed exactly instantiateCount 3 spawns, each with
		// one sound and one trigger.
		Run(1.5f);
		Assert.Equal(3, Count("Gift(Clone)"));
		Assert.Equal(3, Sounds(spawn.instantiateSound));
		Assert.Equal(3, c.ChildTransform.GetComponent<Animator>().TriggerCount("give"));
		Assert.NotEqual(ElvinixStates.Behaviour, c.ElvinixState);
	}
}
