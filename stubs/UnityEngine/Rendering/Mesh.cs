// Stand-in for UnityEngine.Mesh (Unity engine replacement, rendering): keeps vertex channels, sub-mesh triangles,
// bind poses and bone weights, with Unity's copy-in/copy-out arrays, index checks, bounds, normals and CombineMeshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight : IEquatable<BoneWeight>
	{
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;

		public bool Equals(BoneWeight o)
		{
			return weight0 == o.weight0 && weight1 == o.weight1 && weight2 == o.weight2 && weight3 == o.weight3
				&& boneIndex0 == o.boneIndex0 && boneIndex1 == o.boneIndex1 && boneIndex2 == o.boneIndex2 && boneIndex3 == o.boneIndex3;
		}

		public override bool Equals(object other) { return other is BoneWeight && Equals((BoneWeight)other); }
		public override int GetHashCode() { return HashCode.Combine(weight0, boneIndex0, weight1, boneIndex1, weight2, boneIndex2, weight3, boneIndex3); }
		public static bool operator ==(BoneWeight a, BoneWeight b) { return a.Equals(b); }
		public static bool operator !=(BoneWeight a, BoneWeight b) { return !a.Equals(b); }
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		Bounds m_Bounds;
		bool m_Readable = true;

		public Mesh()
		{
		}

		public bool isReadable
		{
			get { return m_Readable; }
		}

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		// ---- channels: the getter returns a copy, the setter stores a copy ----

		bool CanRead(string channel)
		{
			if (!m_Readable)
			{
				Debug.LogError("Not allowed to access " + channel + " on mesh '" + name + "' (isReadable is false; Read/Write must be enabled in import settings)");
			}
			return m_Readable;
		}

		static T[] Copy<T>(T[] a)
		{
			return a == null ? new T[0] : (T[])a.Clone();
		}

		// Per-vertex channels must match the vertex count (an empty array clears the channel).
		T[] SetChannel<T>(T[] current, T[] value, string channel)
		{
			if (value == null || value.Length == 0)
			{
				return new T[0];
			}
			if (value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return current;
			}
			return (T[])value.Clone();
		}

		public Vector3[] vertices
		{
			get { return CanRead("vertices") ? Copy(m_Vertices) : new Vector3[0]; }
			set
			{
				Vector3[] v = Copy(value);
				int oldCount = m_Vertices.Length;
				foreach (int[] sub in m_SubMeshes)
				{
					foreach (int index in sub)
					{
						if (index >= v.Length)
						{
							Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
							return;
						}
					}
				}
				m_Vertices = v;
				// A changed vertex count resizes the other vertex channels that are present.
				if (v.Length != oldCount)
				{
					Resize(ref m_Normals, v.Length);
					Resize(ref m_UV, v.Length);
					Resize(ref m_Colors, v.Length);
					Resize(ref m_BoneWeights, v.Length);
				}
				if (oldCount == 0)
				{
					RecalculateBounds();
				}
			}
		}

		static void Resize<T>(ref T[] channel, int count)
		{
			if (channel.Length > 0)
			{
				Array.Resize(ref channel, count);
			}
		}

		public Vector3[] normals
		{
			get { return CanRead("normals") ? Copy(m_Normals) : new Vector3[0]; }
			set { m_Normals = SetChannel(m_Normals, value, "normals"); }
		}

		public Vector2[] uv
		{
			get { return CanRead("uv") ? Copy(m_UV) : new Vector2[0]; }
			set { m_UV = SetChannel(m_UV, value, "uv"); }
		}

		public Color[] colors
		{
			get { return CanRead("colors") ? Copy(m_Colors) : new Color[0]; }
			set { m_Colors = SetChannel(m_Colors, value, "colors"); }
		}

		public Color32[] colors32
		{
			get { return CanRead("colors32") ? Array.ConvertAll(m_Colors, c => (Color32)c) : new Color32[0]; }
			set { m_Colors = SetChannel(m_Colors, value == null ? null : Array.ConvertAll(value, c => (Color)c), "colors32"); }
		}

		public BoneWeight[] boneWeights
		{
			get { return CanRead("boneWeights") ? Copy(m_BoneWeights) : new BoneWeight[0]; }
			set { m_BoneWeights = SetChannel(m_BoneWeights, value, "boneWeights"); }
		}

		public Matrix4x4[] bindposes
		{
			get { return Copy(m_Bindposes); }
			set { m_Bindposes = Copy(value); }
		}

		// ---- triangles and sub-meshes ----

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				if (value < 0)
				{
					Debug.LogError("Mesh.subMeshCount can't be negative");
					return;
				}
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				if (m_SubMeshes.Count > value)
				{
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
				}
			}
		}

		// All sub-meshes' triangles, one after the other. Assigning sets subMeshCount to 1.
		public int[] triangles
		{
			get
			{
				if (!CanRead("triangles"))
				{
					return new int[0];
				}
				List<int> all = new List<int>();
				foreach (int[] sub in m_SubMeshes)
				{
					all.AddRange(sub);
				}
				return all.ToArray();
			}
			set
			{
				int[] t = Copy(value);
				if (CheckTriangles(t))
				{
					m_SubMeshes = new List<int[]> { t };
					RecalculateBounds();
				}
			}
		}

		bool CheckTriangles(int[] t)
		{
			if (t.Length % 3 != 0)
			{
				Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
				return false;
			}
			foreach (int index in t)
			{
				if (index < 0 || index >= m_Vertices.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + m_Vertices.Length);
					return false;
				}
			}
			return true;
		}

		// ---- operations ----

		// Removes the vertex data and the triangles; the sub-mesh count stays.
		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_BoneWeights = new BoneWeight[0];
			for (int i = 0; i < m_SubMeshes.Count; i++)
			{
				m_SubMeshes[i] = new int[0];
			}
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the normalised sum of its triangles' face normals weighted by their area (the
		// cross product of two edges; Unity's clockwise winding faces the viewer).
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] sub in m_SubMeshes)
			{
				for (int i = 0; i + 2 < sub.Length; i += 3)
				{
					Vector3 a = m_Vertices[sub[i]], b = m_Vertices[sub[i + 1]], c = m_Vertices[sub[i + 2]];
					Vector3 face = Vector3.Cross(b - a, c - a);
					n[sub[i]] += face;
					n[sub[i + 1]] += face;
					n[sub[i + 2]] += face;
				}
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = Vector3.Normalize(n[i]);
			}
			m_Normals = n;
		}

		// Bytes of the kept arrays (for Profiler.GetRuntimeMemorySize).
		internal int DataSize()
		{
			int indices = 0;
			foreach (int[] sub in m_SubMeshes)
			{
				indices += sub.Length;
			}
			return m_Vertices.Length * 12 + m_Normals.Length * 12 + m_UV.Length * 8 + m_Colors.Length * 16
				+ m_BoneWeights.Length * 32 + m_Bindposes.Length * 64 + indices * 4;
		}

		/// <summary>
		/// An empty body here; in Unity this only switches the mesh to dynamic graphics buffers for
		/// frequent updates, which changes none of the data this class keeps.
		/// </summary>
		public void MarkDynamic()
		{
		}

		// Sends the data to the graphics side; markNoLongerReadable frees the script-side copy.
		public void UploadMeshData(bool markNoLongerReadable)
		{
			// Unity frees the script-side copy, but this stub keeps every array (DataSize still
			// counts them) and only turns isReadable off. After that, the channel and triangle
			// getters log an error and return empty arrays.
			if (markNoLongerReadable)
			{
				m_Readable = false;
			}
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			CombineMeshes(combine, true, true);
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
		{
			CombineMeshes(combine, mergeSubMeshes, true);
		}

		/// <summary>
		/// This stub ignores hasLightmapData. In Unity it makes the combined lightmap UVs use each
		/// instance's lightmapScaleOffset, which the CombineInstance here does not have.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData = false)
		{
			List<CombineInstance> parts = new List<CombineInstance>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
				{
					Debug.LogError("Combine mesh instance is null");
					continue;
				}
				if (ci.subMeshIndex < 0 || ci.subMeshIndex >= ci.mesh.subMeshCount)
				{
					Debug.LogError("Submesh index " + ci.subMeshIndex + " is invalid for mesh '" + ci.mesh.name + "'");
					continue;
				}
				parts.Add(ci);
			}
			// A channel is kept when any part has it; parts without it add default values (white for colours).
			bool hasNormals = parts.Exists(p => p.mesh.m_Normals.Length > 0);
			bool hasUV = parts.Exists(p => p.mesh.m_UV.Length > 0);
			bool hasColors = parts.Exists(p => p.mesh.m_Colors.Length > 0);
			bool hasWeights = parts.Exists(p => p.mesh.m_BoneWeights.Length > 0);
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<Color> col = new List<Color>();
			List<BoneWeight> bw = new List<BoneWeight>();
			List<Matrix4x4> poses = new List<Matrix4x4>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in parts)
			{
				Mesh m = ci.mesh;
				int count = m.m_Vertices.Length, vertexOffset = v.Count, boneOffset = poses.Count;
				Matrix4x4 matrix = useMatrices ? ci.transform : Matrix4x4.identity;
				Matrix4x4 inverse = matrix.inverse;
				for (int i = 0; i < count; i++)
				{
					v.Add(matrix.MultiplyPoint3x4(m.m_Vertices[i]));
					if (hasNormals)
					{
						Vector3 nv = i < m.m_Normals.Length ? m.m_Normals[i] : Vector3.zero;
						// Normals go through the inverse transpose so non-uniform scale keeps them perpendicular.
						n.Add(Vector3.Normalize(new Vector3(
							inverse.m00 * nv.x + inverse.m10 * nv.y + inverse.m20 * nv.z,
							inverse.m01 * nv.x + inverse.m11 * nv.y + inverse.m21 * nv.z,
							inverse.m02 * nv.x + inverse.m12 * nv.y + inverse.m22 * nv.z)));
					}
					if (hasUV)
					{
						uv.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
					}
					if (hasColors)
					{
						col.Add(i < m.m_Colors.Length ? m.m_Colors[i] : Color.white);
					}
					if (hasWeights)
					{
						// Bone indices move past the bind poses of the parts before, whose bind poses come first.
						BoneWeight w = i < m.m_BoneWeights.Length ? m.m_BoneWeights[i] : new BoneWeight();
						w.boneIndex0 += boneOffset;
						w.boneIndex1 += boneOffset;
						w.boneIndex2 += boneOffset;
						w.boneIndex3 += boneOffset;
						bw.Add(w);
					}
				}
				poses.AddRange(m.m_Bindposes);
				int[] source = m.m_SubMeshes[ci.subMeshIndex];
				int[] shifted = new int[source.Length];
				for (int i = 0; i < source.Length; i++)
				{
					shifted[i] = source[i] + vertexOffset;
				}
				if (mergeSubMeshes)
				{
					merged.AddRange(shifted);
				}
				else
				{
					subs.Add(shifted);
				}
			}
			if (mergeSubMeshes)
			{
				subs.Add(merged.ToArray());
			}
			m_Vertices = v.ToArray();
			m_Normals = n.ToArray();
			m_UV = uv.ToArray();
			m_Colors = col.ToArray();
			m_BoneWeights = bw.ToArray();
			m_Bindposes = poses.ToArray();
			m_SubMeshes = subs;
			RecalculateBounds();
		}
	}
}
