// Stand-in for UnityEngine.Material (Unity engine replacement, rendering): a shader plus property values by name
// (colours, floats, textures), kept and read back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		int m_RenderQueue = -1;

		Material()
		{
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		// A copy of source: same shader, name and property values.
		public Material(Material source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			m_Shader = source.m_Shader;
			objectName = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// -1 (the default) means the shader's queue.
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		// A property exists when it was set or the shader declares it.
		public bool HasProperty(string name)
		{
			return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name)
				|| (m_Shader != null && m_Shader.Declares(name));
		}

		// Unset values read as the stand-in shader's defaults: white for _Color, zero otherwise.
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : (name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null)
			{
				throw new ArgumentNullException("mat");
			}
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
			m_RenderQueue = mat.m_RenderQueue;
		}
	}
}
