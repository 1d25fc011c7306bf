// The host's part for the word game: builds in code what the scene and its prefabs would hold, with their
// inspector values, blank placeholder art and the shipped word data.
using System.Collections.Generic;
using System.Text;
using Movement.Components;
using UnityEngine;

/// <summary>
/// Build creates the cameras, ground, prefabs, databases, the 26 spawners and the GUI part in
/// order, and keeps references to them.
/// </summary>
public class WordGameScene
{
	// Letters whose creatures walk on the ground; the others fly.
	public const string GroundLetters = "BDGKPT";
	public const int OverlayLayer = 8;

	public Camera mainCamera;
	public Camera overlayCamera;
	public GameObject basePrefab;
	public ElvinixDatabase elvinixDB;
	public WordDatabaseHub wordHub;
	/// <summary>
	/// One spawner per letter, keyed by the same index as the database entries.
	/// </summary>
	public readonly Dictionary<ElvinixTypes, ElvinixSpawner> spawners = new Dictionary<ElvinixTypes, ElvinixSpawner>();
	public GuiPart gui;

	public static WordGameScene Build()
	{
		WordGameScene scene = new WordGameScene();
		// Gives layer 8 a name, so code that looks the layer up by name finds it.
		LayerMask.SetLayerName(OverlayLayer, "NemiesOverlay");

		GameObject cameraRig = new GameObject("Camera Rig");
		cameraRig.transform.position = new Vector3(0, 2, -8);
		GameObject main = new GameObject("Main Camera", typeof(Camera), typeof(TouchCamera));
		main.tag = "MainCamera";
		main.transform.SetParent(cameraRig.transform, false);
		scene.mainCamera = main.GetComponent<Camera>();

		GameObject overlay = new GameObject("Overlay Camera", typeof(Camera), typeof(OverlayCamera));
		scene.overlayCamera = overlay.GetComponent<Camera>();
		// Depth 1 draws after the main camera, which keeps the default of 0.
		scene.overlayCamera.depth = 1;
		// The main camera sits at the rig's local origin, so both cameras are at (0, 2, -8).
		scene.overlayCamera.transform.position = cameraRig.transform.position;

		GameObject ground = new GameObject("Ground", typeof(BoxCollider));
		// A 1-high box centred at y = -0.5 puts the ground's top at y = 0.
		ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		ground.transform.position = new Vector3(0, -0.5f, 0);

		new GameObject("Game Base", typeof(GameBaseInstance));
		new GameObject("Elvinix System", typeof(ElvinixSystemUpdater));

		scene.basePrefab = BuildBasePrefab();
		// The prefabs must exist before their JSON is read, since it points at them by instance
		// ID.
		scene.elvinixDB = LoadAsset<ElvinixDatabase>(DatabaseJson(scene.basePrefab));
		// The shipped word list is loaded from a text resource, and the hub's databases array then
		// refers to that one asset.
		scene.wordHub = LoadAsset<WordDatabaseHub>("{\"databases\":[" + Ref(LoadAsset<WordDatabase>(Resources.Load<TextAsset>("Words/Animals").text)) + "]}");
		ElvinixSystem.UseDatabase(scene.elvinixDB);
		ElvinixSystem.UseDatabase(scene.wordHub);

		for (int i = 0; i < 26; i++)
		{
			// Index i matches DatabaseJson's entry for the letter 'A' + i.
			scene.spawners[(ElvinixTypes)i] = BuildSpawner((ElvinixTypes)i, scene.elvinixDB);
		}

		scene.gui = new GameObject("GUI").AddComponent<GuiPart>();
		// ShowSlots places slots in this transform's space, 2 units in front of the overlay
		// camera.
		scene.gui.slotParent = overlay.transform;
		return scene;
	}

	// As Unity loads an asset: its serialized data first, then Awake and OnEnable (Instantiate gives the
	// copy those after copying the data).
	public static T LoadAsset<T>(string json) where T : ScriptableObject
	{
		T asset = ScriptableObject.CreateInstance<T>();
		// Object fields in the JSON use the {"instanceID":n} form that Ref writes.
		JsonUtility.FromJsonOverwrite(json, asset);
		return Object.Instantiate(asset);
	}

	public static string Ref(Object target)
	{
		// Calling GetInstanceID on a null target throws NullReferenceException.
		return "{\"instanceID\":" + target.GetInstanceID() + "}";
	}

	static GameObject BuildBasePrefab()
	{
		GameObject root = Engine.MakePrefab(new GameObject("Elvinix"));
		// Gravity is off, so flyers hold their height; GroundMover keeps walkers on the ground
		// instead.
		root.AddComponent<Rigidbody>().useGravity = false;
		root.AddComponent<SphereCollider>().radius = 0.5f;
		root.AddComponent<ElvinixControl>();
		root.AddComponent<ElvinixMovement>();
		root.AddComponent<GroundMover>();
		root.AddComponent<DestroyScaleDown>();
		root.AddComponent<ElvinixScaler>();
		root.AddComponent<ElvinixDragger>();
		root.AddComponent<ElvinixBouncer>();
		root.AddComponent<ElvinixHitDetector>();
		root.AddComponent<ElvinixAutoCollector>();
		root.AddComponent<ElvinixSounds>();
		root.AddComponent<ElvinixBehaviourControl>();

		GameObject sound = new GameObject("Sound", typeof(AudioSource), typeof(SoundGroup), typeof(ElvinixSoundController));
		sound.transform.SetParent(root.transform, false);
		ElvinixSoundController controller = sound.GetComponent<ElvinixSoundController>();
		controller.elvinixSpawnSound = Clip("spawn", 0.5f);
		controller.elvinixLoopSound = Clip("loop", 1);
		return root;
	}

