/*
 * Builds the word game scene fresh for each test and spawns creatures through its spawners. It
 * then checks how they move within their areas, how throws and hits toss them and how they reset,
 * how despawning removes them, how timed defines expire, and how camera shakes stack. BuildScene
 * clears every earlier creature first, so lookups by type find only this test's creatures. Time is
 * advanced in 1/60 s frames; the asserts' thresholds follow from the durations set in each test.
 */
using System.Linq;
using CalmScript;
using UnityEngine;
using Xunit;

/// <summary>
/// Creatures spawned by the word game scene's spawners, moving, thrown, hit, despawned and given timed
/// defines, and the camera shake the game's graph nodes run.
/// </summary>
public class CreatureTests : SceneTest
{
	const float Frame = 1f / 60;

	static WordGameScene BuildScene()
	{
		// Clearing earlier creatures keeps Single in Spawn from seeing a leftover of the same
		// letter.
		ElvinixSystem.CleanUp(true);
		WordGameScene scene = WordGameScene.Build();
		Engine.Step(Frame);
		return scene;
	}

	// Spawns a creature of the letter with its spawner and runs the frames that start it.
	static ElvinixControl Spawn(WordGameScene scene, ElvinixTypes type, float seconds)
	{
		scene.spawners[type].SpawnElvinix();
		// Single throws if the letter has no creature or has more than one.
		ElvinixControl creature = Object.FindObjectsOfType<ElvinixControl>().Single(c => c.ElvinixType == type);
		Run(seconds);
		return creature;
	}

	static Vector3 AreaCentre(WordGameScene scene, ElvinixTypes type)
	{
		return scene.spawners[type].MovementAreas[0].transform.position;
	}

	static Vector3 Flat(Vector3 v)
	{
		return new Vector3(v.x, 0, v.z);
	}

	// Steps frames while the creature stays in the state, at most for the given time.
	static void RunWhile(ElvinixControl creature, ElvinixStates state, float seconds)
	{
		// The time is summed per frame, so the loop stops at the first frame on which the state
		// differs or the time is used up.
		for (float t = 0; t < seconds && creature.ElvinixState == state; t += Frame)
		{
			Engine.Step(Frame);
		}
	}

	[Fact]
	public void CreaturesFlyOrWalkInsideTheirAreaAndTheirLooksFollowTheState()
	{
		WordGameScene scene = BuildScene();
		ElvinixControl flyer = Spawn(scene, ElvinixTypes.C, 0);
		char walkerLetter = WordGameScene.GroundLetters[0];
		// Letters map to the enum by their distance from 'A': 'A' is 0.
		ElvinixControl walker = Spawn(scene, (ElvinixTypes)(walkerLetter - 'A'), Frame);
		AudioSource sound = flyer.transform.Find("Sound").GetComponent<AudioSource>();
		Assert.True(sound.isPlaying);
		Assert.Equal("spawn", sound.clip.name);

		Vector3 flyCentre = AreaCentre(scene, flyer.ElvinixType), walkCentre = AreaCentre(scene, walker.ElvinixType);
		float farthest = 0, highest = 0, path = 0;
		for (int i = 0; i < 240; i++)
		{
			Vector3 before = flyer.transform.position;
			Engine.Step(Frame);
			path += (flyer.transform.position - before).magnitude;
			// Nine frames after the walker's spawn frame, its spawn sound has played past 0.1 s.
			if (i == 8)
			{
				float played = walker.transform.Find("Sound").GetComponent<AudioSource>().time;
				Assert.True(played > 0.1f, "spawn sound at " + played); // plays on through its fade-in
			}
			highest = Mathf.Max(highest, Mathf.Abs(walker.transform.position.y));
			// Distances only count from frame 120 (2 s), once both have settled into their areas.
			if (i >= 120)
			{
				farthest = Mathf.Max(farthest, (flyer.transform.position - flyCentre).magnitude, Flat(walker.transform.position - walkCentre).magnitude);
			}
		}

		Assert.Equal(ElvinixStates.Flying, flyer.ElvinixState);
		Assert.Equal(ElvinixStates.Walking, walker.ElvinixState);
		Assert.True(path > 2, "flyer path " + path);
		Assert.True(farthest < 1.5f + 0.5f, "farthest from the area centre " + farthest);
		Assert.True(highest < 0.001f, "walker height " + highest);

		// Animator, Offset, Scaler and Rotator.
		Assert.True(walker.ChildTransform.GetComponent<Animator>().GetBool("WalkOnGround"));
		Assert.False(flyer.ChildTransform.GetComponent<Animator>().GetBool("WalkOnGround"));
		// A walker's mesh is raised 1 unit and its collider centre by 0.5, while the flyer has no
		// offset.
		Assert.Equal(1, walker.ChildTransform.Find("elvinix").localPosition.y, 3);
		Assert.Equal(0.5f, ((SphereCollider)walker.GetComponent<Collider>()).center.y, 3);
		Assert.Equal(0, flyer.ChildTransform.Find("elvinix").localPosition.y, 3);
		Assert.Equal(Vector3.one, flyer.ChildTransform.localScale);
		Vector3 toCamera = (scene.mainCamera.transform.position - flyer.transform.position).normalized;
		Assert.True(Vector3.Dot(flyer.transform.forward, toCamera) > 0.9f);
		Assert.False(sound.isPlaying);

		// A letter without offset settings has no offsets, and its collider gets its own radius back after being bounced on.
		Object.DestroyImmediate(scene.elvinixDB.GetElvinixPrefab(ElvinixTypes.D).GetComponent<ElvinixOffsetSettings>());
		ElvinixControl plain = Spawn(scene, ElvinixTypes.D, 1);
		// Turning the bounce override on and then off again must restore the 0.5 radius.
		plain.GetComponent<ElvinixOffset>().OverrideBounceOnCollision(true);
		plain.GetComponent<ElvinixOffset>().OverrideBounceOnCollision(false);
		Assert.Equal(0.5f, ((SphereCollider)plain.GetComponent<Collider>()).radius);
		Assert.Equal(0, plain.ChildTransform.Find("elvinix").localPosition.y, 3);
		Assert.False(Logged(LogType.Exception, ""));
	}

