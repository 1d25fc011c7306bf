/*
 * Tracks a smoothed frame time to draw an FPS counter, red below 57, and applies fpsTarget as the
 * application's target frame rate whenever it changes to a value of 10 or more.
 */
using UnityEngine;

public class CalmDebug : MonoBehaviour {


    int fps;
    int fpsLast = 0;
    float deltaTime = 0.0f;
    public int fpsTarget = 119;
    public bool isFpsPrinted = true;

    // Update is called once per frame
    void Update()
    {
        // Moving average: each frame shifts the estimate 10% toward the latest frame time, e.g.
        // 0.02 toward 0.01 gives 0.019.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        
        if (fpsTarget != fpsLast && fpsTarget >= 10)
        {
            fpsLast = fpsTarget;
            Application.targetFrameRate = fpsTarget;
        }
        fps = (int)Mathf.Floor(1.0f / deltaTime);
    }

    void OnGUI()
    {
        if (isFpsPrinted)
        {
            GUIStyle styleMiddle = new GUIStyle();

            styleMiddle.alignment = TextAnchor.UpperCenter;
            styleMiddle.fontSize = (int)Mathf.Max(Screen.width * 0.02f, 14f);

            string text = string.Format(fps.ToString() + " FPS");

            styleMiddle.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            if (fps < 57)
            {
                styleMiddle.normal.textColor = new Color(0.9f, 0.0f, 0.0f, 1.0f);
            }
            GUI.Label(new Rect(8, (int)(Screen.height * 0.0425f), Screen.width-6, Screen.height-16), text, styleMiddle);
        }

    }
}
