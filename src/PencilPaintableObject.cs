using UnityEngine;

/// <summary>
/// This class is placed on pieces of terrain/meshes/etc that will be altered by the "pencilPower"
/// in ElvinixData
/// </summary>
public class PencilPaintableObject : MonoBehaviour
{
    public bool AlreadyPainted { get { return alreadyPainted; } }

    public Renderer renderer;

    public Material[] paintedMaterials;
    /// <summary>
    /// Holds the materials to restore in ResetObject.
    /// </summary>
    Material[] originalMaterials;

    bool alreadyPainted = false;

    private void Start()
    {
        if(renderer != null)
        {
            // Renderer.materials returns instanced copies of the renderer's materials.
            originalMaterials = renderer.materials;
        }
    }


    /// <summary>
    /// Send a message for altering this object to draw a certain thing or become a certain thing
    /// </summary>
    public void OnPencilPaint()
    {
        // Painting happens only once until ResetObject runs.
        if(!AlreadyPainted)
        {
            if(renderer != null && paintedMaterials != null)
            {
                originalMaterials = renderer.materials;
                renderer.materials = paintedMaterials;
            }
            // The flag is set even without a renderer, so later paint calls still do nothing.
            alreadyPainted = true;
        }
    }

    public void ResetObject()
    {
        if(AlreadyPainted)
        {
            if(renderer != null)
            {
                renderer.materials = originalMaterials;
            }
            alreadyPainted = false;
        }
    }


}