	[Fact]
	public void ThrownCreatureIsCappedKeptInViewAndResetToWhereItWasFree()
	{
		WordGameScene scene = BuildScene();
		ElvinixControl walker = Spawn(scene, (ElvinixTypes)(WordGameScene.GroundLetters[0] - 'A'), 1);
		Rigidbody body = walker.GetComponent<Rigidbody>();
		Vector3 home = walker.transform.position;

		// As the Dragger throws it.
		walker.SetState(ElvinixStates.Tossed);
		body.velocity = new Vector3(100, 20, 0);
		Assert.True(body.useGravity);
		Assert.Equal(RigidbodyConstraints.None, body.constraints);
		float fastest = 0, rightmost = 0;
		for (float t = 0; t < 6 && walker.ElvinixState == ElvinixStates.Tossed; t += Frame)
		{
			Engine.Step(Frame);
			fastest = Mathf.Max(fastest, body.velocity.magnitude);
			rightmost = Mathf.Max(rightmost, scene.mainCamera.WorldToViewportPoint(body.position).x);
		}
		// A launch at about 102 units/s is held to at most 40.
		Assert.True(fastest <= 40.001f, "speed " + fastest);
		// Viewport x stays below 1.1, just past the right edge of the view.
		Assert.True(rightmost < 1.1f, "viewport x " + rightmost);
		Assert.True(body.position.x < 12, "not back in view: " + body.position);

		Assert.Equal(ElvinixStates.Reseting, walker.ElvinixState);
		Assert.False(body.useGravity);
		Assert.Equal(RigidbodyConstraints.FreezeRotation, body.constraints);
		RunWhile(walker, ElvinixStates.Reseting, 10);
		Assert.Equal(ElvinixStates.Walking, walker.ElvinixState);
		// It ends up walking within 2.05 units of where it walked before the throw.
		Assert.True((walker.transform.position - home).magnitude <= 2.05f, "home " + home + ", now " + walker.transform.position);
	}

	[Fact]
	public void OnlyAHardHitOnABounceColliderTossesTheCreature()
	{
		WordGameScene scene = BuildScene();
		ElvinixControl flyer = Spawn(scene, ElvinixTypes.C, 1);
		Collider wall = new GameObject("Wall", typeof(BoxCollider)).GetComponent<Collider>();

		// An untagged wall doesn't toss however hard it hits.
		flyer.gameObject.SendMessage("OnCollisionEnter", new Collision(wall, new Vector3(0, 0, -10)));
		Assert.Equal(ElvinixStates.Flying, flyer.ElvinixState);
		wall.tag = "ElvinixBounce";
		// A tagged wall hit at 4 units/s is too soft.
		flyer.gameObject.SendMessage("OnCollisionEnter", new Collision(wall, new Vector3(0, 0, -4)));
		Assert.Equal(ElvinixStates.Flying, flyer.ElvinixState);

		// A tagged hit at about 10.4 units/s tosses it, and the collision's vector becomes the
		// body's velocity.
		flyer.gameObject.SendMessage("OnCollisionEnter", new Collision(wall, new Vector3(0, 3, -10)));
		Assert.Equal(ElvinixStates.Tossed, flyer.ElvinixState);
		Assert.Equal(new Vector3(0, 3, -10), flyer.GetComponent<Rigidbody>().velocity);
		Assert.True(flyer.ChildTransform.GetComponent<Animator>().GetBool("IsTossed"));
	}

