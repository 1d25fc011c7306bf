/*
 * Fades the sky and ground colors of up to two ground renderers, and the main camera background,
 * toward target colors set through the setters. Debug modes keep the screen awake and draw an
 * on-screen readout; lite mode adds arrow-key control of frame rate and resolution, and full mode
 * sums texture, audio and mesh memory.
 */
using UnityEngine;

public class WorldColor : MonoBehaviour {

	[SerializeField]
	Renderer groundRenderer;
	[SerializeField]
    Renderer groundRender2;

	[SerializeField]
	Color skyColor = Color.white;
	[SerializeField]
	Color groundColor = Color.grey;

	[SerializeField]
	bool debug = false;
	[SerializeField]
	bool debugLite = false;
	int fps_target = 30;
	float deltaTime = 0.0f;

	int screen_w;
	int screen_h;

	Color currentSkyColor = Color.white;
	Color currentGroundColor = Color.grey;

	public Color SkyColor
	{
		set{ skyColor = value; }
	}
	public Color GroundColor
	{
		set{ groundColor = value; }
	}
	public bool DebugFull
	{
		set{ debug = value; }
	}
	public bool DebugLite
	{
		set{ debugLite = value; }
	}

	// Use this for initialization
	void Start () {
		// Colors are applied and the current values synced only when the first renderer exists;
		// otherwise the current colors keep their field defaults and Update fades from them.
		if (groundRenderer != null) {
			groundRenderer.material.SetColor ("_Color", skyColor);
			groundRenderer.material.SetColor ("_VisibleAreaColor", groundColor);

			currentSkyColor = skyColor;
			currentGroundColor = groundColor;

            Camera.main.backgroundColor = skyColor;
        }
        if (groundRender2 != null && groundRenderer != null)
        {
            groundRender2.material.SetColor("_Color", skyColor);
            groundRender2.material.SetColor("_VisibleAreaColor", groundColor);
        }

		if (debug || debugLite) {
			Screen.sleepTimeout = -1;
		}
		if (debugLite) {
			screen_w = Screen.width;
			screen_h = Screen.height;

			Application.targetFrameRate = fps_target;
		}
	}
	
	// Update is called once per frame
	void Update () {


        // MoveTowards steps at most Time.deltaTime in straight-line RGBA distance, so white to
        // black (distance about 1.73) takes about 1.73 seconds.
        if (currentSkyColor != skyColor)
        {
            currentSkyColor = TimeLerpColor(currentSkyColor, skyColor);
           
            if (groundRenderer != null)
            {
                groundRenderer.material.SetColor("_Color", currentSkyColor);

            }
            if (groundRender2 != null)
            {
                groundRender2.material.SetColor("_Color", currentSkyColor);
            }

            Camera.main.backgroundColor = currentSkyColor;
        }

        if (currentGroundColor != groundColor)
        {
            currentGroundColor = TimeLerpColor(currentGroundColor, groundColor);
            if (groundRenderer != null)
            {
                groundRenderer.material.SetColor("_VisibleAreaColor", currentGroundColor);

            }
            if (groundRender2 != null)
            {
                groundRender2.material.SetColor("_VisibleAreaColor", currentGroundColor);
            }
        }


        if (debug || debugLite)
        {
            // Same 10% moving average of frame time that OnGUI turns into the fps readout.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        if (debugLite) {
			if (Input.GetKeyDown ("up")) {
				// Up and down step the target by 5 within 10..220; e.g. from 30, 38 presses of up
				// reach 220.
				if (fps_target < 220) {
					fps_target += 5;
					Application.targetFrameRate = fps_target;
				}
			}
			if (Input.GetKeyDown ("down")) {
				if (fps_target > 10) {
					fps_target -= 5;
					Application.targetFrameRate = fps_target;
				}
			}
			// Left and right switch to full-screen 1280x720 or 1920x1080 and reload the current
			// level.
			if (Input.GetKeyDown ("left")) {
				Screen.SetResolution (1280, 720, true);
				Application.LoadLevel (Application.loadedLevel);
			}
			if (Input.GetKeyDown ("right")) {
				Screen.SetResolution (1920, 1080, true);
				Application.LoadLevel (Application.loadedLevel);

			}
        }
    }

    Color TimeLerpColor(Color oldColor, Color newColor)
    {
        Vector4 ToVector4 = newColor;
        Vector4 FromVector4 = oldColor;
        return Vector4.MoveTowards(FromVector4, ToVector4, Time.deltaTime);
    }

   void OnGUI ()
	{
		if (debug || debugLite) {
			float fps = Mathf.Floor (1.0f / deltaTime);

			int w = Screen.width - 10, h = Screen.height;

			string text = null;

			GUIStyle style = new GUIStyle ();

			// The label spans the width minus 10 pixels and 2% of the height, right-aligned, with
			// a font size of one thirtieth of the screen height.
			Rect rect = new Rect (0, 0, w, h * 2 / 100);
			style.alignment = TextAnchor.UpperRight;
			style.fontSize = h * 2 / 60;
			style.normal.textColor = new Color (0.0f, 0.0f, 0.0f, 1.0f);
			if (debugLite) {
				// Shows the resolution captured at start, the current resolution, and the target
				// versus the measured fps.
				text = string.Format (screen_w.ToString () + "x" + screen_h.ToString () + "@" + Screen.width.ToString () + "x" + Screen.height.ToString () + "      " + fps_target.ToString () + "@" + fps.ToString () + " fps");
			}
			if (debug) {
				// Full debug overwrites any lite text, querying all loaded textures, audio clips
				// and meshes on every OnGUI call and converting bytes to megabytes.
				Object[] objects = Resources.FindObjectsOfTypeAll (typeof(Texture));
				Object[] AudioObjects = Resources.FindObjectsOfTypeAll (typeof(AudioClip));
				Object[] ObjectMeshes = Resources.FindObjectsOfTypeAll (typeof(Mesh));

				float totalHeap = (float)UnityEngine.Profiling.Profiler.usedHeapSize / (1024f * 1024f);
				float monoHeap = (float)UnityEngine.Profiling.Profiler.GetMonoUsedSize () / (1024f * 1024f);
				float texture_memory = 0f;
				float Mesh_memory = 0f;
				float Audio_memory = 0f;

				for (int index = 0; index < objects.Length; ++index) {
					texture_memory += (float)UnityEngine.Profiling.Profiler.GetRuntimeMemorySize (objects [index]) / (1024f * 1024f);
				}
				for (int index = 0; index < AudioObjects.Length; ++index) {
					Audio_memory += (float)UnityEngine.Profiling.Profiler.GetRuntimeMemorySize (AudioObjects [index]) / (1024f * 1024f);
				}
				for (int index = 0; index < ObjectMeshes.Length; ++index) {
					Mesh_memory += (float)UnityEngine.Profiling.Profiler.GetRuntimeMemorySize (ObjectMeshes [index]) / (1024f * 1024f);
				}

				float total_memory_alloc = Mesh_memory + Audio_memory + texture_memory + monoHeap;

				text = string.Format (fps.ToString () + " fps\n" +
				(totalHeap).ToString ("0.0") + " heap\n\n" +
				(monoHeap).ToString ("0.0") + " mono\n" +
				(Mesh_memory).ToString ("0.0") + " mesh\n" +
				(Audio_memory).ToString ("0.0") + " audio\n" +
				(texture_memory).ToString ("0.0") + " tex\n\n" +
				(total_memory_alloc).ToString ("0.0") + " used");
			}

			GUI.Label (rect, text, style);

		}
	}
}
