// Stand-in for UnityEngine.Renderer (Unity engine replacement, rendering): enabled flag, materials with Unity's
// instancing rule, shadow and sorting settings, and world bounds; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
		bool m_ReceiveShadows = true;
		bool m_UseLightProbes = true;
		string m_SortingLayerName = "Default";
		int m_SortingOrder;
		// Materials this renderer instantiated itself (a clone of the object makes its own again).
		[NonSerialized] List<Material> instances = new List<Material>();

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// ---- materials ----

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading gives this renderer's own copy of the first material, made on first read and named
		// "<name> (Instance)"; the shared material itself is left untouched.
		public Material material
		{
			get { return Instantiated(0); }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = Instantiated(i);
				}
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instantiated(int index)
		{
			if (index >= m_Materials.Length)
			{
				return null;
			}
			Material shared = m_Materials[index];
			if (shared == null || instances.Contains(shared))
			{
				return shared;
			}
			Material copy = new Material(shared);
			copy.name = shared.name + " (Instance)";
			instances.Add(copy);
			m_Materials[index] = copy;
			return copy;
		}

		// ---- shadows, light probes, sorting ----

		public bool castShadows
		{
			get { return m_CastShadows != ShadowCastingMode.Off; }
			set { m_CastShadows = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
		}

		public bool receiveShadows
		{
			get { return m_ReceiveShadows; }
			set { m_ReceiveShadows = value; }
		}

		public bool useLightProbes
		{
			get { return m_UseLightProbes; }
			set { m_UseLightProbes = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		// ---- bounds ----

		// The world-space box around what the renderer draws: its mesh's bounds through the transform,
		// or a unit box at the position when it has no mesh.
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh();
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.one);
				}
				return TransformBounds(mesh.bounds, transform.localToWorldMatrix);
			}
		}

		internal virtual Mesh BoundsMesh()
		{
			return null;
		}

		static Bounds TransformBounds(Bounds local, Matrix4x4 m)
		{
			Vector3 center = m.MultiplyPoint3x4(local.center), e = local.extents;
			// Each world axis extent is the sum of the absolute matrix entries times the local extents.
			Vector3 extents = new Vector3(
				Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
				Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
				Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
			return new Bounds(center, extents * 2f);
		}
	}
}
