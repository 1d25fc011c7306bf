// Stand-in for UnityEngine.Shader (Unity engine replacement, rendering): named shader stand-ins that know their
// property names, and the global shader values, kept and readable back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

		// Every stand-in shader declares _Color and _MainTex.
		HashSet<string> m_Properties = new HashSet<string> { "_Color", "_MainTex" };

		static Shader()
		{
			Engine.Resetting += () =>
			{
				byName.Clear();
				globalColors.Clear();
			};
		}

		Shader()
		{
		}

		/// <summary>Stand-in only: makes the shader that Shader.Find(name) returns, declaring these property names.</summary>
		public static Shader Create(string name, params string[] propertyNames)
		{
			Shader shader = new Shader();
			shader.objectName = name;
			shader.m_Properties.UnionWith(propertyNames);
			byName[name] = shader;
			return shader;
		}

		// Every name finds a stand-in (no shader assets exist here), the same object for the same name.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Shader shader;
			if (byName.TryGetValue(name, out shader) && shader != null)
			{
				return shader;
			}
			return Create(name);
		}

		public bool isSupported
		{
			get { return true; }
		}

		public int renderQueue
		{
			get { return 2000; }
		}

		internal bool Declares(string property)
		{
			return m_Properties.Contains(property);
		}

		// An unset global reads as clear (all zero).
		public static void SetGlobalColor(string name, Color value) { globalColors[name] = value; }
		public static Color GetGlobalColor(string name) { Color c; return globalColors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
	}
}
