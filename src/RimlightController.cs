using CalmScript;
using UnityEngine;

public class RimlightController : MonoBehaviour {

    public string shaderPropertyName = "_RimColor";
    private Color currentColor = Color.white;
    public Color targetColor = Color.white;
    
    // Use this for initialization
    void Start () {
        // Pushes the target colour at once and syncs currentColor; Update fades only after SetNewColor.
        Shader.SetGlobalColor(shaderPropertyName, targetColor);
        currentColor = targetColor;
    }
	
	// Update is called once per frame
	void Update () {
	    // Stops touching the global once the colour reaches the target exactly.
	    if(currentColor != targetColor)
        {
            currentColor = TimeLerpColor(currentColor, targetColor);
            Shader.SetGlobalColor(shaderPropertyName, currentColor);
        }
	}

    public void SetNewColor(Color newColor)
    {
        targetColor = newColor;
    }

    public Color TimeLerpColor(Color oldColor, Color newColor)
    {
        Vector4 targetVector4 = newColor;
        Vector4 oldVector4 = oldColor;

        float dt = Time.deltaTime;

        // Moves at most 1 unit per second in RGBA space; e.g. white to black takes about 1.7
        // seconds.
        return Vector4.MoveTowards(oldVector4, targetVector4, dt);

    }
}