	[Fact]
	public void DespawnShrinksTheCreatureToItsEndAndRemovesIt()
	{
		WordGameScene scene = BuildScene();
		ElvinixControl flyer = Spawn(scene, ElvinixTypes.C, 1.5f);
		Assert.Contains(ElvinixSystem.FindNemies("C", true), c => ReferenceEquals(c, flyer));
		Vector3 start = flyer.transform.position, end = new Vector3(0, 3, 0);

		flyer.Despawn(false, end);
		Assert.Equal(ElvinixStates.Despawning, flyer.ElvinixState);
		Run(0.25f);
		float scale = flyer.ChildTransform.localScale.x;
		// Halfway through, the scale has shrunk but not gone.
		Assert.True(scale > 0.2f && scale < 0.8f, "scale " + scale);
		Assert.True((flyer.transform.position - end).magnitude < (start - end).magnitude * 0.8f);

		Run(0.3f);
		// Unity's overloaded == makes a destroyed object equal null.
		Assert.True(flyer == null);
		// ReferenceEquals is needed here, since the destroyed creature would compare equal to
		// null.
		Assert.DoesNotContain(ElvinixSystem.FindNemies("C", true), c => ReferenceEquals(c, flyer));
	}

	[Fact]
	public void TimedDefineIsRemovedAfterItsLongestTime()
	{
		WordGameScene scene = BuildScene();
		ElvinixControl flyer = Spawn(scene, ElvinixTypes.C, Frame);

		flyer.AddDefine("sleepy", true, 1);
		Run(0.5f);
		// A second add of the same define leaves a single remover, which now uses the longer time.
		flyer.AddDefine("sleepy", true, 2);
		Assert.Single(flyer.GetComponents<RemoveElvinixDefine>());
		Run(1);
		Assert.True(flyer.HasDefine("sleepy"));
		// Gone by 2.6 s, after the 0.5 + 2 s of the second add; it was still there at 1.5 s, past
		// the first add's 1 s.
		Run(1.1f);
		Assert.False(flyer.HasDefine("sleepy"));
		Assert.Empty(flyer.GetComponents<RemoveElvinixDefine>());
	}

	static CameraShake ShakeNode(float time, float intensity)
	{
		CameraShake node = new CameraShake();
		node.SetInput("time", time);
		node.SetInput("frequency", new Vector2(4, 5));
		node.SetInput("intensity", intensity);
		return node;
	}

	// The largest camera offset over the time.
	static float Shake(Transform camera, float seconds)
	{
		float largest = 0;
		for (float t = 0; t < seconds; t += Frame)
		{
			Engine.Step(Frame);
			// The camera's local offset from rest is the size of the shake.
			largest = Mathf.Max(largest, camera.localPosition.magnitude);
		}
		return largest;
	}

	[Fact]
	public void StackedCameraShakesStopByIdAndSettleBack()
	{
		WordGameScene scene = BuildScene();
		Transform camera = scene.mainCamera.transform;
		Script script = new Script();
		new GameObject("Graph").AddComponent<ScriptHolder>().Script = script;
		// A strong 0.5 s shake and a weak 1.5 s shake run together.
		CameraShake strong = ShakeNode(0.5f, 1), weak = ShakeNode(1.5f, 0.05f);
		script.Run(strong);
		script.Run(weak);

		Assert.True(Shake(camera, 0.5f) > 0.1f);
		// By 1.1 s the strong shake has ended while the weak one still runs.
		Shake(camera, 0.6f);
		Assert.True(strong.IsDone);
		Assert.False(weak.IsDone);
		// Between 1.1 s and 1.4 s only the weak shake moves the camera, by less than 0.08.
		float weakShake = Shake(camera, 0.3f);
		Assert.True(weakShake > 0 && weakShake < 0.08f, "weak shake " + weakShake);

		// By 2.2 s both shakes are done, the camera is back at rest and the shake component is
		// switched off.
		Shake(camera, 0.8f);
		Assert.True(weak.IsDone);
		Assert.Equal(Vector3.zero, camera.localPosition);
		Assert.False(camera.GetComponent<ElvinixCameraShake>().enabled);
		// The ids of stopped shakes are handed out again.
		Assert.Equal(1, ElvinixCameraShake.EnableShake(Vector2.one, 1));
	}
}
