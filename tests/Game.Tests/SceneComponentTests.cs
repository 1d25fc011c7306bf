/*
 * Scene tests for the game's visual and water components. Each test builds its GameObjects by
 * hand, steps the Engine one frame or more at a time, and then reads back the transforms, meshes,
 * materials, audio and log that result. The abstract base supplies the shared builders: JSON for
 * serialized fields, audio clips, a tagged main camera, parented children and a tolerant vector
 * comparison. On Dispose it also fails the test if any exception was logged. Fields are set either
 * directly or through JsonUtility.FromJsonOverwrite with a string from Json, which fills only the
 * fields named in that string.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builders shared by the two scene component test files.
/// </summary>
public abstract class SceneComponentTest : SceneTest
{
	/// <summary>
	/// One frame at 60 frames per second; each Engine.Step in these tests advances by this much.
	/// </summary>
	protected const float Frame = 1f / 60f;

	// A script that throws is logged by the engine rather than failing the test, so this fails it.
	public override void Dispose()
	{
		// The logged exceptions are copied into an array before base.Dispose resets the engine and
		// deletes the temporary folder. The assertion comes only after that cleanup, so a failing
		// test still cleans up.
		string[] exceptions = Debug.Messages.Where(m => m.Key == LogType.Exception).Select(m => m.Value).ToArray();
		base.Dispose();
		Assert.Empty(exceptions);
	}

	/// <summary>Inspector values as JSON: objects as instance references, strings quoted, numbers invariant.</summary>
	protected static string Json(params (string field, object value)[] fields)
	{
		// Example: Json(("material", m), ("impostorBeyondDistance", 20)) gives
		// {"material":{"instanceID":<m's id>},"impostorBeyondDistance":20}. The invariant culture
		// makes 0.5 print as "0.5" on any machine locale.
		return "{" + string.Join(",", fields.Select(f => "\"" + f.field + "\":" + (f.value is Object
			? "{\"instanceID\":" + ((Object)f.value).GetInstanceID() + "}"
			: f.value is string ? "\"" + f.value + "\"" : string.Format(CultureInfo.InvariantCulture, "{0}", f.value)))) + "}";
	}

	protected static AudioClip Clip(string name, float seconds)
	{
		// A mono, non-streamed clip at 44100 samples per second, so one second is 44100 samples;
		// the cast truncates any fraction of a sample.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	protected static Camera MainCamera(Vector3 position)
	{
		// The MainCamera tag is what Camera.main looks up, so components that need the main camera
		// find this one.
		GameObject camera = new GameObject("camera", typeof(Camera)) { tag = "MainCamera" };
		camera.transform.position = position;
		return camera.GetComponent<Camera>();
	}

	protected static void Near(Vector3 expected, Vector3 actual)
	{
		// Compares the distance between the vectors against 0.001, not each component separately,
		// and puts both vectors in the failure message.
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	protected static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		// With worldPositionStays false, the new child keeps its zero local position and so sits
		// exactly on the parent.
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}

/// <summary>
/// Each test covers one component or a small group of them and checks the objects and values it
/// produces after a few frames.
/// </summary>
public class SceneComponentTests : SceneComponentTest
{
	// A flat skinned mesh whose vertices lie at their UVs, all weighted to bone 0, with two bind poses.
	static Mesh SkinnedMesh(Vector2[] uv, params int[] triangles)
	{
		Mesh mesh = new Mesh();
		// Each vertex takes its UV as its x and y with z at 0.
		mesh.vertices = uv.Select(t => (Vector3)t).ToArray();
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		// Only weight0 is set, so boneIndex0 stays 0 and every vertex follows bone 0 fully.
		mesh.boneWeights = uv.Select(t => new BoneWeight { weight0 = 1f }).ToArray();
		mesh.bindposes = new[] { Matrix4x4.identity, Matrix4x4.identity };
		return mesh;
	}

	[Fact]
	public void FurAndClothesAreBuiltBesideTheBodyWhichLosesTheTrianglesUnderTheClothes()
	{
		GameObject model = new GameObject("model");
		SkinnedMeshRenderer body = Child("body", model).AddComponent<SkinnedMeshRenderer>();
		// The body's bones are hip at index 0 and spine at index 1; the shirt's only bone, also
		// named spine, is expected to be remapped to index 1.
		body.bones = new[] { Child("hip", model).transform, Child("spine", model).transform };
		// Vertex 0 sits at u = 0, where the shirt's mask is black; the second triangle does not touch it.
		body.sharedMesh = SkinnedMesh(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 0.5f) }, 0, 1, 2, 1, 3, 2);

		GameObject shirt = Engine.MakePrefab(new GameObject("shirt"));
		// Clamp makes u = 1 read the last pixel instead of wrapping back to pixel 0, so only
		// vertex 0 samples the black pixel.
		Texture2D mask = new Texture2D(2, 1) { wrapMode = TextureWrapMode.Clamp };
		mask.SetPixel(0, 0, new Color(0, 0, 0, 1));
		// The shirt's subtract map decides which body triangles are hidden under it.
		shirt.AddComponent<EffectCloth>().indicesSubtractMap = mask;
		SkinnedMeshRenderer piece = Child("shirt mesh", shirt).AddComponent<SkinnedMeshRenderer>();
		piece.bones = new[] { Child("spine", shirt).transform };
		piece.sharedMesh = SkinnedMesh(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1) }, 0, 1, 2);

		EffectFur fur = body.gameObject.AddComponent<EffectFur>();
		fur.vertexMap = new Texture2D(2, 2);
		fur.clothingReference = new[] { shirt };
		// One frame is enough for the __body_clothing and __body_fur children to be built beside
		// the body.
		Engine.Step(Frame);

		Mesh clothes = model.transform.Find("__body_clothing").GetComponent<SkinnedMeshRenderer>().sharedMesh;
		Assert.Equal(3, clothes.vertexCount);
		Assert.Equal(1, clothes.boneWeights[0].boneIndex0); // the shirt's "spine" is the body's bone 1
		Assert.Equal("body", body.sharedMesh.name);
		// Triangle 0,1,2 uses vertex 0, which lies under the black pixel, so it is removed;
		// triangle 1,3,2 stays.
		Assert.Equal(new[] { 1, 3, 2 }, body.sharedMesh.triangles);
		Mesh shells = model.transform.Find("__body_fur").GetComponent<SkinnedMeshRenderer>().sharedMesh;
		Assert.Equal(5 * 4, shells.vertexCount); // five shells of the body
		Assert.Equal(5 * 3, shells.triangles.Length); // of the trimmed body
		// Shell alpha rises in steps of 0.2 across the five shells: the first vertex of shell one
		// has 0.2, and vertex 19, the last vertex of shell five, has 1.
		Assert.Equal(0.2f, shells.colors[0].a, 3);
		Assert.Equal(1f, shells.colors[19].a, 3);

		// Emptying the clothing array takes the clothes off and gives the body and the fur back their triangles.
		fur.clothingReference = new GameObject[0];
		// Nothing is called explicitly; the emptied array is picked up on the next frame.
		Engine.Step(Frame);
		Assert.Null(model.transform.Find("__body_clothing"));
		Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, body.sharedMesh.triangles);
		// Five shells of the full body's six indices, 30 in all.
		Assert.Equal(5 * 6, model.transform.Find("__body_fur").GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles.Length);
	}

	[Fact]
	public void BlobShadowProjectorsPointStraightDownUnderTheirObject()
	{
		Material shadowMaterial = new Material(Shader.Find("Projector/Multiply"));
		GameObject creature = new GameObject("creature");
		creature.transform.position = new Vector3(1, 2, 3);
		EffectShadow shadow = creature.AddComponent<EffectShadow>();
		shadow.materialReference = shadowMaterial;
		// A negative size is expected to come out as its magnitude, 0.8, in orthographicSize.
		shadow.shadowSize = -0.8f;
		shadow.positionOffsetY = 0.5f;
		Transform held = Child("held shadow", creature).transform;
		// The held child carries projectorConstrainer, and the second half of the test checks that
		// it keeps pointing down while following the parent's yaw.
		held.gameObject.AddComponent<projectorConstrainer>();
		Engine.Step(Frame);

		Transform offset = creature.transform.Find("__shadowOffset");
		Projector projector = offset.Find("__shadowRotation").GetComponent<Projector>();
		// The offset object sits positionOffsetY above the creature: (1, 2 + 0.5, 3).
		Near(new Vector3(1, 2.5f, 3), offset.position);
		Assert.Same(shadowMaterial, projector.material);
		Assert.True(projector.orthographic);
		Assert.Equal(0.8f, projector.orthographicSize);
		Assert.Equal(1.2f, projector.farClipPlane);

		// A 20 degree tilt about x must not tilt the projector, which is expected to keep pointing
		// straight down.
		creature.transform.rotation = Quaternion.Euler(20, 45, 0);
		Engine.Step(Frame);
		Near(Vector3.down, projector.transform.forward);
		Near(Vector3.down, held.forward);
		Near(new Vector3(1, 2.7f, 3), held.position); // shadowSize 0.7 above the parent
		Near(Quaternion.Euler(0, 45 + 90, 0) * Vector3.forward, held.up); // parent yaw plus offsetYrot
	}

	[Fact]
	public void DistantModelIsReplacedByACameraFacingImpostorAndRestoredCloseUp()
	{
		// The camera sits at the origin and looks along +z.
		Camera camera = MainCamera(Vector3.zero);
		// The tree stands in a forest scaled by 2, its model 1 unit (2 in the world) in front of it.
		GameObject tree = Child("tree", new GameObject("forest"));
		// With scale 2, the tree's local z of 5 puts it at world z 10, and the model one local
		// unit further lands at world z 12.
		tree.transform.parent.localScale = 2 * Vector3.one;
		tree.transform.localPosition = new Vector3(0, 0, 5);
		GameObject model = Child("model", tree);
		model.transform.localPosition = Vector3.forward;
		Mesh box = new Mesh();
		// These vertices span -1 to 1 on every axis. At scale 2 that is ±2 in the world, centred
		// on the model, so the bounding radius is 2 * sqrt(3), about 3.46.
		box.vertices = new[] { -Vector3.one, Vector3.one, Vector3.up };
		box.triangles = new[] { 0, 1, 2 };
		model.AddComponent<MeshFilter>().sharedMesh = box;
		model.AddComponent<MeshRenderer>();
		Impostor impostor = tree.AddComponent<Impostor>();
		// The material and the switch distance are set as serialized fields through JSON. Past 20
		// units the impostor should take over.
		JsonUtility.FromJsonOverwrite(Json(("material", new Material(Shader.Find("Impostor"))), ("impostorBeyondDistance", 20)), impostor);
		// The model is 12 units away, within 20, so it stays visible and the quad stays hidden.
		Engine.Step(Frame);
		GameObject quad = tree.transform.Find("Impostor").gameObject;
		Assert.True(model.activeSelf);
		Assert.False(quad.activeSelf);

		// At z -30 the camera is 42 units from the model, beyond the 20-unit switch distance.
		camera.transform.position = new Vector3(0, 0, -30);
		Engine.Step(Frame);
		Assert.False(model.activeSelf);
		// While the model is replaced, its layer is expected to be 31; once it is restored close
		// up, it is back at 0.
		Assert.Equal(31, model.layer);
		Assert.True(quad.activeSelf);
		Assert.IsType<RenderTexture>(quad.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
		// The quad's forward is +z, the direction from the camera to the model.
		Near(Vector3.forward, quad.transform.forward);
		Near(new Vector3(0, 0, 12), quad.transform.position); // on the model's centre
		Assert.InRange(quad.transform.lossyScale.x, 3.46f, 3.5f); // just over the bounding radius, 4 * sqrt(3) / 2

		// At z 5 the camera is 7 units from the model, so the real model comes back.
		camera.transform.position = new Vector3(0, 0, 5);
		Engine.Step(Frame);
		Assert.True(model.activeSelf);
		Assert.Equal(0, model.layer);
		Assert.False(quad.activeSelf);
	}

	[Fact]
	public void TrackMeshGrowsAQuadBehindEveryTwoSegmentsMoved()
	{
		GameObject truck = new GameObject("truck");
		truck.AddComponent<TrackRenderer>();
		// A first frame with the truck at the origin gives the track its starting point.
		Engine.Step(Frame);
		// 1.05 units along x: ten segments of 0.1, so twenty edge vertices in five quads.
		for (int i = 1; i <= 21; i++)
		{
			truck.transform.position = new Vector3(0.05f * i, 0, 0);
			Engine.Step(Frame);
		}

		// The mesh is found by name among all loaded meshes, and Single fails if none or more than
		// one has that name.
		Mesh track = Resources.FindObjectsOfTypeAll(typeof(Mesh)).Cast<Mesh>().Single(m => m.name == "truck-track");
		// The first quad takes 6 indices and each of the other four takes 12, its own two
		// triangles plus two bridging ones: 6 + 48 = 54.
		Assert.Equal(6 + 4 * 12, track.triangles.Length); // each quad after the first is bridged to the one before
		// Vertices 18 and 19 are the last edge pair at x = 1, placed at z ±0.25 on either side of
		// the path, so the track is 0.5 wide.
		Near(new Vector3(1, 0, -0.25f), track.vertices[18]);
		Near(new Vector3(1, 0, 0.25f), track.vertices[19]);
		// At x = 1 with a width of 0.5, V is 1 / 0.5 = 2.
		Assert.Equal(2f, track.uv[19].y, 3); // V counts track widths travelled
	}

	[Fact]
	public void SmallVisualComponentsFaceBlinkAnimatePulseAndSetRenderState()
	{
		Camera camera = MainCamera(Vector3.zero);
		camera.transform.rotation = Quaternion.Euler(10, 30, 0);
		camera.gameObject.AddComponent<CameraDept>();
		GameObject sign = new GameObject("sign");
		sign.AddComponent<FaceCamera>();

		Material open = new Material(Shader.Find("Eyes")), closed = new Material(Shader.Find("Eyes"));
		MeshRenderer eyes = new GameObject("eyes").AddComponent<MeshRenderer>();
		eyes.sharedMaterials = new[] { new Material(Shader.Find("Skin")), open };
		CharacterBlinking blinking = eyes.gameObject.AddComponent<CharacterBlinking>();
		blinking.eyeRenderer = eyes;
		blinking.eyeMaterialIndex = 1;
		blinking.closedEyesMaterial = closed;
		// Equal minimum and maximum make the blink interval exactly 0.5 s, so no random draw
		// changes the timing.
		blinking.timeBetweenBlinkMin = blinking.timeBetweenBlinkMax = 0.5f;

		GameObject creature = new GameObject("creature");
		Animator animator = Child("model", creature).AddComponent<Animator>();
		AnimatorStartOffset startOffset = creature.AddComponent<AnimatorStartOffset>();
		// As with the blink, equal bounds pin the start offset to 0.3.
		startOffset.offsetMin = startOffset.offsetMax = 0.3f;

		ParticleSystem sparks = new GameObject("sparks").AddComponent<ParticleSystem>();
		sparks.gameObject.AddComponent<ParticleSortingLayer>();

		Image icon = new GameObject("icon").AddComponent<Image>();
		PulsateNotificationIcon pulse = icon.gameObject.AddComponent<PulsateNotificationIcon>();
		// iconImage is set through JSON as an instance reference.
		JsonUtility.FromJsonOverwrite(Json(("iconImage", icon)), pulse);

		Run(0.4f);
		// The sign is expected to face back at the camera, with its forward opposite the camera's
		// forward and its up equal to the camera's up.
		Near(-camera.transform.forward, sign.transform.forward);
		Near(camera.transform.up, sign.transform.up);
		Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
		Assert.Equal("idle", animator.playedStateName);
		Assert.Equal(0.3f, animator.playedStateNormalizedTime);
		Assert.Equal("Particles", sparks.GetComponent<Renderer>().sortingLayerName);
		Assert.Equal(1, sparks.GetComponent<Renderer>().sortingOrder);
		// Alpha swings between 0.4 and 0.7 with cos(Time.time): cos = 1 gives Lerp(0.4, 0.7, 1) =
		// 0.7, and cos = -1 gives 0.4.
		Assert.Equal(Mathf.Lerp(0.4f, 0.7f, (Mathf.Cos(Time.time) + 1f) / 2f), icon.color.a, 4);
		Assert.Same(open, eyes.sharedMaterials[1]);
		// By 0.6 s the 0.5 s interval has passed, so the closed-eye material is in place.
		Run(0.2f); // the first blink comes after 0.5 s
		Assert.Same(closed, eyes.sharedMaterials[1]);
		Run(0.2f); // and lasts blinkTime, 0.2 s
		Assert.Same(open, eyes.sharedMaterials[1]);
	}

	static void Lake()
	{
		GameObject lake = new GameObject("lake");
		// The lake is recognised through the Water layer.
		lake.layer = LayerMask.NameToLayer("Water");
		lake.transform.position = new Vector3(0, -1, 0);
		lake.AddComponent<BoxCollider>().size = new Vector3(20, 2, 20); // the surface is at y = 0
	}

	[Fact]
	public void UnitFallingIntoWaterSplashesOnceAtTheWaterLevelWithAVolumeForItsSpeed()
	{
		Lake();
		GameObject splash = Engine.MakePrefab(new GameObject("splash"));
		AudioClip plop = Clip("plop", 1f);
		GameObject unit = new GameObject("unit");
		unit.transform.position = new Vector3(2, 3, 1);
		UnitWaterEvents water = unit.AddComponent<UnitWaterEvents>();
		water.waterSplashSounds = new[] { plop };
		water.waterSplashPrefab = splash;
		water.waterSplashVolume = 0.8f;

		// Down 0.1 a frame, 6 units/s: it touches the water (checkRadius 0.7) at y = 0.7 and sinks on to y = -1.
		for (int i = 0; i < 40; i++)
		{
			// The frame runs before each move, so every frame sees the position from the previous
			// move.
			Engine.Step(Frame);
			unit.transform.position += Vector3.down * 0.1f;
		}

		// Single means exactly one splash, even though the unit stays in the water for the frames
		// after it enters.
		AudioSource sound = Object.FindObjectsOfType<AudioSource>().Single();
		Assert.Equal("One shot audio", sound.name);
		Assert.Same(plop, sound.clip);
		// A speed of 0.1 per 1/60 s is 6 units/s, so 6 / 15 * 0.8 = 0.32, which implies
		// maximumIncomingVelocity is 15.
		Assert.Equal(6f / 15f * 0.8f, sound.volume, 3); // speed over maximumIncomingVelocity, times waterSplashVolume
		// The splash sits at the unit's x and z but at the water surface, y = 0, not at the unit's
		// own height.
		Near(new Vector3(2, 0, 1), sound.transform.position);
		Transform spawned = GameObject.Find("splash(Clone)").transform;
		Near(new Vector3(2, 0, 1), spawned.position);
	}

	[Fact]
	public void FrameRateDisplaySetsTheTargetAndShowsSlowFramesInRed()
	{
		// Starting at -1 shows that the component itself sets the target.
		Application.targetFrameRate = -1;
		new GameObject("debug").AddComponent<CalmDebug>();
		Run(1f);
		Assert.Equal(119, Application.targetFrameRate);
		// After 1 s of 1/60 s frames the label reads 60 FPS in black.
		Assert.Equal("60 FPS", GUI.LastLabelText);
		Assert.Equal(new Color(0, 0, 0, 1), GUI.LastLabelStyle.normal.textColor);

		// Frames of 1/30 s halve the rate, and the label turns red.
		Engine.Run(2f, 1f / 30f);
		Assert.Equal("30 FPS", GUI.LastLabelText);
		Assert.Equal(new Color(0.9f, 0, 0, 1), GUI.LastLabelStyle.normal.textColor);
	}

	[Fact]
	public void UnitStartingInWaterSplashesOnlyWhenItComesBackInAndNeverLouderThanWaterSplashVolume()
	{
		Lake();
		GameObject unit = new GameObject("unit");
		// The unit starts at y -0.5, inside the lake's box.
		unit.transform.position = new Vector3(0, -0.5f, 0);
		UnitWaterEvents water = unit.AddComponent<UnitWaterEvents>();
		water.waterSplashSounds = new[] { Clip("plop", 1f) };
		water.waterSplashVolume = 0.5f;
		Run(0.1f);
		// Leaving the water for y 3 must not splash.
		unit.transform.position = new Vector3(0, 3, 0);
		Engine.Step(Frame);
		Assert.Empty(Object.FindObjectsOfType<AudioSource>());

		unit.transform.position = Vector3.zero; // 180 units/s, far over maximumIncomingVelocity
		Engine.Step(Frame);
		// The speed ratio is far above 1, yet the volume is expected to stop at waterSplashVolume,
		// 0.5.
		Assert.Equal(0.5f, Object.FindObjectsOfType<AudioSource>().Single().volume, 3);
	}

	[Fact]
	public void ImpostorWithoutAMaterialOrOnAnIgnoredPlatformRemovesItselfAndLeavesTheModel()
	{
		Impostor unset = new GameObject("unset").AddComponent<Impostor>();
		Impostor ignored = new GameObject("ignored").AddComponent<Impostor>();
		JsonUtility.FromJsonOverwrite(Json(("material", new Material(Shader.Find("Impostor")))), ignored);
		// FromJsonOverwrite changes only the named fields, so the material from the previous line
		// stays and the current platform joins ignorePlatforms.
		JsonUtility.FromJsonOverwrite("{\"ignorePlatforms\":[" + (int)Application.platform + "]}", ignored);
		Engine.Step(Frame);
		Assert.True(Logged(LogType.Error, "The material has not been set for impostor!"));
		// Unity's == null is true for destroyed objects, so this checks that both components
		// removed themselves.
		Assert.True(unset == null && ignored == null);
		// The ignored impostor is expected to leave no Impostor quad child behind.
		Assert.Equal(0, GameObject.Find("ignored").transform.childCount);
	}
}
