/*
 * Captures the screen at the end of a frame into a shared texture. Once a new scene other than the
 * three scene-select scenes has loaded, it draws that capture over the screen and fades its alpha
 * from one to zero. GrabScreen starts the capture coroutine, which sets isFadeStart. Update then
 * sees the new level name and switches to isFading, and OnGUI draws the still image in either
 * phase. The static fields are shared by all instances.
 */
using UnityEngine;
using System.Collections;

public class ScreenFade : MonoBehaviour
{
    public static Texture2D screenshot;
    public static string lvlName = null;
    public static bool isFading = false;
    public static bool isFadeStart = false;
    public static Rect captureRect;
    string lvlNameLast = null;
    bool isFadeInit;
    public bool IsFading
    {
        get { return isFadeInit; }
    }
    float fade_amount = 0f;
    float fade_speed = 0.5f;
    float fadeLength = 1.0f; // 1 second default
    public float FadeLength
    {
        get { return fadeLength; }
        set { fadeLength = value; }
    }
    public void GrabScreen()
    {
        StartCoroutine(EndOfFrame()); // as a coroutine
    }
    IEnumerator EndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        // ReadPixels copies from the active render target, which is only complete after
        // WaitForEndOfFrame. Reading earlier would capture a half-drawn frame.
        captureRect = new Rect(0, 0, Screen.width, Screen.height);
        // A new texture is made on every grab and the old one is destroyed.
        Destroy(screenshot);
        screenshot = new Texture2D(Mathf.RoundToInt(captureRect.width), Mathf.RoundToInt(captureRect.height), TextureFormat.RGB24, false);
        screenshot.ReadPixels(captureRect, 0, 0, false);
        screenshot.Apply();
        isFadeStart = true;
        isFading = false;
        lvlNameLast = null;
    }
    void Update()
    {
        // Only frames shorter than 0.035 seconds are checked, so the fade waits for a quick frame
        // after a level load.
        if (isFadeStart && Time.deltaTime < 0.035f)//hax 1:27 stack cuz 1:23 not toch detec levl load
        {
            lvlName = Application.loadedLevelName;
            if (lvlName != lvlNameLast && lvlName != "count_sceneselect" && lvlName != "spell_sceneselect" && lvlName != "build_sceneselect")
            {
                lvlNameLast = lvlName;
                isFadeStart = false;
                isFading = true;
                fade_speed = 0.7f;
                fade_amount = 1f;
            }
        }
        if (isFading && fade_amount > 0)
        {
            // At fade_speed 0.7, alpha drops from 1 to 0 in about 1.43 seconds.
            fade_amount -= Time.deltaTime * fade_speed;//increase brightness fixed speed
            if (fade_amount <= 0f)
            {
                fade_amount = 0f;
                isFading = false;
            }
        }
    }
    void OnGUI()
    {
        if (isFadeStart && !isFading && screenshot != null)
        {
            //display fresh screengrab for one frame before fading
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 1f);//darkness
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), screenshot, ScaleMode.StretchToFill, true, 0);
        }
        if (isFading && screenshot != null)
        {
            //display fresh screengrab then fade out
            GUI.color = new Color(1.0f, 1.0f, 1.0f, fade_amount);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), screenshot, ScaleMode.StretchToFill, true, 0);
        }
    }
}
