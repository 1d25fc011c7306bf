using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulsate notification icon.
/// </summary>
public class PulsateNotificationIcon : MonoBehaviour
{
    /// <summary>
    /// Image.
    /// </summary>
    [SerializeField]
    private Image iconImage;

    /// <summary>
    /// Minimum alpha for the image.
    /// </summary>
    [SerializeField]
    private float minAlpha = 0.4f;

    /// <summary>
    /// Maximum alpha for the image.
    /// </summary>
    [SerializeField]
    private float maxAlpha = 0.7f;

    /// <summary>
    /// Speed of the pulsation.
    /// Larger value makes it go faster.
    /// </summary>
    [SerializeField]
    private float pulsateSpeed = 1f;

    /// <summary>
    /// Called every frame.
    /// </summary>
    private void Update() 
    {
        // This will get a value between 0 and 1.
        float n = (Mathf.Cos(Time.time * this.pulsateSpeed) + 1f) / 2f;

        // Map it to a display alpha.
        // Lerp here just makes the float interpolate from one value to another.
        float a = Mathf.Lerp(this.minAlpha, this.maxAlpha, n);

        // Set the alpha of the image color.
        Color c = this.iconImage.color;
        c.a = a;
        // Color is a struct, so the changed copy has to be assigned back.
        this.iconImage.color = c;
    }
}
