/*
 * Runs the word game scene through xUnit facts that spawn creatures, attach behaviour components
 * and an entry list to each creature's letter child, start them by a tap or Interact, then step
 * the engine and check states, the current behaviour and side effects. The helpers share the scene
 * and Engine inherited from WordGameTest. Spawn must come first in every fact so the creatures are
 * free before a choice is made. OnCollisionEnter is delivered by Meet or by direct SendMessage
 * calls, each carrying a chosen relative velocity. Each expected time or distance follows from the
 * fields that fact sets, such as danceTime or spawnDelay.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Entry = ElvinixSpecialInteraction.BehaviourEntry;

/// <summary>
/// Tapped creatures of the word game scene: the behaviour choice and the behaviours it starts.
/// </summary>
public class BehaviourTests : WordGameTest
{
	// Spawns creatures with their spawners and lets them fly or walk about until they are free.
	ElvinixControl[] Spawn(params ElvinixTypes[] types)
	{
		// The types are spawned one at a time so that each new creature is the single
		// ElvinixControl that did not exist before its spawner ran; Single throws if a spawner
		// makes none or more than one.
		ElvinixControl[] spawned = types.Select(t =>
		{
			ElvinixControl[] before = Object.FindObjectsOfType<ElvinixControl>();
			scene.spawners[t].SpawnElvinix();
			return Object.FindObjectsOfType<ElvinixControl>().Except(before).Single();
		}).ToArray();
		// Half a second of settling; a fact that needs free creatures then fails on this assertion
		// rather than later at its tap.
		Run(0.5f);
		Assert.All(spawned, c => Assert.False(c.IsBusy));
		return spawned;
	}

	// Behaviours go on the letter child, beside the creature's ElvinixSpecialInteraction.
	static T Add<T>(ElvinixControl c) where T : ElvinixBehaviour
	{
		// This is the same object on which Choice finds the ElvinixSpecialInteraction, so the
		// entries can point at these components.
		return c.ChildTransform.gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Called with no entries, params passes an empty array rather than null. The component is
	/// returned so a caller can set randomizeEntry or read defaultBehaviours.
	/// </summary>
	static ElvinixSpecialInteraction Choice(ElvinixControl c, params Entry[] entries)
	{
		ElvinixSpecialInteraction choice = c.ChildTransform.GetComponent<ElvinixSpecialInteraction>();
		choice.interactionEntries = entries;
		return choice;
	}

	/// <summary>
	/// The defaults give an entry with no letters, chance 1, usable alone and with no define
	/// filters. A null with or without gives a null array, not an array holding null. Entry(null)
	/// gives an entry whose only behaviour slot is empty.
	/// </summary>
	static Entry Entry(ElvinixBehaviour b, string letters = "", float chance = 1, bool alone = true, string with = null, string without = null)
	{
		return new Entry { availableBehaviours = new[] { b }, elvinixInteractionLetters = letters, chance = chance, canDoAlone = alone,
			onlyWithDefines = with == null ? null : new[] { with }, onlyWithoutDefines = without == null ? null : new[] { without } };
	}

	/// <summary>
	/// Read from ElvinixBehaviourControl on the root object, not the letter child; null means
	/// nothing is running.
	/// </summary>
	static ElvinixBehaviour Current(ElvinixControl c)
	{
		return c.GetComponent<ElvinixBehaviourControl>().CurrentBehaviour;
	}

	// No collisions in the stand-in: once the two creatures meet, the test sends each the contact.
	static Vector3 Meet(ElvinixControl a, ElvinixControl b)
	{
		// Steps at 60 Hz until the centres are within 1 unit, capped at 120 steps (2 s). The
		// contact is sent even if they never get that close, so the caller's assertions are what
		// catch a miss.
		for (int i = 0; i < 120 && Vector3.Distance(a.transform.position, b.transform.position) > 1; i++)
		{
			Engine.Step(1f / 60);
		}
		// The velocity of a relative to b; b is sent the negation. It is returned so callers can
		// compare a knocked creature's velocity with relative * 5.
		Vector3 relative = a.GetComponent<Rigidbody>().velocity - b.GetComponent<Rigidbody>().velocity;
		a.SendMessage("OnCollisionEnter", new Collision(b.GetComponent<Collider>(), relative));
		b.SendMessage("OnCollisionEnter", new Collision(a.GetComponent<Collider>(), -relative));
		return relative;
	}

	// A skinned mesh under the creature's letter child, with its material, for the material and colour behaviours.
	static SkinnedMeshRenderer Skin(ElvinixControl c, string material)
	{
		GameObject skin = new GameObject("Skin", typeof(SkinnedMeshRenderer));
		// worldPositionStays false puts the skin at the letter child's local origin.
		skin.transform.SetParent(c.ChildTransform, false);
		SkinnedMeshRenderer renderer = skin.GetComponent<SkinnedMeshRenderer>();
		// The material is named so facts can compare by name, for example "Plain" before a change
		// and "Glow" or "Ice" after it.
		renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = material };
		return renderer;
	}

	[Fact]
	public void ATapStartsTheFirstPossibleEntryWithItsBackgroundAndResetsAtItsEnd()
	{
		// L is spawned so the "L" entry has a partner. The "Z" entry comes first, but no Z
		// creature exists and it cannot be done alone, so the dance is the first possible entry.
		ElvinixControl c = Spawn(ElvinixTypes.C, ElvinixTypes.L)[0];
		ElvinixDanceBehaviour dance = Add<ElvinixDanceBehaviour>(c);
		dance.danceTime = 1;
		dance.backgroundBehaviour = Add<ElvinixCreatePrefabBehavior>(c);
		Choice(c, Entry(Add<ElvinixDanceBehaviour>(c), "Z", alone: false), Entry(dance, "L"));

		Tap(c);
		Assert.Equal(ElvinixStates.Behaviour, c.ElvinixState);
		Assert.Same(dance, Current(c));
		Assert.True(dance.backgroundBehaviour.enabled);

		// 2.1 s is well past danceTime 1. By then the end must clear the current behaviour,
		// disable both the dance and its background, and leave the Behaviour state.
		Run(2.1f);
		Assert.Null(Current(c));
		Assert.False(dance.enabled || dance.backgroundBehaviour.enabled);
		Assert.NotEqual(ElvinixStates.Behaviour, c.ElvinixState);
	}

	// The choice as a tap reaches it (ElvinixControl.Interact); the creature is freed after each.
	[Fact]
	public void TheChoiceFollowsOrderOrWeightLettersAndDefinesAndFallsBackToTheDefaults()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C, ElvinixTypes.L)[0];
		ElvinixDanceBehaviour a = Add<ElvinixDanceBehaviour>(c), b = Add<ElvinixDanceBehaviour>(c);
		ElvinixSpecialInteraction choice = Choice(c);
		ElvinixBehaviour fallback = choice.defaultBehaviours[0].behaviour;
		// Sets the entries and the mode, taps through Interact, and records what started. It then
		// aborts and sets Flying, so each call starts from a free creature.
		System.Func<bool, Entry[], ElvinixBehaviour> chosen = (random, entries) =>
		{
			Choice(c, entries).randomizeEntry = random;
			Assert.True(c.Interact());
			ElvinixBehaviour started = Current(c);
			c.AbortBehaviours();
			c.SetState(ElvinixStates.Flying);
			return started;
		};

		// In order mode, chance 0 does not skip an entry: the unusable "Z" entry is passed over
		// and a is taken ahead of the later b.
		Assert.Same(a, chosen(false, new[] { Entry(b, "Z", alone: false), Entry(a, "L", chance: 0), Entry(b, "L") }));
		// At random, a's weight of 0 means b is the only entry that can win.
		Assert.Same(b, chosen(true, new[] { Entry(a, "L", chance: 0), Entry(b, "L") }));
		Entry both = Entry(a, "LL", alone: false);
		both.requireAllLetters = true;
		// requireAllLetters with "LL" asks for two L partners, and only one was spawned. Entry(b,
		// "Z") may be done alone, so it needs no Z partner.
		Assert.Same(b, chosen(false, new[] { both, Entry(b, "Z") }));
		// Before the define is added, an entry that needs "fed" is skipped; after AddDefine it is
		// taken at 492. At 493 the same define rules out the "without" entry.
		Assert.Same(b, chosen(false, new[] { Entry(a, with: "fed"), Entry(b) }));
		c.AddDefine("fed", true);
		Assert.Same(a, chosen(false, new[] { Entry(a, with: "fed"), Entry(b) }));
		Assert.Same(b, chosen(true, new[] { Entry(a, without: "fed"), Entry(b) }));
		// When no entry can start, both modes fall back to the first default behaviour.
		Assert.Same(fallback, chosen(false, new[] { Entry(a, "Z", alone: false) }));
		Assert.Same(fallback, chosen(true, new[] { Entry(a, "Z", alone: false) }));
		// A picked empty slot triggers nothing: in order the search goes on, at random the tap is refused.
		Assert.Same(fallback, chosen(false, new[] { Entry(null) }));
		// At random, an empty slot refuses the tap instead of falling back.
		Choice(c, Entry(null)).randomizeEntry = true;
		Assert.False(c.Interact());

		choice.defaultBehaviours = new ElvinixSpecialInteraction.DefaultBehaviourEntry[0];
		// With the defaults emptied as well, nothing can start and Interact reports false.
		Assert.False(c.Interact());
	}

	[Fact]
	public void AppleThrowsBallsAtTheHoveringCreatureAndTheLastHitMakesItFall()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		// The Rigidbody lets the ball be found and moved. The tag is the one a creature reacts to,
		// as the bounce fact notes.
		GameObject ball = Engine.MakePrefab(new GameObject("Ball", typeof(Rigidbody), typeof(SphereCollider)));
		ball.tag = "ElvinixBounce";
		ElvinixAppleBehaviour apple = Add<ElvinixAppleBehaviour>(c);
		// Two balls 0.3 s apart, both from this single prefab. With hitLoseControlTreshold 1, the
		// first hit only makes the creature dizzy and the second makes it fall.
		apple.spawnCount = 2;
		apple.spawnDelay = 0.3f;
		apple.ballForce = 20;
		apple.hitLoseControlTreshold = 1;
		apple.ballPrefabs = new[] { ball };
		apple.dizzyObject = new GameObject("Dizzy");
		Choice(c, Entry(apple));

		Tap(c);
		Vector3 hover = c.transform.position;
		float nearest = float.MaxValue;
		// 90 steps are 1.5 s, long enough for both balls to fly. Append(nearest) keeps a running
		// minimum and stops Min from throwing when no ball exists yet.
		for (int i = 0; i < 90; i++)
		{
			Engine.Step(1f / 60);
			// StartsWith matches copies named like "Ball(Clone)".
			nearest = Object.FindObjectsOfType<Rigidbody>().Where(r => r.name.StartsWith("Ball")).Select(r => Vector3.Distance(r.position, hover)).Append(nearest).Min();
		}
		Rigidbody[] balls = Object.FindObjectsOfType<Rigidbody>().Where(r => r.name.StartsWith("Ball")).ToArray();
		Assert.Equal(2, balls.Length);
		// A ball passing within 0.5 of the hover point shows the balls are aimed at the creature.
		Assert.True(nearest < 0.5f, "nearest " + nearest);

		// No collisions in the stand-in: the test sends the hits a ball would make.
		c.SendMessage("OnCollisionEnter", new Collision(balls[0].GetComponent<Collider>(), new Vector3(0, 0, 10)));
		Run(0.5f);
		// After one hit, the dizzy object is shown and gravity stays off, so the creature still
		// hovers.
		Assert.True(apple.dizzyObject.activeSelf);
		Assert.False(c.UseGravity);
		c.SendMessage("OnCollisionEnter", new Collision(balls[1].GetComponent<Collider>(), new Vector3(0, 0, 10)));
		Run(0.5f);
		Assert.True(c.UseGravity);
		// Falling more than 1 unit below the hover point shows gravity acted. The apple is still
		// the current behaviour.
		Assert.True(c.transform.position.y < hover.y - 1, "y " + c.transform.position.y);
		Assert.Same(apple, Current(c));
	}

	[Fact]
	public void BounceHopsOntoItsPartnerAndKnocksItAway()
	{
		ElvinixControl[] both = Spawn(ElvinixTypes.C, ElvinixTypes.K);
		ElvinixControl c = both[0], k = both[1];
		// A creature is knocked only by a collider tagged ElvinixBounce.
		c.tag = "ElvinixBounce";
		ElvinixBounceBehaviour bounce = Add<ElvinixBounceBehaviour>(c);
		bounce.activeTime = 3;
		Choice(c, Entry(bounce, "K", alone: false));

		Tap(c);
		// Jumps 2 to 4 (1 to 2.5 s) land on the partner.
		Run(1.95f);
		Vector3 apart = c.transform.position - k.transform.position;
		// Within 0.3 horizontally and more than 0.5 above means c is standing on k.
		Assert.True(new Vector3(apart.x, 0, apart.z).magnitude < 0.3f && apart.y > 0.5f, "apart " + apart);
		Assert.NotEqual(ElvinixStates.Tossed, k.ElvinixState);
		// By 2.55 s the landing has knocked k into the Tossed state.
		Run(0.6f);
		Assert.Equal(ElvinixStates.Tossed, k.ElvinixState);
		Vector3 knock = k.GetComponent<Rigidbody>().velocity;
		// Only the horizontal part of k's velocity is checked, expected near 15.
		Assert.InRange(new Vector3(knock.x, 0, knock.z).magnitude, 14.5f, 15.5f);
	}

	[Fact]
	public void BiteHuntsAFleeingPartnerAndBitesIt()
	{
		ElvinixControl[] both = Spawn(ElvinixTypes.C, ElvinixTypes.L);
		ElvinixControl c = both[0], l = both[1];
		Mesh bitten = new Mesh();
		// On the partner's "elvinix" object; a bite must swap its mesh to this one, as checked at
		// 599.
		l.ChildTransform.Find("elvinix").gameObject.AddComponent<ChangeMeshHelper>().replaceMesh = bitten;
		ElvinixBiteBehaviour bite = Add<ElvinixBiteBehaviour>(c);
		bite.spawnPrefab = Engine.MakePrefab(new GameObject("Tooth"));
		bite.spawnBoneName = "elvinix";
		bite.meDefineOnBite = "full";
		bite.otherDefineOnBite = "bitten";
		// The catch starts a dance instead of the bite.
		ElvinixDanceBehaviour dance = Add<ElvinixDanceBehaviour>(c);
		dance.danceTime = 1;
		bite.behavioursWhenCloseing = new ElvinixBehaviour[] { dance };
		Choice(c, Entry(bite, "L", alone: false));
		// The partner's only flee area is where it is, so it cannot outrun the hunter.
		GameObject fleeArea = new GameObject("Flee Area", typeof(ElvinixMovementSphere));
		fleeArea.tag = "FleeArea";
		fleeArea.GetComponent<ElvinixMovementSphere>().radius = 0;
		fleeArea.transform.position = l.transform.position;

		// The tap makes the partner flee: its ElvinixRandomFleeBehaviour is enabled and it enters
		// the Behaviour state.
		Tap(c);
		ElvinixRandomFleeBehaviour flee = l.GetComponent<ElvinixRandomFleeBehaviour>();
		Assert.True(flee.enabled);
		Assert.Equal(ElvinixStates.Behaviour, l.ElvinixState);
		// Up to 2 s of steps, stopping as soon as the hunter gains the "full" define.
		for (int i = 0; i < 120 && !c.HasDefine("full"); i++)
		{
			Engine.Step(1f / 60);
		}
		Assert.True(l.HasDefine("bitten"));
		Assert.Same(bitten, l.ChildTransform.Find("elvinix").GetComponent<MeshFilter>().sharedMesh);
		// spawnBoneName "elvinix" puts the tooth copy as the first child of the hunter's bone.
		Assert.Equal("Tooth(Clone)", c.ChildTransform.Find("elvinix").GetChild(0).name);
		// The bite also stops the partner's flee.
		Assert.True(flee.Stop);
		Engine.Step(1f / 60);
		Assert.False(bite.enabled);
		// The dance has replaced the bite, whose end leaves it running.
		Assert.Same(dance, Current(c));
		Assert.Equal(ElvinixStates.Behaviour, c.ElvinixState);
		// UnityEventBase.InvokeAll logs a listener's exception instead of throwing it, so a
		// failure during the bite would surface only in this check.
		Assert.DoesNotContain(Debug.Messages, m => m.Key == LogType.Exception);
	}

	[Fact]
	public void BiteOnGroundWalksToItsPartnerJumpsUpAndBites()
	{
		ElvinixControl[] both = Spawn(ElvinixTypes.K, ElvinixTypes.X);
		ElvinixControl k = both[0], x = both[1];
		Mesh bitten = new Mesh();
		x.ChildTransform.Find("elvinix").gameObject.AddComponent<ChangeMeshHelper>().replaceMesh = bitten;
		ElvinixBiteOnGroundBehaviour bite = Add<ElvinixBiteOnGroundBehaviour>(k);
		// Nothing keeps the partner where it is, so the walk target does not move away.
		bite.otherFleeState = ElvinixHuntOnGroundBehaviour.OtherElvinixState.Nothing;
		bite.meDefineOnBite = "full";
		// It walks on the ground only, not on creatures.
		GameObject.Find("Ground").layer = 9;
		// 1 << 9 is 512, a mask that holds only layer 9.
		bite.groundLayers = 1 << 9;
		Choice(k, Entry(bite, "X", alone: false));

		Tap(k);
		Assert.True(k.GetComponent<ElvinixBehaviourControl>().IsWalkingBehaviour);
		Vector3 from = k.transform.position;
		// top is updated with the partner's height while k is on the ground, so it holds that
		// height when the jump starts.
		float ground = from.y, low = ground, high = ground, top = 0;
		for (float time = 0; time < 4 && !k.HasDefine("full"); time += 1f / 60)
		{
			Engine.Step(1f / 60);
			float y = k.transform.position.y;
			if (bite.IsOnGround)
			{
				// While walking, k must stay within 0.1 of its starting height.
				Assert.InRange(y, ground - 0.1f, ground + 0.1f);
				top = x.transform.position.y;
			}
			low = Mathf.Min(low, y);
			high = Mathf.Max(high, y);
		}
		// It walked, crouched (the curve dips first) and jumped up to the partner's height.
		Assert.True(Vector3.Distance(new Vector3(from.x, 0, from.z), new Vector3(k.transform.position.x, 0, k.transform.position.z)) > 0.5f);
		// Worked example: with ground 0 and top 2, high must pass 1.6, and low must dip below
		// -0.01 for the crouch.
		Assert.True(low < ground - 0.01f && high > ground + 0.8f * (top - ground), low + " " + high + " " + top);
		Assert.Same(bitten, x.ChildTransform.Find("elvinix").GetComponent<MeshFilter>().sharedMesh);
		// It moves back down over as long as it jumped, not in a frame.
		float down = 0;
		// Up to 2 s for the bite to end; at 651 it must have taken over 0.2 s.
		for (; down < 2 && bite.enabled; down += 1f / 60)
		{
			Engine.Step(1f / 60);
		}
		Assert.True(down > 0.2f, "down in " + down);
		Assert.False(bite.enabled);
		Assert.True(k.transform.position.y < ground + 1);
	}

	[Fact]
	public void KnockRunsIntoItsPartnerAndKnocksItOneSidedOrMutually()
	{
		// All four are tagged so any of them can be knocked.
		ElvinixControl[] all = Spawn(ElvinixTypes.C, ElvinixTypes.K, ElvinixTypes.X, ElvinixTypes.E);
		ElvinixControl c = all[0], k = all[1], x = all[2], e = all[3];
		foreach (ElvinixControl creature in all)
		{
			creature.tag = "ElvinixBounce";
		}
		ElvinixKnockBehaviour knock = Add<ElvinixKnockBehaviour>(c);
		Choice(c, Entry(knock, "K", alone: false));
		ElvinixKnockBehaviour mutual = Add<ElvinixKnockBehaviour>(x);
		mutual.knockEachOther = true;
		Choice(x, Entry(mutual, "E", alone: false));

		Tap(c);
		// A one-sided knock: k is tossed with exactly relative * 5, so a relative (2, 0, 0) gives
		// a velocity of (10, 0, 0).
		Vector3 relative = Meet(c, k);
		Assert.Equal(ElvinixStates.Tossed, k.ElvinixState);
		Assert.Equal(relative * 5, k.GetComponent<Rigidbody>().velocity);
		Assert.Same(knock, Current(c));
		// A knock started on the tossed creature is turned down: it does not run, and the creature keeps falling.
		ElvinixKnockBehaviour turnedDown = Add<ElvinixKnockBehaviour>(k);
		// The knock is started by hand on the tossed k, with c as its partner.
		turnedDown.Initialize(k, new[] { c });
		Assert.False(turnedDown.enabled);
		Assert.True(k.UseGravity);
		Assert.Equal(ElvinixStates.Tossed, k.ElvinixState);

		// A knock first taken as partner by a mutual knock (broken off here) knocks one-sidedly when its own
		// creature starts it.
		Tap(x);
		// x's mutual knock placed a knock component on its partner e; it is read here before both
		// are broken off.
		ElvinixKnockBehaviour other = e.ChildTransform.GetComponent<ElvinixKnockBehaviour>();
		x.AbortBehaviours();
		e.AbortBehaviours();
		Choice(e, Entry(other, "C", alone: false));
		// Waits up to 300 steps (5 s) for c and e to be free again.
		for (int i = 0; i < 300 && (c.IsBusy || e.IsBusy); i++)
		{
			Engine.Step(1f / 60);
		}
		Tap(e);
		relative = Meet(e, c);
		// Started by e itself, the knock tosses c one-sidedly with relative * 5, not mutually.
		Assert.Equal(relative * 5, c.GetComponent<Rigidbody>().velocity);
		for (int i = 0; i < 300 && (x.IsBusy || e.IsBusy); i++)
		{
			Engine.Step(1f / 60);
		}

		Tap(x);
		// x's mutual knock makes e run that same component as its partner's part.
		Assert.Same(other, Current(e));
		Meet(x, e);
		Assert.Equal(ElvinixStates.Tossed, x.ElvinixState);
		Assert.Equal(ElvinixStates.Tossed, e.ElvinixState);
		// Both are tossed and both knock components end.
		Assert.False(mutual.enabled || other.enabled);
	}

	[Fact]
	public void FleeRunsFromItsHunterWithinItsSpeedsAndRange()
	{
		ElvinixControl[] both = Spawn(ElvinixTypes.C, ElvinixTypes.L);
		ElvinixControl c = both[0], l = both[1];
		ElvinixHuntBehaviour hunt = Add<ElvinixHuntBehaviour>(c);
		// Flee makes the partner run from the hunter; activeTime 1.5 bounds the whole chase.
		hunt.otherFleeState = ElvinixHuntBehaviour.OtherElvinixState.Flee;
		hunt.activeTime = 1.5f;
		Choice(c, Entry(hunt, "L", alone: false));

		Tap(c);
		ElvinixFleeBehaviour flee = l.GetComponent<ElvinixFleeBehaviour>();
		Assert.Same(flee, Current(l));
		Assert.True(flee.enabled);
		Vector3 start = l.transform.position;
		float fastest = 0;
		for (int i = 0; i < 60; i++)
		{
			Vector3 before = l.transform.position;
			Engine.Step(1f / 60);
			// The per-step distance times 60 is the speed in units per second; it must fall
			// between 5 and 8.
			fastest = Mathf.Max(fastest, Vector3.Distance(before, l.transform.position) * 60);
		}
		Vector3 away = l.transform.position - c.transform.position;
		away.y = 0;
		Assert.InRange(fastest, 5, 8.01f);
		Assert.True(Vector3.Dot(l.transform.position - start, away) > 0);
		// A dot product above 0.98 means l faces within about 11.5 degrees of the direction away
		// from c.
		Assert.True(Vector3.Dot(l.transform.forward, away.normalized) > 0.98f);

		// Pushed beyond MaxRangeAway (50) from where it started, its next step takes it back to that range.
		l.transform.position = start + new Vector3(60, 0, 0);
		Engine.Step(1f / 60);
		Assert.InRange(Vector3.Distance(start, l.transform.position), 49.9f, 50.01f);
		// With the total now past activeTime 1.5, the flee ends and l leaves the Behaviour state.
		Run(0.6f);
		Assert.False(flee.enabled);
		Assert.NotEqual(ElvinixStates.Behaviour, l.ElvinixState);
	}

	[Fact]
	public void TheDancesEquipPropsPutPartnersToSleepChangeMaterialsAndPlayParticles()
	{
		ElvinixControl[] all = Spawn(ElvinixTypes.C, ElvinixTypes.L, ElvinixTypes.E, ElvinixTypes.X);
		ElvinixControl c = all[0], l = all[1], e = all[2], x = all[3];
		// On the root of c, so the lullaby has an ElvinixEquipHelper to put its prop on.
		c.gameObject.AddComponent<ElvinixEquipHelper>();
		ElvinixLullabyBehaviour lullaby = Add<ElvinixLullabyBehaviour>(c);
		lullaby.movementTime = 0.5f;
		lullaby.danceTime = 1;
		lullaby.animBoolParam = "Dance";
		// The hat goes to the slot named "elvinix", where it is looked for as the first child at
		// 779.
		lullaby.equipPrefabs = new[] { new ElvinixEquipHelper.EquipPrefab { slotName = "elvinix", prefab = Engine.MakePrefab(new GameObject("Hat")) } };
		Choice(c, Entry(lullaby, "L", alone: false));
		SkinnedMeshRenderer skin = Skin(e, "Plain");
		ElvinixMaterialDanceBehaviour materialDance = Add<ElvinixMaterialDanceBehaviour>(e);
		materialDance.danceTime = 1;
		materialDance.changeMaterialDelay = 0.2f;
		materialDance.changeMaterialHelper = e.ChildTransform.gameObject.AddComponent<ChangeMaterialHelper>();
		materialDance.changeMaterialHelper.otherMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Glow" } };
		Choice(e, Entry(materialDance));
		ElvinixParticlesBehaviour particles = Add<ElvinixParticlesBehaviour>(x);
		particles.danceTime = 1;
		particles.particleSystem = new GameObject("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		// Stopped first, so isPlaying at 776 shows that the behaviour started it.
		particles.particleSystem.Stop();
		Choice(x, Entry(particles));

		Tap(x);
		Tap(e);
		Tap(c);
		// At 0.5 s each effect is checked: particles playing, the Glow material, the Dance
		// parameter, the hat, and l put to sleep.
		Run(0.5f);
		Assert.True(particles.particleSystem.isPlaying);
		Assert.Equal("Glow", skin.sharedMaterial.name);
		Assert.True(c.ChildTransform.GetComponent<Animator>().GetBool("Dance"));
		Assert.Equal("Hat(Clone)", c.ChildTransform.Find("elvinix").GetChild(0).name);
		Assert.IsType<ElvinixSleepBehaviour>(Current(l));

		// At 2 s everything is undone: particles stopped, the behaviours disabled, Dance cleared
		// and the hat removed.
		Run(1.5f);
		Assert.False(particles.particleSystem.isPlaying || particles.enabled || materialDance.enabled);
		Assert.False(c.ChildTransform.GetComponent<Animator>().GetBool("Dance"));
		Assert.Equal(0, c.ChildTransform.Find("elvinix").childCount);
	}

	[Fact]
	public void FlyGoesToTheScreenCentreWithPartnersOfItsLettersAndBack()
	{
		ElvinixControl[] all = Spawn(ElvinixTypes.C, ElvinixTypes.L, ElvinixTypes.E);
		ElvinixControl c = all[0], l = all[1], e = all[2];
		ElvinixFlyBehaviour fly = Add<ElvinixFlyBehaviour>(c);
		fly.flyType = ElvinixFlyBehaviour.FlyType.AtScreen;
		fly.movementTime = 0.5f;
		fly.flyTime = 0.5f;
		fly.offsetY = 0;
		// The entry's letters are "LE", but otherCharacters lists only L, so L flies along and E
		// stays free.
		fly.otherCharacters = new[] { new ElvinixFlyBehaviour.OtherCharacter { characterName = "L" } };
		Choice(c, Entry(fly, "LE"));

		Tap(c);
		Assert.IsType<ElvinixFlyBehaviour>(Current(l));
		Assert.False(e.IsBusy);
		Ray ray = scene.mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		// The target is 1 unit along the ray through the viewport centre.
		Vector3 centre = ray.origin + ray.direction, start = c.transform.position;
		// It closes in on the centre every frame, also at the end of the fly-out, and hovers there.
		float last = float.MaxValue;
		// 45 steps are 0.75 s. The distance to the centre must never grow by more than 0.001 from
		// one step to the next.
		for (int i = 0; i < 45; i++)
		{
			Engine.Step(1f / 60);
			float distance = Vector3.Distance(c.transform.position, centre);
			Assert.True(distance <= last + 0.001f, i + ": " + distance + " after " + last);
			last = distance;
		}
		Assert.True(last < 0.001f);

		// After 0.8 s more, the fly has ended within 0.5 of where c started.
		Run(0.8f);
		Assert.False(fly.enabled);
		Assert.True(Vector3.Distance(c.transform.position, start) < 0.5f);
	}

	[Fact]
	public void ChangeColorFadesTheMeshColourAndBack()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		SkinnedMeshRenderer skin = Skin(c, "Plain");
		ElvinixChangeColorBehaviour change = Add<ElvinixChangeColorBehaviour>(c);
		change.changeColors = new[] { Color.red };
		change.activeTime = 2;
		change.changeColorTime = 0.5f;
		change.changeBackTime = 0.5f;
		Choice(c, Entry(change));

		Tap(c);
		Run(0.25f);
		// Fading from white (1, 1, 1) toward red (1, 0, 0), green falls from 1 to 0; a quarter
		// second into a 0.5 s fade gives about 0.5.
		Assert.InRange(skin.material.color.g, 0.45f, 0.55f);
		Run(0.75f);
		Assert.Equal(Color.red, skin.material.color);
		Run(0.75f);
		// At 1.75 s this expects the midpoint of a 0.5 s fade back that starts at activeTime 2
		// minus changeBackTime 0.5, which is 1.5 s.
		Assert.InRange(skin.material.color.g, 0.45f, 0.55f);
		Run(0.3f);
		Assert.False(change.enabled);
		// At 2.05 s the change has ended and green is nearly back to 1.
		Assert.True(skin.material.color.g > 0.9f);

		// Cut short mid-fade, it gets its own colour back.
		Tap(c);
		Run(0.25f);
		c.AbortBehaviours();
		Assert.Equal(Color.white, skin.material.color);
	}

	[Fact]
	public void CreatePrefabSpawnsItsPrefabAtAnOffsetAndStartsTheNextBehaviour()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		ElvinixCreatePrefabBehavior create = Add<ElvinixCreatePrefabBehavior>(c);
		create.prefab = Engine.MakePrefab(new GameObject("Egg"));
		// relativeOffset (1, 0, 2) means 1 along the creature's right and 2 along its forward,
		// which is how expected is built.
		create.relativeOffset = new Vector3(1, 0, 2);
		ElvinixDanceBehaviour dance = Add<ElvinixDanceBehaviour>(c);
		dance.danceTime = 1;
		create.nextBehavior = dance;
		Choice(c, Entry(create));

		Tap(c);
		Transform egg = GameObject.Find("Egg(Clone)").transform;
		Vector3 expected = c.transform.position + c.transform.forward * 2 + c.transform.right;
		Assert.True(Vector3.Distance(expected, egg.position) < 0.2f, egg.position + " " + expected);
		Assert.Same(dance, Current(c));
		// The create behaviour stays enabled while its next behaviour runs; at 872 both end
		// together.
		Assert.True(create.enabled);

		Run(2.1f);
		Assert.False(dance.enabled || create.enabled);
	}

	[Fact]
	public void MaterialChangePlaysItsSoundChangesTheMaterialAndChangesItBack()
	{
		ElvinixControl c = Spawn(ElvinixTypes.C)[0];
		SkinnedMeshRenderer skin = Skin(c, "Plain");
		ElvinixMaterialChangeBehavior change = Add<ElvinixMaterialChangeBehavior>(c);
		change.activeTime = 1;
		change.changeAudio = WordGameScene.Clip("freeze", 0.5f);
		change.changeMaterialDelay = 0.2f;
		change.changeBackToOriginal = true;
		change.changeMaterialHelper = c.ChildTransform.gameObject.AddComponent<ChangeMaterialHelper>();
		change.changeMaterialHelper.otherMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Ice" } };
		Choice(c, Entry(change));

		Tap(c);
		// The sound is played through a one-shot audio object whose clip is the change clip.
		Assert.Same(change.changeAudio, GameObject.Find("One shot audio").GetComponent<AudioSource>().clip);
		// 0.3 s is past the 0.2 s changeMaterialDelay.
		Run(0.3f);
		Assert.Equal("Ice", skin.sharedMaterial.name);
		Run(0.8f);
		Assert.False(change.enabled);
		// After activeTime 1 the original material is back; StartsWith allows its name to carry a
		// suffix.
		Assert.StartsWith("Plain", skin.sharedMaterial.name);
	}

	[Fact]
	public void ABehaviourWithAPartnerEndsWhenThePartnerIsHeldOrGone()
	{
		ElvinixControl[] all = Spawn(ElvinixTypes.C, ElvinixTypes.L, ElvinixTypes.X, ElvinixTypes.E);
		ElvinixControl c = all[0], l = all[1], x = all[2], e = all[3];
		// One knock for each pair: c with L and x with E.
		ElvinixKnockBehaviour[] knocks = { Add<ElvinixKnockBehaviour>(c), Add<ElvinixKnockBehaviour>(x) };
		Choice(c, Entry(knocks[0], "L", alone: false));
		Choice(x, Entry(knocks[1], "E", alone: false));
		Tap(c);
		Tap(x);
		Assert.True(knocks[0].enabled && knocks[1].enabled);

		// A press on the partner holds it, which makes it busy.
		Input.SetMousePosition(scene.mainCamera.WorldToScreenPoint(l.transform.position));
		Input.PressMouseButton(0);
		// Destroying e removes x's partner while the press holds c's partner, so both pairs lose
		// their partner in the same run.
		Object.Destroy(e.gameObject);
		// 0.05 s is enough for L to be held and for both knocks to end, leaving no current
		// behaviour on c or x.
		Run(0.05f);
		Assert.Equal(ElvinixStates.Holding, l.ElvinixState);
		Assert.False(knocks[0].enabled || knocks[1].enabled);
		Assert.Null(Current(c));
		Assert.Null(Current(x));
	}
}
