/*
 * Base for camera image effects. Start disables the component when image effects or the shader are
 * unsupported, and subclasses get a lazily built material from the shader.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
[AddComponentMenu("")] // Hide in menu
public class ImageEffectBase : MonoBehaviour {
	public Shader shader;

	protected virtual void Start (){
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			Debug.LogWarning("Image effects not supported");
			return;
		}
		
		if (!shader || !shader.isSupported)
		{
			enabled = false;
            Debug.LogWarning("Shader not supported");

        }
	}
	
	Material m_Material;
	protected Material material { 
		get {
			if (m_Material == null)
			{
				m_Material = new Material(shader);
				// The material is hidden and never saved, so OnDisable must destroy it itself.
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}
	
	protected virtual void OnDisable() {
		if( m_Material ) {
			DestroyImmediate( m_Material );
		}
	}
}
