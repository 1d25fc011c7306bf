/*
 * Runs a word-spelling prompt in two stages. First a narrator subtitle comes from a word database;
 * when the GUI reports the subtitle done, the prompt word is loaded, a spawner is activated for
 * each distinct letter, and letters are pinged in a repeating cycle until each slot is filled by
 * dropping a creature of the matching type on it. Messages to and from the GUI go through one
 * named script channel: outgoing ones via BroadcastChannel, incoming ones via ChannelListener,
 * which forwards them to the static handlers. Shared state lives in static fields: per-letter bool
 * arrays sized to the prompting word, the queue of letter types still to spawn, and the map of
 * active spawners per type. Update, given the frame's delta time, drives pinging and
 * auto-collection, and CleanUp resets the prompt and despawns creatures. Letters map to
 * ElvinixTypes by alphabet position, 'A' to 0 through 'Z' to 25.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// All state is static, and the static constructor subscribes the listener to incoming channel
/// messages the first time the class is used.
/// </summary>
public static class ElvinixSystem
{
    //=========================================================
	private class SpawnerGroup
    {
        /// <summary>
        /// Read only when building the warning messages in GetBestSpawner.
        /// </summary>
        readonly ElvinixTypes elvinixType; // for debug
        /// <summary>
        /// Holds every registered spawner of this type, active or not, without duplicates because
        /// Register checks first.
        /// </summary>
        readonly List<ElvinixSpawner> spawners;

        public SpawnerGroup(ElvinixTypes elvinixType)
        {
            this.elvinixType = elvinixType;
            this.spawners = new List<ElvinixSpawner>();
        }

        /// <summary>
        /// A spawner registered twice is stored once, so it is ranked only once in GetBestSpawner.
        /// </summary>
        public void Register(ElvinixSpawner spawner)
        {
            if (!spawners.Contains(spawner))
                spawners.Add(spawner);
        }

        public void Unregister(ElvinixSpawner spawner)
        {
            spawners.Remove(spawner);
        }

        /// <summary>
        /// With two or more spawners, each one is scored against the main camera, the score is
        /// written to its PriorityValue, and the highest scorer is returned. A single spawner is
        /// returned without scoring. With none, a warning is logged and null is returned, so
        /// callers must check the result.
        /// </summary>
        public ElvinixSpawner GetBestSpawner()
        {
            if (spawners.Count > 1)
            {
                const float maxDistanceScore = 5.0f;

                // Bit mask for the layer named "Default", so only colliders on that layer can
                // block the line-of-sight raycast.
                int defaultLayerMask = 1 << LayerMask.NameToLayer("Default");

                Camera mainCamera = Camera.main;
                Matrix4x4 worldToCameraMatrix = mainCamera.worldToCameraMatrix;
                Vector3 cameraPosition = mainCamera.transform.position;
                Quaternion cameraRotation = mainCamera.transform.rotation;
                Vector3 cameraForward = cameraRotation * Vector3.forward;
                // Projection times world-to-camera gives the frustum planes in world space, which
                // the AABB test below needs.
                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera.projectionMatrix * worldToCameraMatrix);

                for (int i = 0; i < spawners.Count; i++)
                {
                    ElvinixSpawner spawner = spawners[i];
                    Vector3 spawnerPosition = spawner.transform.position;
                    Vector3 cameraRay = spawnerPosition - cameraPosition;
                    float distance = cameraRay.magnitude;
                    // Dividing by the length makes the ray a unit vector, so the dot product below
                    // is the cosine of the angle off the camera's forward axis.
                    cameraRay /= distance;

                    Bounds bounds;
                    // Bounds come from the spawner's own Collider, else from the first Renderer in
                    // its children, else from a unit cube at its position; they are used only for
                    // the frustum test.
                    if (spawner.GetComponent<Collider>() != null)
                        bounds = spawner.GetComponent<Collider>().bounds;
                    else
                    {
                        Renderer renderer = spawner.GetComponentInChildren<Renderer>();
                        if (renderer != null)
                            bounds = renderer.bounds;
                        else
                            bounds = new Bounds(spawnerPosition, Vector3.one);
                    }

                    // The raycast stops 5 units short of the spawner, so geometry in those last 5
                    // units is not treated as blocking. The same shortened value feeds the
                    // distance bonus. Example: a spawner 12 units away gives 7; one 3 units away
                    // is clamped to 0.5.
                    distance = Mathf.Max(distance - maxDistanceScore, 0.5f);

                    RaycastHit raycastHit;
                    // hasClearView is true when the shortened ray hits nothing on the Default layer,
                    // so a clear line of sight is what earns the 100 points.
                    bool hasClearView = !Physics.Raycast(cameraPosition, cameraRay, out raycastHit, distance, defaultLayerMask);

                    bool isVisible = GeometryUtility.TestPlanesAABB(planes, bounds);

                    // Ranges from -1 (behind the camera) to 1 (straight ahead), so it adds between
                    // -100 and 100 points below.
                    float score = Vector3.Dot(cameraRay, cameraForward);

                    float choiceValue = 0.0f;

                    if (hasClearView)
                        choiceValue += 100.0f;

                    if (isVisible)
                        choiceValue += 50.0f;

                    choiceValue += score * 100.0f;

                    // Closeness bonus of 40 at distance 0, falling linearly to 0 at 50 and beyond.
                    // Worked example: clear view 100, visible 50, straight ahead 100, shortened
                    // distance 7 gives 40*(43/50)=34.4, for a total of 284.4.
                    choiceValue += 40.0f * Mathf.Clamp01((50.0f - distance) / 50.0f);

                    spawner.PriorityValue = choiceValue;
                }

                ElvinixSpawner bestSpawner = null;
                
                float greatestScore = -1.0f;

                for (int i = 0; i < spawners.Count; i++)
                {
                    // The null check accepts the first spawner whatever its score, and only a
                    // strictly greater score replaces it, so a tie goes to the spawner registered
                    // earliest.
                    if (bestSpawner == null || spawners[i].PriorityValue > greatestScore)
                    {
                        bestSpawner = spawners[i];
                        greatestScore = spawners[i].PriorityValue;
                    }
                }

                if (bestSpawner == null)
                {
                    Debug.LogWarning("Unable to find any elvinix spawner object for elvinix '"
                        + elvinixType.ToString() + "' inside the main camera frustum, picking the first one.");
                    bestSpawner = spawners[0];
                }

                return bestSpawner;
            }
            else if (spawners.Count == 1)
                return spawners[0];

            Debug.LogWarning("There are no elvinix spawner objects for elvinix '"
                + elvinixType.ToString() + "'.");

            return null;
        }
    }

    //=========================================================
	private class ChannelListener : CalmScript.IChannelListener
    {
        public ChannelListener()
        {
        }

        /// <summary>
        /// Routes each incoming message by exact name match to the matching static handler; names
        /// not listed here are ignored.
        /// </summary>
        public void OnMessageReceived(CalmScript.ScriptChannel channel, string messageName, object[] args)
        {
            if (string.Equals(messageName, ChannelGUITransformsMessage))
            {
                // GUITransforms is handled only when its first argument is a RectTransform array;
                // otherwise an error is logged and the letter slots stay unchanged.
                if (args != null && args.Length > 0 && args[0] is RectTransform[])
                    ElvinixSystem.OnGUITransforms(args[0] as RectTransform[]);
                else
                    Debug.LogError("No arguments passed, or argument was not rect transform array.");
            }
            else if (string.Equals(messageName, ChannelPromptDoneMessage))
            {
                ElvinixSystem.OnGUIPromptDone();
            }
            else if (string.Equals(messageName, ChannelSubtitleDoneMessage))
            {
                ElvinixSystem.OnGUISubtitleDone();
            }
            else if (string.Equals(messageName, ChannelNFCScanMessage))
            {
                if (args != null && args.Length > 0)
                {
                    // A letter can arrive as a ElvinixTypes, an int, or a char; a char is mapped A=0
                    // through Z=25, so 'c' becomes 2.
                    if (args[0] is ElvinixTypes)
                        ElvinixSystem.OnNFCScan((ElvinixTypes)(args[0]));
                    else if (args[0] is int)
                        ElvinixSystem.OnNFCScan((ElvinixTypes)(Convert.ToInt32(args[0])));
                    else if (args[0] is char)
                    {
                        // ToUpper makes lowercase letters valid, so 'b' scans as type 1.
                        char c = char.ToUpper(Convert.ToChar(args[0]));
                        if (c >= 'A' && c <= 'Z')
                            ElvinixSystem.OnNFCScan((ElvinixTypes)(c - 'A'));
                        else
                            Debug.LogError("Invalid letter for NFC scan event: " + c);
                    }
                    else Debug.LogError("Invalid argument type for NFC scan event.");
                }
                else
                    Debug.LogError("No arguments passed for NFC scan event.");
            }
            else if (string.Equals(messageName, ChannelNFCScanJokerMessage))
            {
                ElvinixSystem.OnNFCScanJoker();
            }
            else if (string.Equals(messageName, ChannelCollectElvinixTypeMessage))
            {
                // Accepts the same three argument forms as the NFC scan, but rejected input is
                // logged with Debug.Log rather than as an error.
                if (args != null && args.Length > 0)
                {
                    if (args[0] is ElvinixTypes)
                        ElvinixSystem.CollectElvinixOfType((ElvinixTypes)(args[0]));
                    else if (args[0] is int)
                        ElvinixSystem.CollectElvinixOfType((ElvinixTypes)(Convert.ToInt32(args[0])));
                    else if (args[0] is char)
                    {
                        char c = char.ToUpper(Convert.ToChar(args[0]));
                        if (c >= 'A' && c <= 'Z')
                            ElvinixSystem.CollectElvinixOfType((ElvinixTypes)(c - 'A'));
                        else
                            Debug.Log("Invalid letter for elvinix collection event:" + c);
                    }
                    else Debug.Log("Invalid argument for elvinix collection event.");
                }
                else
                    Debug.Log("No arguments passed for elvinix collection event.");
            }
        }
    }

    //=========================================================
	// Private members

    const char PromptKeySplitChar = '.';

	/// <summary>
	/// One group per type, created on first request by GetSpawnerGroup and kept for the life of the
	/// program.
	/// </summary>
	private static Dictionary<ElvinixTypes, SpawnerGroup> spawnerGroups = new Dictionary<ElvinixTypes, SpawnerGroup>();
    /// <summary>
    /// At most one active spawner per type. ActivateSpawner adds entries and DeactivateSpawner
    /// removes them. Dictionary.Add throws on a repeated type, which is why PrepareWord activates
    /// only once per distinct letter, after DeactivateAllSpawners has cleared this map.
    /// </summary>
    private static Dictionary<ElvinixTypes, ElvinixSpawner> usedSpawners = new Dictionary<ElvinixTypes, ElvinixSpawner>();
    /// <summary>
    /// Creatures currently alive, kept in step through OnSpawnedElvinix and OnDespawnedElvinix.
    /// </summary>
    private static List<ElvinixControl> spawnedNemies = new List<ElvinixControl>();
    /// <summary>
    /// One entry per letter occurrence of the prompting word. For "BOOK" it holds B, O, O, K, so
    /// the O spawner stays active until it has been clicked twice.
    /// </summary>
    private static List<ElvinixTypes> nemiesToSpawn = new List<ElvinixTypes>();

    // Channel name and messages used:
    const string ScriptChannelName = "ElvinixSystem";
    /// <summary>
    /// The six messages from here through CollectElvinixType are received and subscribed in the
    /// static constructor.
    /// </summary>
    const string ChannelGUITransformsMessage = "GUITransforms";
    const string ChannelPromptDoneMessage = "PromptDone";
    const string ChannelSubtitleDoneMessage = "SubtitleDone";
    const string ChannelNFCScanMessage = "NFCScan";
    const string ChannelNFCScanJokerMessage = "NFCScanJoker";
    const string ChannelCollectElvinixTypeMessage = "CollectElvinixType";
    /// <summary>
    /// The messages from here down are only sent, through BroadcastChannel.
    /// </summary>
    const string ChannelShowPromptMessage = "ShowPrompt";
    const string ChannelShowSubtitleMessage = "ShowSubtitle";
    const string ChannelSubtitleNarratorMessage = "SubtitleNarrator";
    const string ChannelHidePromptMessage = "HidePrompt";
    const string ChannelHideSubtitleMessage = "HideSubtitle";
    const string ChannelPlayPromptMessage = "PlayPrompt";
    const string ChannelPlaySubtitleMessage = "PlaySubtitle";
    const string ChannelPingLetterMessage = "PingLetter";
    const string ChannelFinishLetterMessage = "FinishLetter";
    const string ChannelHoverLetterMessage = "HoverLetter";
    const string ChannelFinishDigraphMessage = "FinishDigraph";
    const string ChannelAllNemiesSpawnedMessage = "AllNemiesSpawned";

    /// <summary>
    /// Found or created by name when the type initializes, so any code using the same channel name
    /// talks to this system.
    /// </summary>
    static readonly CalmScript.ScriptChannel scriptChannel = CalmScript.ScriptChannel.FindOrCreate(ScriptChannelName);
    static readonly ChannelListener channelListener = new ChannelListener();
    /// <summary>
    /// Camera for the canvas holding the letter slots. It is used to test and project slot
    /// rectangles, so hover, drop and UiToWorld rely on SetGUICamera having been called.
    /// </summary>
    static Camera guiCamera = null;
    
	static ElvinixDatabase elvinixDB = null;
    static WordDatabaseHub wordHub = null;
    /// <summary>
    /// Keys are stored in upper case by SetStoryParameter, and placeholder names are upper-cased in
    /// InsertParameters, so "{player}" and "{PLAYER}" match the same entry.
    /// </summary>
    static Dictionary<string, string> storyParameters = new Dictionary<string, string>();

    /// <summary>
    /// Lifecycle: PreparePrompt sets hasSubtitleOpen and isPromptOpening; the next SubtitleDone
    /// calls ContinuePrompt, which sets hasPromptOpen; filling every letter sets isFinishing;
    /// PromptDone then hides the prompt and replays the subtitle; the following SubtitleDone runs
    /// CleanUp.
    /// </summary>
    static bool hasSubtitleOpen = false;
    static bool hasPromptOpen = false;
    static bool isPromptOpening = false; // diving two stage to avoid player auto-finishing the puzzle
    /// <summary>
    /// Set by the public AutoCollect methods and consumed by Update, which clears each flag when
    /// its work runs out.
    /// </summary>
    static bool isAutoCollecting = false;
    static bool isAutoCollectingSpawners = false;
    static bool isFinishing = false;

    /// <summary>
    /// The creature sent on an auto-collect. Update starts a new one only while this is null, and
    /// in this class it is cleared only by CleanUp and ContinuePrompt.
    /// </summary>
    static ElvinixControl collectingElvinix = null;

    /// <summary>
    /// The database and key kept from the subtitle stage, so ContinuePrompt can fetch the prompt
    /// word for the same key.
    /// </summary>
    static WordDatabase promptDB = null;
    static string promptForKey = null;
    /// <summary>
    /// The word after parameter insertion and bracket removal; every per-letter array and
    /// letterTransforms is indexed by its character positions.
    /// </summary>
    static string promptingWord = null;

    const float PingDelayBetweenLetter = 1.0f; // seconds
    const float PingRepeatDelay = 4.0f; // seconds
    /// <summary>
    /// World-space radius of the circle sampled around a drop point when the exact point is over no
    /// slot.
    /// </summary>
    const float HoverLetterRadius = 0.05f;
    const int HoverSampleLocations = 8;

    /// <summary>
    /// Countdown to the next ping. nextPingLetter is the index to ping next, or -1 when nothing is
    /// left to ping.
    /// </summary>
    static float nextPingTimer = 0.0f;
    static int nextPingLetter = 0;
    static bool[] pingedLetters = null; // those letters which haven't been finished
    static bool[] letterIsDigraph = null; // if this is true, the following letter is a digraph, or the sequence of letters is digraphs.
    static bool[] letterIsDigraphExtra = null; // only set on first letter in a digraph group, and indicates whether or not to add the letter
    /// <summary>
    /// Set when a matching creature is dropped on the slot; the prompt is complete once every entry
    /// is true.
    /// </summary>
    static bool[] finishedLetters = null;
    /// <summary>
    /// Letter slot rectangles from the GUITransforms message, one per character of promptingWord;
    /// hover and drop do nothing while this is null.
    /// </summary>
    static RectTransform[] letterTransforms = null;
    /// <summary>
    /// Last hover index broadcast, so HoverLetter is sent only when it changes; -1 means no slot is
    /// hovered.
    /// </summary>
    static int lastLetterHoverIndex = -1;

    //=========================================================
	// Constructor

    static ElvinixSystem()
    {
        // Only the incoming message names are subscribed; the outgoing ones are broadcast and
        // never listened to here.
        scriptChannel.AddListener(channelListener, ChannelGUITransformsMessage);
        scriptChannel.AddListener(channelListener, ChannelPromptDoneMessage);
        scriptChannel.AddListener(channelListener, ChannelSubtitleDoneMessage);
        scriptChannel.AddListener(channelListener, ChannelNFCScanMessage);
        scriptChannel.AddListener(channelListener, ChannelNFCScanJokerMessage);
        scriptChannel.AddListener(channelListener, ChannelCollectElvinixTypeMessage);
    }

    //=========================================================
	// Public members

    public static ElvinixDatabase ElvinixDB
    {
        get { return elvinixDB; }
    }

    /// <summary>
    /// True only when neither the letter prompt nor the subtitle is open.
    /// </summary>
    public static bool IsFinishedWithPrompt
    {
        get { return !hasPromptOpen && !hasSubtitleOpen; }
    }

    /// <summary>
    /// GetSpawnerGroup creates a group when needed, so the null check always passes. Registering
    /// makes a spawner a candidate for GetBestSpawner but does not activate it.
    /// </summary>
    public static void RegisterSpawner(ElvinixSpawner spawner)
    {
        ElvinixTypes type = spawner.elvinixType;
        SpawnerGroup group = GetSpawnerGroup(type);
        if (group != null)
            group.Register(spawner);
    }

    public static void UnregisterSpawner(ElvinixSpawner spawner)
    {
        ElvinixTypes type = spawner.elvinixType;
        SpawnerGroup group = GetSpawnerGroup(type);
        if (group != null)
            group.Unregister(spawner);
    }

    public static void SetGUICamera(Camera guiCamera)
    {
        ElvinixSystem.guiCamera = guiCamera;
    }

    // Currently spawned nemies, which are only ever despawned through a story scene

    public static void OnSpawnedElvinix(ElvinixControl elvinix)
    {
        spawnedNemies.Add(elvinix);
    }

    public static void OnDespawnedElvinix(ElvinixControl elvinix)
    {
        spawnedNemies.Remove(elvinix);
    }

    /// <summary>
    /// Spawns the creature, removes one pending occurrence of its type, and deactivates the spawner
    /// once no occurrence of that type remains. It reads promptingWord and pingedLetters, so it
    /// needs an open prompt. For "BOOK", the first O click stops pinging index 1 and leaves the
    /// spawner active; the second stops index 2.
    /// </summary>
    public static void OnClickedSpawner(ElvinixSpawner spawner)
    {
        ElvinixTypes elvinixType = spawner.elvinixType;

        spawner.SpawnElvinix();

        // List.Remove takes out only the first matching entry, which is how repeated letters need
        // one click each.
        nemiesToSpawn.Remove(elvinixType);

        if (!nemiesToSpawn.Contains(elvinixType))
            DeactivateSpawner(spawner);

        // Only stop pinging letter if there are other letters need collecting...

        char userLetter = (char)((int)elvinixType + 'A');

        for (int i = 0; i < promptingWord.Length; i++)
        {
            if (char.ToUpper(promptingWord[i]) == userLetter && pingedLetters[i])
            {
                pingedLetters[i] = false;
                break;
            }
        }

        // Switch back to all pinging if all nemies are spawned

        if (nemiesToSpawn.Count == 0)
        {
            // Once the last creature has spawned, pinging switches from tracking letters not yet
            // spawned to tracking letters not yet finished, so every unfinished letter is pinged
            // again.
            BroadcastChannel(ChannelAllNemiesSpawnedMessage);

            for (int i = 0; i < pingedLetters.Length; i++)
            {
                if (!finishedLetters[i])
                    pingedLetters[i] = true;
            }
        }
    }

    /// <summary>
    /// Null or empty letters matches every creature; busy creatures and exceptElvinix are left out
    /// unless includeBusy is set.
    /// </summary>
    public static ElvinixControl[] FindNemies(string letters, bool includeBusy, ElvinixControl exceptElvinix = null)
    {
        // Letter matching uses ElvinixUtility.StringContains on each creature's ElvinixCharacter.
        // A new array is always returned, empty when nothing matches or nothing is spawned.
        if (spawnedNemies != null && spawnedNemies.Count > 0)
        {
            bool findAll = string.IsNullOrEmpty(letters);
            List<ElvinixControl> found = new List<ElvinixControl>();

            for (int i = 0; i < spawnedNemies.Count; i++)
            {
                if (spawnedNemies[i] != exceptElvinix
                    && (includeBusy || !spawnedNemies[i].IsBusy))
                {
                    char c = spawnedNemies[i].ElvinixCharacter;
                    if (findAll || ElvinixUtility.StringContains(letters, c))
                        found.Add(spawnedNemies[i]);
                }
            }

            return found.ToArray();
        }

        return new ElvinixControl[0];
    }

    /// <summary>
    /// A scan spawns from the active spawner when its type is still pending. Otherwise an idle
    /// creature of that type already in the world is picked to interact. A pending type with no
    /// active spawner also falls through to interaction.
    /// </summary>
    public static void OnNFCScan(ElvinixTypes elvinixType)
    {
        if (nemiesToSpawn.Contains(elvinixType))
        {
            ElvinixSpawner spawner;
            if (usedSpawners.TryGetValue(elvinixType, out spawner))
            {
                // Spawn this elvinix!
                OnClickedSpawner(spawner);
            }
            else
            {
                // We will find an existing elvinix and interact with it...
                InteractWithAnyElvinix(elvinixType);
            }
        }
        else
        {
            // We will find an existing elvinix and interact with it...
            InteractWithAnyElvinix(elvinixType);
        }
    }

    /// <summary>
    /// Spawns one creature, for the first pending type that has an active spawner; pending types
    /// without an active spawner are skipped. The null checks keep it inert when no prompt is open.
    /// </summary>
    public static void OnNFCScanJoker()
    {
        if (promptingWord != null && finishedLetters != null && nemiesToSpawn != null)
        {
            for (int i = 0; i < nemiesToSpawn.Count; i++)
            {
                ElvinixSpawner spawner;
                if (usedSpawners.TryGetValue(nemiesToSpawn[i], out spawner))
                {
                    // Spawn this elvinix!
                    OnClickedSpawner(spawner);
                    // Stopping here matters because OnClickedSpawner removes the type from
                    // nemiesToSpawn, which shifts the list being iterated.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only raises a flag; the collecting happens in Update while a prompt is open.
    /// </summary>
    public static void AutoCollectNemies()
    {
        isAutoCollecting = true;
    }

    public static void AutoCollectSpawners()
    {
        isAutoCollectingSpawners = true;
    }

    /// <summary>
    /// Picks a random idle creature of the type. If it has an ElvinixResetor, its reset point is
    /// set to the current transform before Interact. When no idle creature exists, nothing happens.
    /// </summary>
    public static void InteractWithAnyElvinix(ElvinixTypes elvinixType)
    {
        ElvinixControl elvinix = PickAnyElvinixOfType(elvinixType);
        if (elvinix != null)
        {
            ElvinixResetor resetor = elvinix.GetComponent<ElvinixResetor>();
            if (resetor != null)
                resetor.SetReset(elvinix.transform);

            elvinix.Interact();
        }
    }

    /// <summary>
    /// Sends an idle creature of the type to the first unfinished slot that needs that letter. It
    /// needs letterTransforms and an open prompt, and it does nothing when no unfinished slot needs
    /// the type. The letter is not marked finished here.
    /// </summary>
    public static void CollectElvinixOfType(ElvinixTypes elvinixType)
    {
        ElvinixControl elvinix = PickAnyElvinixOfType(elvinixType);
        if (elvinix != null)
        {
            for (int i = 0; i < finishedLetters.Length; i++)
            {
                if (!finishedLetters[i])
                {
                    char userLetter = char.ToUpper(promptingWord[i]);
                    ElvinixTypes needElvinixType = (ElvinixTypes)(userLetter - 'A');
                    if (needElvinixType == elvinixType)
                    {
                        elvinix.AutoCollect(letterTransforms[i]);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A key of the form "database.sentence" looks only in the named database; a key without a dot
    /// tries each database in hub order until one succeeds. Returns true once the subtitle stage
    /// has started. It needs wordHub from UseDatabase.
    /// </summary>
    public static bool PromptForWord(string key)
    {
        string databaseKey = null;

        // Splitting happens at the first dot only, so "a.b.c" gives the database "a" and the
        // sentence key "b.c".
        int split = key.IndexOf(PromptKeySplitChar);
        if (split >= 0)
        {
            databaseKey = key.Substring(0, split);
            key = key.Substring(split + 1);
        }

        if (databaseKey != null)
        {
            WordDatabase db = wordHub.GetDatabase(databaseKey);
            if (db != null)
            {
                if (PreparePrompt(db, key))
                    return true;
                else
                    Debug.LogError("Unable to find sentence in database with key: " + key, db);
            }
            else Debug.LogError("Unable to find word database with key: " + databaseKey);
        }
        else
        {
            bool found = false;
            WordDatabase[] dbs = wordHub.GetAllDatabases();
            for (int i = 0; i < dbs.Length; i++)
            {
                if (PreparePrompt(dbs[i], key))
                {
                    found = true;
                    break;
                }
            }

            if (found)
                return true;
            else
                Debug.LogError("Unable to find sentence in any database with key: " + key);
        }

        return false;
    }

    /// <summary>
    /// Broadcasts the hovered slot index, or -1 on leaving every slot, and only when it differs
    /// from the last one sent.
    /// </summary>
    public static void OnDragElvinix(Vector3 position)
    {
        if (letterTransforms != null)
        {
            int index = GetHoverLetter(position, HoverLetterRadius);
            if (index != lastLetterHoverIndex)
            {
                lastLetterHoverIndex = index;
                BroadcastChannel(ChannelHoverLetterMessage, index);
            }
        }
    }

    /// <summary>
    /// Returns true when the drop lands on an unfinished slot whose letter matches the type; that
    /// slot is then finished and dropPosition is set to its world point. wrongSlot is true when the
    /// drop is over a slot of another letter or an already finished one. Off every slot both stay
    /// false.
    /// </summary>
    public static bool OnDropElvinix(ElvinixTypes elvinixType, Vector3 position, out Vector3 dropPosition, out bool wrongSlot)
    {
        bool found = false;
        dropPosition = Vector3.zero;
        wrongSlot = false;

        if (letterTransforms != null)
        {
            int index = GetHoverLetter(position, HoverLetterRadius);
            if (index != -1)
            {
                char userLetter = char.ToUpper(promptingWord[index]);
                ElvinixTypes needElvinixType = (ElvinixTypes)(userLetter - 'A');
                bool alreadyFinished = finishedLetters[index];

                if (needElvinixType == elvinixType && !alreadyFinished)
                {
                    found = true;
                    FinishPromptLetter(index);
                    RectTransform letterTransform = letterTransforms[index];
                    // Depth 1.0 places the creature one unit along the main camera's ray through
                    // the slot's center.
                    dropPosition = UiToWorld(letterTransform, 1.0f);
                }
                else wrongSlot = true;
            }

            // The hover highlight is always cleared after a drop, whatever the outcome.
            if (lastLetterHoverIndex != -1)
            {
                lastLetterHoverIndex = -1;
                BroadcastChannel(ChannelHoverLetterMessage, -1);
            }
        }

        return found;
    }

    /// <summary>
    /// Each call advances the ping cycle, then runs at most one auto-spawn and possibly one
    /// auto-collect, and does all of this only while the letter prompt is open.
    /// </summary>
    public static void Update(float dt)
    {
        if (hasPromptOpen)
        {
            // If there are nemies to spawn, pingedLetters only include those remaining not spawned.
            //  Otherwise after all nemies have been spawned, pingedLetters only include those remaining to be finished.

            if (nextPingLetter != -1)
            {
                nextPingTimer -= dt;

                // Example for the skip below, with the word "CAT": if index 2 is no longer pinged
                // and the search wraps to 0, then 0 <= 2 counts as wrapping, so the cycle waits 3
                // seconds instead of pinging at once.
                if (nextPingTimer <= 0.0f)
                {
                    int lastPingLetter = nextPingLetter;
                    nextPingTimer = PingDelayBetweenLetter;

                    bool noLoop = false;
                    if (!pingedLetters[nextPingLetter])
                    {
                        nextPingLetter = GetNextPingLetter();

                        if (nextPingLetter <= lastPingLetter)
                        {
                            nextPingTimer = 3.0f;
                            noLoop = true;
                        }
                        else
                        {
                            lastPingLetter = nextPingLetter;
                        }
                    }

                    if (nextPingLetter != -1 && !noLoop)
                    {
                        // PingLetter returns how many following letters its ping covered; adding
                        // them lets the search skip the rest of the group. In "SHIP" with S and H
                        // as a digraph, the ping at 0 returns 1, and the search then moves on to
                        // 2.
                        nextPingLetter += PingLetter(nextPingLetter);

                        nextPingLetter = GetNextPingLetter();

                        // A next index at or before the last one means a whole pass is done, so
                        // the longer repeat delay applies before starting over.
                        if (nextPingLetter <= lastPingLetter)
                        {
                            nextPingTimer = PingRepeatDelay;
                        }
                    }
                }
            }

            // By this point, letters may already be printed to subtitle, etc...

            if (isAutoCollectingSpawners)
            {
                // Spawns one pending type per frame through OnClickedSpawner, which shrinks
                // nemiesToSpawn, until the queue is empty. It stops with an error when a pending
                // type has no active spawner.
                if (nemiesToSpawn.Count > 0)
                {
                    ElvinixTypes elvinixType = nemiesToSpawn[0];

                    ElvinixSpawner spawner;
                    if (usedSpawners.TryGetValue(elvinixType, out spawner))
                    {
                        // Trigger CollectSpawner which spawns the Elvinix and removes from nemiesToSpawn.
                        // After which we returned to this loop...
                        OnClickedSpawner(spawner);
                    }
                    else
                    {
                        Debug.LogError("Unable to auto collect spawners, missing spawner for: " + elvinixType.ToString());
                        isAutoCollectingSpawners = false;
                    }
                }
                else isAutoCollectingSpawners = false;
            }

            // Runs after auto-spawning is done and while no creature is already collecting. Only
            // the first unfinished letter is looked at; the first spawned creature of its type,
            // busy or not, is sent to that slot. If none is found, auto-collecting stops.
            if (isAutoCollecting && !isAutoCollectingSpawners && collectingElvinix == null)
            {
                for (int i = 0; i < finishedLetters.Length; i++)
                {
                    if (!finishedLetters[i])
                    {
                        char userLetter = char.ToUpper(promptingWord[i]);
                        ElvinixTypes needElvinixType = (ElvinixTypes)(userLetter - 'A');

                        for (int j = 0; j < spawnedNemies.Count; j++)
                        {
                            ElvinixControl elvinix = spawnedNemies[j];
                            if (elvinix.ElvinixType == needElvinixType)
                            {
                                collectingElvinix = elvinix;
                                elvinix.AutoCollect(letterTransforms[i]);
                                break;
                            }
                        }

                        if (collectingElvinix == null)
                            Debug.LogWarning("Unable to find elvinix of type [" + needElvinixType.ToString() + "] to finish auto collect.");

                        break;
                    }
                }

                if (collectingElvinix == null)
                    isAutoCollecting = false;
            }
        }
    }

    /// <summary>
    /// The message is sent only on the open-to-closed change, so repeated calls send it once.
    /// </summary>
    public static void HideSubtitle()
    {
        if (hasSubtitleOpen)
        {
            hasSubtitleOpen = false;

            BroadcastChannel(ChannelHideSubtitleMessage);
        }
    }

    /// <summary>
    /// Same rule as HideSubtitle: only an open prompt is closed and announced.
    /// </summary>
    public static void HidePrompt()
    {
        if (hasPromptOpen)
        {
            hasPromptOpen = false;

            BroadcastChannel(ChannelHidePromptMessage);
        }
    }

    public static void SetPlayerName(string name)
    {
        SetStoryParameter("PLAYER", name);
    }

    /// <summary>
    /// The key is stored in upper case and the value as given; setting the same key again replaces
    /// it.
    /// </summary>
    public static void SetStoryParameter(string parameterKey, string parameterValue)
    {
        storyParameters[parameterKey.ToUpper()] = parameterValue;
    }

    /// <summary>
    /// nemiesToSpawn is cleared before the hides, and creatures are despawned before every spawner
    /// is deactivated. HideSubtitle and HidePrompt broadcast only if something was open.
    /// </summary>
    public static void CleanUp(bool instant)
    {
        // Clean up for transition between story islands. Prepare for story scene change...

        nemiesToSpawn.Clear();
        HideSubtitle();
        HidePrompt();
        isFinishing = false;
        isPromptOpening = false;
        isAutoCollecting = false;
        isAutoCollectingSpawners = false;
        collectingElvinix = null;
        promptDB = null;
        promptForKey = null;
        promptingWord = null;
        pingedLetters = null;
        letterIsDigraph = null;
        letterTransforms = null;
        lastLetterHoverIndex = -1;

        DestroyAllNemies(instant);
        DeactivateAllSpawners();
    }

    /// <summary>
    /// Sprites, sounds and digraphs for letters come from this database, which PrepareWord,
    /// PingLetter and FinishPromptLetter read.
    /// </summary>
    public static void UseDatabase(ElvinixDatabase db)
    {
        elvinixDB = db;
    }

    /// <summary>
    /// The hub that PromptForWord searches for narrator text.
    /// </summary>
    public static void UseDatabase(WordDatabaseHub hub)
    {
        wordHub = hub;
    }

    //=========================================================
	// Helper members

    // This is for the transition between story islands.
    private static void DestroyAllNemies(bool instant)
    {
        for (int i = 0; i < spawnedNemies.Count; i++)
        {
            if (spawnedNemies[i] != null)
                spawnedNemies[i].Despawn(instant);
        }

        spawnedNemies.Clear();
    }

    /// <summary>
    /// When the database has narrator text for the key, this starts the subtitle stage. It hides
    /// any open prompt, keeps the database and key for ContinuePrompt, substitutes parameters, and
    /// then sends ShowSubtitle, SubtitleNarrator and PlaySubtitle in that order. It returns false
    /// and changes nothing when the key is missing.
    /// </summary>
    private static bool PreparePrompt(WordDatabase database, string key)
    {
        string text;
        int narratorID;
        float narratorClipLength;
        float[] timings;
        AudioClip[] audios;
        int[] parameterAudioIndex;

        if (database.GetNarratorText(key, out text, out narratorID, out narratorClipLength, out timings, out audios, out parameterAudioIndex))
        {
            HidePrompt();
            hasSubtitleOpen = true;
            isPromptOpening = true;

            // promptDB must be set before InsertParameters, which looks up word audio in it.
            promptDB = database;
            promptForKey = key;

            text = InsertParameters(text, ref timings, ref audios, parameterAudioIndex);

            // Splits on single spaces; RemoveEmptyEntries keeps double spaces from producing empty
            // words, so words and wordLengths line up one-to-one.
            string[] words = text.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            int[] wordLengths = GetNarratorWordLengths(words);

            BroadcastChannel(ChannelShowSubtitleMessage, text, words, wordLengths, narratorID);
            BroadcastChannel(ChannelSubtitleNarratorMessage, narratorClipLength, timings, audios);
            BroadcastChannel(ChannelPlaySubtitleMessage);

            return true;
        }
        return false;
    }

    // Returns the narrator string and adjust the given array objects to match the inserted extra words from storyParameters, checking in right order.
    private static string InsertParameters(string text, ref float[] timings, ref AudioClip[] audios, int[] parameterAudioIndex)
    {
        // Placeholders are "{name}". Example: "Hi {player} go" with PLAYER set to "Robo" becomes
        // "Hi Robo go", and a timing is inserted at word index 1, because one space precedes the
        // placeholder.
        int start = text.IndexOf('{');
        if (start >= 0)
        {
            StringBuilder sb = new StringBuilder(text.Length * 2);

            List<float> newTimings = timings != null ? new List<float>(timings) : null;
            List<AudioClip> newAudios = audios != null ? new List<AudioClip>(audios) : null;

            int remainderIndex = 0;
            int wordStart = 0;
            int parameterIndex = 0;
            while (start >= 0)
            {
                // An opening brace with no closing one ends the scan, and the remainder, brace
                // included, is appended unchanged below.
                int end = text.IndexOf('}', start + 1);
                if (end == -1)
                    break;

                int length = start - remainderIndex;
                if (length > 0)
                {
                    string rest = text.Substring(remainderIndex, length);
                    sb.Append(rest);
                    // Only spaces in the literal text are counted, so a multi-word parameter value
                    // still gets a single timing entry.
                    wordStart += CountSpaces(rest);
                }

                string name = text.Substring(start + 1, end - start - 1);
                name = name.Trim().ToUpper();

                string value;
                // A name missing from storyParameters is dropped from the text and adds no timing
                // or audio, because remainderIndex still moves past the closing brace.
                if (storyParameters.TryGetValue(name, out value))
                {
                    sb.Append(value);

                    float timing = 0.0f;
                    // The timing is the clip length of the value's word audio, or 0 when the
                    // database has no audio for it.
                    AudioClip audio = promptDB.GetWordAudio(value);
                    if (audio != null)
                        timing = audio.length;

                    if (newTimings != null)
                    {
                        if (wordStart < newTimings.Count)
                            newTimings.Insert(wordStart, timing);
                        else newTimings.Add(timing);
                    }

                    if (audio != null && newAudios != null)
                    {
                        // parameterAudioIndex gives the audio list position for the nth
                        // placeholder, counting missing ones too; a placeholder beyond its length
                        // is appended at the end.
                        int index = parameterIndex < parameterAudioIndex.Length ? parameterAudioIndex[parameterIndex] : newAudios.Count;

                        if (index < newAudios.Count)
                            newAudios.Insert(index, audio);
                        else newAudios.Add(audio);
                    }
                }

                remainderIndex = end + 1;

                start = text.IndexOf('{', end + 1);

                parameterIndex++;
            }

            if (remainderIndex < text.Length)
                sb.Append(text.Substring(remainderIndex));

            timings = newTimings != null ? newTimings.ToArray() : null;
            audios = newAudios != null ? newAudios.ToArray() : null;

            return sb.ToString();
        }

        return text;
    }

    /// <summary>
    /// Counts every space character, so "a b  c" gives 3.
    /// </summary>
    private static int CountSpaces(string text)
    {
        int count = 0;
        for (int i = text.IndexOf(' '); i >= 0; i = text.IndexOf(' ', i + 1))
            count++;
        return count;
    }

    /// <summary>
    /// Second stage. It fetches the prompt word for the kept key, substitutes parameters, strips
    /// the digraph markers, and fills fresh per-letter arrays with every letter pinged and
    /// unfinished. It then marks digraph letters, resets auto-collect, clears spawners and
    /// creatures, and prepares the word. If no prompt text exists, isPromptOpening is still cleared
    /// and no prompt opens.
    /// </summary>
    private static void ContinuePrompt()
    {
        isPromptOpening = false;

        string word;
        AudioClip wordAudio;
        if (promptDB.GetPromptText(promptForKey, out word, out wordAudio))
        {
            // NOTE: Once a word is available, we don't need the key from the prompted word
            //  database, we can get all the letters from the word itself.

            float[] timings = null;
            AudioClip[] audios = null;
            // Null arrays make InsertParameters substitute text only, skipping timing and audio.
            word = InsertParameters(word, ref timings, ref audios, null);

            int[] digraphIndices; // indices into the new word without the brackets [ ]
            word = GatherDigraphs(word, out digraphIndices);

            hasPromptOpen = true;
            nextPingLetter = 0;
            nextPingTimer = PingDelayBetweenLetter;

            promptingWord = word;
            lastLetterHoverIndex = -1;

            pingedLetters = new bool[word.Length];
            letterIsDigraph = new bool[word.Length];
            letterIsDigraphExtra = new bool[word.Length];
            finishedLetters = new bool[word.Length];

            for (int i = 0; i < word.Length; i++)
            {
                pingedLetters[i] = true;
                letterIsDigraph[i] = false;
                letterIsDigraphExtra[i] = false;
                finishedLetters[i] = false;
            }

            // Indices inside the word mark digraph letters. An index equal to the word length
            // comes from a '*' closing the last group, and it sets the extra flag on each letter
            // of that trailing group, walking backwards. Example: "[sh*]" gives "sh" with indices
            // 0, 1, 2; index 2 flags letters 1 and 0 as extra.
            if (digraphIndices != null)
            {
                for (int i = 0; i < digraphIndices.Length; i++)
                {
                    int index = digraphIndices[i];
                    if (index >= 0 && index < letterIsDigraph.Length)
                        letterIsDigraph[index] = true;
                    else if (index == letterIsDigraph.Length)
                    {
                        for (int j = index - 1; j >= 0 && letterIsDigraph[j]; j--)
                            letterIsDigraphExtra[j] = true;
                    }
                }
            }

            isAutoCollecting = false;
            isAutoCollectingSpawners = false;
            collectingElvinix = null;
            DeactivateAllSpawners();
            DestroyAllNemies(false);
            PrepareWord(word, wordAudio);
        }
    }

    /// <summary>
    /// Removes '[' and ']' and, when any bracketed character exists, every '*'. It records the
    /// output index of each character inside brackets; a bracketed '*' records the index the next
    /// letter would take. Example: "[sh]ip" gives "ship" with indices 0 and 1. Text with no
    /// bracketed characters is returned as given, '*' included.
    /// </summary>
    private static string GatherDigraphs(string text, out int[] digraphIndices)
    {
        char[] chars = new char[text.Length];
        int index = 0;

        List<int> digraphList = null;

        bool startTag = false;

        // Entries are single letters in this word that are joined as
        // one group in a digraph array with other letters optionally (or whole word is digraph).
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];

            if (c == '[')
            {
                // Start digraph tag...
                startTag = true;
            }
            else if (c == ']')
            {
                // End digraph tag...
                startTag = false;
            }
            else
            {
                if (startTag)
                {
                    if (digraphList == null)
                        digraphList = new List<int>();

                    digraphList.Add(index);
                }

                // A '*' is dropped without advancing index, so its recorded position is that of
                // the following character.
                if (c != '*')
                    chars[index++] = c;
            }
        }

        if (digraphList != null)
        {
            digraphIndices = digraphList.ToArray();
            return new String(chars, 0, index);
        }

        digraphIndices = null;
        return text;
    }

    /// <summary>
    /// Each entry is the length from WordDatabase.GetWordLength, stored as 0 when it equals the
    /// word's full length, so only words it shortens carry a nonzero value.
    /// </summary>
    private static int[] GetNarratorWordLengths(string[] words)
    {
        // Remove ' used in pronunciation...

        int[] wordLengths = new int[words.Length];

        for (int i = 0; i < words.Length; i++)
        {
            int length = WordDatabase.GetWordLength(words[i]);
            if (length == words[i].Length)
                length = 0; // ommitted when its the whole word

            wordLengths[i] = length;
        }

        return wordLengths;
    }

    /// <summary>
    /// Every A to Z character queues its type and adds its empty sprite and letter sound; the first
    /// occurrence of each distinct letter activates a spawner. Other characters are skipped, so the
    /// arrays sent with ShowPrompt can be shorter than the word. Example: "BOOK" queues B, O, O, K,
    /// activates three spawners and sends four sprites.
    /// </summary>
    private static void PrepareWord(string word, AudioClip wordAudio)
    {
        nemiesToSpawn.Clear();

        List<char> activatedNemies = new List<char>();
        List<Sprite> emptySprites = new List<Sprite>();
        List<AudioClip> letterSounds = new List<AudioClip>();

        for (int i = 0; i < word.Length; i++)
        {
            char c = char.ToUpper(word[i]);
            if (c >= 'A' && c <= 'Z')
            {
                ElvinixTypes elvinixType = (ElvinixTypes)(char.ToUpper(c) - 'A');
                nemiesToSpawn.Add(elvinixType);
                if (!activatedNemies.Contains(c))
                {
                    activatedNemies.Add(c);
                    PrepareSpawner(elvinixType);
                }

                Sprite emptySprite = elvinixDB.GetEmptySprite(elvinixType);
                AudioClip letterSound = elvinixDB.GetLetterSound(elvinixType);
                emptySprites.Add(emptySprite);
                letterSounds.Add(letterSound);
            }
        }

        BroadcastChannel(ChannelShowPromptMessage, emptySprites.ToArray(), letterSounds.ToArray(), wordAudio);
    }

    /// <summary>
    /// The group's best spawner is activated. A null result from an empty group leaves that letter
    /// without a spawner.
    /// </summary>
    private static void PrepareSpawner(ElvinixTypes elvinixType)
    {
        SpawnerGroup group = GetSpawnerGroup(elvinixType);
        if (group != null)
        {
            ElvinixSpawner spawner = group.GetBestSpawner();
            if (spawner != null)
                ActivateSpawner(spawner);
        }
    }

    /// <summary>
    /// Steps forward cyclically from the current index, starting at the next one, for at most the
    /// word's length, and writes each step into nextPingLetter. Returns -1 when no letter is
    /// pinged. Example with length 4 and current index 3: indices 0, 1, 2 and 3 are checked in
    /// turn.
    /// </summary>
    private static int GetNextPingLetter()
    {
        int total = promptingWord.Length;
        for (int i = 0; i < total; i++)
        {
            nextPingLetter = (nextPingLetter + 1) % total;
            if (pingedLetters[nextPingLetter])
                return nextPingLetter;
        }
        return -1;
    }

    /// <summary>
    /// Broadcasts one ping covering a letter or its group, pings the active spawner of the letter
    /// and of any other letters in its digraph group, and returns how many letters after index the
    /// ping covered.
    /// </summary>
    private static int PingLetter(int index)
    {
        char c = char.ToUpper(promptingWord[index]);
        ElvinixTypes elvinixType = (ElvinixTypes)(c - 'A');

        // Search to end of digraphs...
        int pingStart = index, pingLength = 1;
        int digraphEnd = 0;
        AudioClip soundClip = null;
        List<ElvinixTypes> more = null;
        if (letterIsDigraph[index])
        {
            char[] letters = new char[finishedLetters.Length + 1]; // +1 for '*' meaning append miss
            int letterIndex = 0;

            // A group is a run of consecutive letterIsDigraph flags, so this walks back to the
            // run's first letter.
            int start = index;
            for (int i = index - 1; i >= 0; i--)
            {
                if (letterIsDigraph[i])
                    start = i;
                else break;
            }
            bool appendMiss = start < letterIsDigraphExtra.Length ? letterIsDigraphExtra[start] : false;

            // Builds the upper-cased key from the whole run, for example "SH", and collects each
            // distinct other letter so its spawner is pinged too.
            for (int i = start; i < promptingWord.Length; i++)
            {
                if (letterIsDigraph[i])
                {
                    char upper = char.ToUpper(promptingWord[i]);
                    letters[letterIndex++] = upper;

                    if (upper != c)
                    {
                        if (more == null)
                            more = new List<ElvinixTypes>();

                        ElvinixTypes otherType = (ElvinixTypes)(upper - 'A');
                        if (!more.Contains(otherType))
                            more.Add(otherType);
                    }
                }
                else break;
            }

            if (appendMiss)
                letters[letterIndex++] = '*';

            string digraphKey = new String(letters, 0, letterIndex);
            Sprite sprite;
            AudioClip audioClip;
            // When the database has no such digraph, the ping falls back to the single letter's
            // sound with length 1 and returns 0.
            if (elvinixDB.GetDigraph(digraphKey, out sprite, out audioClip))
            {
                soundClip = audioClip;
                pingStart = start;
                // pingLength leaves out the '*' marker, which is not a letter slot.
                pingLength = appendMiss ? letterIndex - 1 : letterIndex;
                // Letters of the group after index. For "sh" pinged from 's' at 0, the length 2
                // gives 1. The '*' counted in letterIndex is taken off pingLength above and digraphEnd below.
                digraphEnd = letterIndex - 1 - (index - start);

                if (appendMiss)
                    digraphEnd -= 1;
            }
            else soundClip = elvinixDB.GetLetterSound(elvinixType);
        }
        else
        {
            // Runs of the same letter are pinged together. In "BOOK", pinging index 1 covers
            // length 2 and returns 1, so the second O is skipped.
            soundClip = elvinixDB.GetLetterSound(elvinixType);

            // We no longer want special uniform sounds for match grouped letters...
            for (int i = index + 1; i < promptingWord.Length && char.ToUpper(promptingWord[i]) == c; i++)
            {
                pingLength++;
                digraphEnd++;
            }
        }

        BroadcastChannel(ChannelPingLetterMessage, pingStart, pingLength, soundClip);

        ElvinixSpawner spawner;
        // Only active spawners are in usedSpawners, so inactive ones are never pinged.
        if (usedSpawners.TryGetValue(elvinixType, out spawner))
            spawner.Ping();

        if (more != null)
        {
            for (int i = 0; i < more.Count; i++)
            {
                if (usedSpawners.TryGetValue(more[i], out spawner))
                    spawner.Ping();
            }
        }

        return digraphEnd;
    }

    /// <summary>
    /// Never returns null: a missing group is created and stored.
    /// </summary>
    private static SpawnerGroup GetSpawnerGroup(ElvinixTypes elvinixType)
    {
        SpawnerGroup group;
        if (!spawnerGroups.TryGetValue(elvinixType, out group))
        {
            group = new SpawnerGroup(elvinixType);
            spawnerGroups.Add(elvinixType, group);
        }
        return group;
    }

    /// <summary>
    /// Deactivates every found spawner that is active and enabled, then clears usedSpawners,
    /// including any entries whose spawner was not found.
    /// </summary>
    private static void DeactivateAllSpawners()
    {
        ElvinixSpawner[] spawners = GameObject.FindObjectsOfType<ElvinixSpawner>();
        for (int i = 0; i < spawners.Length; i++)
        {
            if (spawners[i].isActiveAndEnabled)
                DeactivateSpawner(spawners[i]);
        }

        usedSpawners.Clear();
    }

    /// <summary>
    /// The enabled flag stands for the active state, so an already enabled spawner is neither
    /// reactivated nor added again.
    /// </summary>
    private static void ActivateSpawner(ElvinixSpawner spawner)
    {
        if (spawner.enabled == false)
        {
            spawner.ActivateSpawner();
            usedSpawners.Add(spawner.elvinixType, spawner);
        }
    }

    /// <summary>
    /// The entry is removed by type, which matches because usedSpawners holds at most one spawner
    /// per type.
    /// </summary>
    private static void DeactivateSpawner(ElvinixSpawner spawner)
    {
        if (spawner.enabled == true)
        {
            spawner.DeactivateSpawner();
            usedSpawners.Remove(spawner.elvinixType);
        }
    }

    /// <summary>
    /// Collects idle creatures of the type and returns one at random when there are several, since
    /// Random.Range with ints excludes the upper bound. Returns null when none is idle.
    /// </summary>
    private static ElvinixControl PickAnyElvinixOfType(ElvinixTypes elvinixType)
    {
        List<ElvinixControl> found = new List<ElvinixControl>();
        for (int i = 0; i < spawnedNemies.Count; i++)
        {
            if (spawnedNemies[i].ElvinixType == elvinixType
                && !spawnedNemies[i].IsBusy)
            {
                found.Add(spawnedNemies[i]);
            }
        }

        ElvinixControl elvinix = null;
        if (found.Count > 1)
            elvinix = found[UnityEngine.Random.Range(0, found.Count)];
        else if (found.Count == 1)
            elvinix = found[0];
        return elvinix;
    }

    /// <summary>
    /// Marks the slot finished and broadcasts its filled sprite. When this completes a digraph
    /// group, FinishDigraph is sent with the group's indices. When every slot is finished,
    /// isFinishing is set and PlayPrompt is sent.
    /// </summary>
    private static void FinishPromptLetter(int index)
    {
        finishedLetters[index] = true;

        // Before every creature has spawned, pingedLetters tracks spawning rather than finishing,
        // so the flag is left for OnClickedSpawner to clear.
        if (nemiesToSpawn.Count == 0)
            pingedLetters[index] = false; // users can no longer collect this letter

        char c = char.ToUpper(promptingWord[index]);
        ElvinixTypes elvinixType = (ElvinixTypes)(char.ToUpper(c) - 'A');
        Sprite sprite = elvinixDB.GetFilledSprite(elvinixType);

        BroadcastChannel(ChannelFinishLetterMessage, index, sprite);

        if (letterIsDigraph[index])
        {
            bool allFinished = true;

            // Search to start of digraph group...
            int start = index;
            for (int i = index - 1; i >= 0 && letterIsDigraph[i]; i--)
                start = i;

            // The group counts as complete only when every letter in its consecutive run is
            // finished.
            for (int i = start; i < finishedLetters.Length; i++)
            {
                if (letterIsDigraph[i])
                {
                    if (!finishedLetters[i])
                    {
                        allFinished = false;
                        break;
                    }
                }
                else break;
            }

            if (allFinished)
            {
                char[] letters = new char[finishedLetters.Length + 1]; // +1 for '*' meaning append miss
                int letterIndex = 0;
                List<int> indices = new List<int>();

                bool appendMiss = letterIsDigraphExtra[start];

                for (int i = start; i < finishedLetters.Length; i++)
                {
                    if (letterIsDigraph[i])
                    {
                        indices.Add(i);
                        // The key keeps the letters' case as written in the word, and a trailing
                        // '*' is added for groups flagged as extra.
                        letters[letterIndex++] = promptingWord[i];
                    }
                    else break;
                }

                if (appendMiss)
                    letters[letterIndex++] = '*';

                string digraphKey = new String(letters, 0, letterIndex);
                Sprite digraphSprite;
                AudioClip audioClip;
                if (elvinixDB.GetDigraph(digraphKey, out digraphSprite, out audioClip))
                {
                    BroadcastChannel(ChannelFinishDigraphMessage, indices.ToArray(), digraphSprite, audioClip);
                }
                else Debug.LogError("Unable to find defined digraph: " + digraphKey);
            }
        }

        bool finishedPrompt = true;
        for (int i = 0; i < finishedLetters.Length; i++)
        {
            if (!finishedLetters[i])
            {
                finishedPrompt = false;
                break;
            }
        }

        if (finishedPrompt)
        {
            isFinishing = true;

            BroadcastChannel(ChannelPlayPromptMessage);
        }
    }

    /// <summary>
    /// Tries the exact point first. Otherwise it samples 8 points on a circle of the given radius
    /// in the world XY plane, at 0, 45, ..., 315 degrees, and among the slots hit it returns the
    /// one whose center is nearest the original point. Returns -1 when no sample hits a slot.
    /// </summary>
    private static int GetHoverLetter(Vector3 worldPosition, float radius)
    {
        Debug.DrawRay(worldPosition, Camera.main.transform.forward, Color.red);

        int index = GetHoverLetter(worldPosition);
        if (index != -1)
            return index;

        float iterations = HoverSampleLocations;
        float closestDistance = float.MaxValue;
        int closestIndex = -1;
        for (int i = 0; i < HoverSampleLocations; i++)
        {
            float angle = i / iterations * 2.0f * Mathf.PI;
            Vector3 location = worldPosition + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0.0f);
            Debug.DrawRay(location, Camera.main.transform.forward);
            index = GetHoverLetter(location);
            if (index != -1)
            {
                Vector3 letterPosition = UiToWorld(letterTransforms[index], 1.0f);
                // Squared distance is enough to compare which center is nearest.
                float distance = (letterPosition - worldPosition).sqrMagnitude;
                if (closestIndex == -1 || distance < closestDistance)
                {
                    closestIndex = index;
                    closestDistance = distance;
                }
            }
        }

        return closestIndex;
    }

    /// <summary>
    /// Projects the point to the screen with the main camera, then tests slot rectangles with the
    /// GUI camera in index order; the first containing slot wins.
    /// </summary>
    private static int GetHoverLetter(Vector3 worldPosition)
    {
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);

        for (int i = 0; i < letterTransforms.Length; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(letterTransforms[i], new Vector2(screenPosition.x, screenPosition.y), guiCamera))
                return i;
        }

        return -1;
    }

    #region Events
	/// <summary>
	/// Slots are accepted only when their count equals the word's length; otherwise the error is
	/// logged and the previous slots are kept. Slots that arrive before ContinuePrompt, while
	/// promptingWord is null, are rejected.
	/// </summary>
	private static void OnGUITransforms(RectTransform[] transforms)
    {
        if (transforms != null && promptingWord != null && transforms.Length == promptingWord.Length)
            letterTransforms = transforms;
        else
        {
            int targetLength = promptingWord != null ? promptingWord.Length : 0;
            string targetString = promptingWord != null ? promptingWord : "null";
            string error = string.Format("Unexpected number of GUI rect transforms: {0}. Expected count: {1} ({2}).",
                transforms != null ? transforms.Length.ToString() : "null", targetLength, targetString);
            Debug.LogError(error);
        }
    }

    /// <summary>
    /// Ignored until every letter is finished; then the prompt closes and the subtitle plays again.
    /// </summary>
    private static void OnGUIPromptDone()
    {
        if (isFinishing)
        {
            HidePrompt();

            BroadcastChannel(ChannelPlaySubtitleMessage);
        }
    }

    /// <summary>
    /// The same message means two things. After finishing, it closes the subtitle and cleans up;
    /// while opening, it starts the letter prompt. In any other state it is ignored.
    /// </summary>
    private static void OnGUISubtitleDone()
    {
        if (isFinishing)
        {
            HideSubtitle();
            CleanUp(false);
        }
        else if (isPromptOpening)
        {
            ContinuePrompt();
        }
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Exceptions from channel listeners are logged and swallowed, so a caller such as
    /// FinishPromptLetter goes on to its next steps.
    /// </summary>
    private static void BroadcastChannel(string messageName, params object[] args)
    {
        try
        {
            scriptChannel.Broadcast(messageName, args);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Projects the rectangle's four world corners to screen space with the GUI camera, takes the
    /// center of their bounding box, and returns the point at the given depth along the main
    /// camera's ray through that center.
    /// </summary>
    public static Vector3 UiToWorld(RectTransform transform, float depth)
    {
        // Hopefully UI transform is only at rest within the viewport...

        Vector3[] corners = new Vector3[4];
        transform.GetWorldCorners(corners);

        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < 4; i++)
        {
            Vector2 corner = RectTransformUtility.WorldToScreenPoint(guiCamera, corners[i]);
            min = Vector2.Min(min, corner);
            max = Vector2.Max(max, corner);
        }

        // Lerp at 0.5 gives the midpoint, for example min (100, 50) and max (140, 90) give (120,
        // 70).
        Vector2 center = Vector2.Lerp(min, max, 0.5f);
        Ray centerRay = Camera.main.ScreenPointToRay(new Vector3(center.x, center.y, 0.0f));
        return centerRay.GetPoint(depth);
    }
    #endregion
}