	static GameObject BuildLetterPrefab(ElvinixTypes type)
	{
		GameObject letter = Engine.MakePrefab(new GameObject("Letter " + type));
		letter.AddComponent<Animator>();
		GameObject visual = new GameObject("elvinix", typeof(MeshFilter), typeof(MeshRenderer));
		visual.transform.SetParent(letter.transform, false);
		// Points the offset settings at the visual child rather than the letter's root.
		letter.AddComponent<ElvinixOffsetSettings>().offsetTransform = visual.transform;

		ElvinixDanceBehaviour dance = letter.AddComponent<ElvinixDanceBehaviour>();
		dance.danceTime = 2;
		ElvinixSpecialInteraction interaction = letter.AddComponent<ElvinixSpecialInteraction>();
		// A single default behaviour with chance 1: the 2-second dance.
		interaction.defaultBehaviours = new[] { new ElvinixSpecialInteraction.DefaultBehaviourEntry { chance = 1, behaviour = dance } };
		return letter;
	}

	static string DatabaseJson(GameObject basePrefab)
	{
		// One visual prefab shared by all 26 entries.
		GameObject spawnerVisual = Engine.MakePrefab(new GameObject("Spawner Visual"));
		spawnerVisual.AddComponent<ScaleFadeInOut>();
		StringBuilder entries = new StringBuilder();
		for (int i = 0; i < 26; i++)
		{
			char letter = (char)('A' + i);
			// For example, i = 1 gives 'B', which is in GroundLetters, so moveOnGround is true; i
			// = 0 ('A') gives false.
			entries.Append(i > 0 ? "," : "").Append("{\"elvinixType\":").Append(i)
				.Append(",\"elvinixPrefab\":").Append(Ref(BuildLetterPrefab((ElvinixTypes)i)))
				.Append(",\"elvinixSpawnerPrefab\":").Append(Ref(spawnerVisual))
				.Append(",\"moveOnGround\":").Append(GroundLetters.IndexOf(letter) >= 0 ? "true" : "false")
				.Append(",\"filledSprite\":").Append(Ref(new Sprite(letter + " filled")))
				.Append(",\"emptySprite\":").Append(Ref(new Sprite(letter + " empty")))
				.Append(",\"letterSound\":").Append(Ref(Clip(letter.ToString(), 0.5f))).Append("}");
		}
		string digraphs = "{\"digraph\":\"sh\",\"filledSprite\":" + Ref(new Sprite("SH filled")) + ",\"sound\":" + Ref(Clip("sh", 0.5f)) + "},"
			+ "{\"digraph\":\"ng*\",\"filledSprite\":" + Ref(new Sprite("NG filled")) + ",\"sound\":" + Ref(Clip("ng", 0.5f)) + "}";
		return "{\"basePrefab\":" + Ref(basePrefab) + ",\"entries\":[" + entries + "],\"digraphs\":[" + digraphs + "]}";
	}

	// Two rows of spawners in front of the camera, each with a movement area above it.
	static ElvinixSpawner BuildSpawner(ElvinixTypes type, ElvinixDatabase db)
	{
		int i = (int)type;
		// i % 13 - 6 spans -6..6, giving x from -9 to 9; e.g. i = 14 gives x = -7.5, in the back
		// row at z = 10.
		Vector3 position = new Vector3((i % 13 - 6) * 1.5f, 0.5f, i < 13 ? 6 : 10);

		GameObject area = new GameObject("Area " + type, typeof(ElvinixMovementSphere));
		// The area is centred 2 above the spawner and 2 nearer the camera, with a 1.5 radius.
		area.transform.position = position + new Vector3(0, 2, -2);
		area.GetComponent<ElvinixMovementSphere>().radius = 1.5f;

		// Built inactive, so Awake sees the inspector values, as when a scene loads.
		GameObject go = new GameObject("Spawner " + type, typeof(BoxCollider));
		go.SetActive(false);
		go.transform.position = position;
		GameObject origin = new GameObject("SpawnOrigin");
		origin.transform.SetParent(go.transform, false);
		origin.transform.localPosition = new Vector3(0, 1, 0);

		ElvinixSpawner spawner = go.AddComponent<ElvinixSpawner>();
		spawner.elvinixDB = db;
		spawner.elvinixType = type;
		spawner.MovementAreas = new ElvinixMovementArea[] { area.GetComponent<ElvinixMovementSphere>() };
		// Awake runs here, once the type, database and areas above are set.
		go.SetActive(true);
		return spawner;
	}

	public static AudioClip Clip(string name, float seconds)
	{
		// Mono, 44.1 kHz and not streamed; 0.5 s gives 22050 samples.
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}
}
