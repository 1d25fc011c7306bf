// Stand-in for UnityEngine.Camera (Unity engine replacement, physics): Camera.main, perspective projection and world/screen/viewport conversions from its transform; render settings kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();

		[SerializeField] float m_Depth;
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] float m_FarClipPlane = 1000f;
		[SerializeField] Color m_BackgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
		[SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
		[SerializeField] RenderTexture m_TargetTexture;
		[SerializeField] bool m_OcclusionCulling = true;
		[SerializeField] DepthTextureMode m_DepthTextureMode;

		// Script-set overrides, not serialized in Unity either.
		[NonSerialized] float m_Aspect;
		[NonSerialized] bool m_AspectSet;
		[NonSerialized] Matrix4x4 m_Projection;
		[NonSerialized] bool m_ProjectionSet;

		public Camera()
		{
			all.Add(this);
		}

		// The first enabled camera, in creation order, on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c.destroyed);
				foreach (Camera c in all)
				{
					if (c.go != null && c.enabled && c.go.activeInHierarchy && c.go.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public float depth
		{
			get { return m_Depth; }
			set { m_Depth = value; }
		}

		// The vertical field of view in degrees.
		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		// Width over height of the screen unless a script set it.
		public float aspect
		{
			get { return m_AspectSet ? m_Aspect : (float)Screen.width / Screen.height; }
			set
			{
				m_Aspect = value;
				m_AspectSet = true;
			}
		}

		public float nearClipPlane
		{
			get { return m_NearClipPlane; }
			set { m_NearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		// Matrix4x4.Perspective of fieldOfView, aspect and the clip planes unless a script set a matrix.
		public Matrix4x4 projectionMatrix
		{
			get { return m_ProjectionSet ? m_Projection : Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane); }
			set
			{
				m_Projection = value;
				m_ProjectionSet = true;
			}
		}

		// Camera space is right-handed as in OpenGL: the camera looks down its -z.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
		}

		public Color backgroundColor
		{
			get { return m_BackgroundColor; }
			set { m_BackgroundColor = value; }
		}

		public CameraClearFlags clearFlags
		{
			get { return m_ClearFlags; }
			set { m_ClearFlags = value; }
		}

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		public RenderingPath renderingPath
		{
			get { return m_RenderingPath; }
			set { m_RenderingPath = value; }
		}

		public RenderTexture targetTexture
		{
			get { return m_TargetTexture; }
			set { m_TargetTexture = value; }
		}

		public bool useOcclusionCulling
		{
			get { return m_OcclusionCulling; }
			set { m_OcclusionCulling = value; }
		}

		public DepthTextureMode depthTextureMode
		{
			get { return m_DepthTextureMode; }
			set { m_DepthTextureMode = value; }
		}

		// Nothing is drawn.
		public void Render()
		{
		}

		// ---- conversions: x and y in viewport (0..1) or screen pixels, z the distance in world units in front of the camera ----

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector4 clip = projectionMatrix * worldToCameraMatrix * new Vector4(position.x, position.y, position.z, 1f);
			float w = clip.w != 0f ? clip.w : 1e-7f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, Vector3.Dot(position - transform.position, transform.forward));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// The ray starts on the near clip plane, as in Unity.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near, far;
			Unproject(position, out near, out far);
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewport(position));
		}

		static Vector3 ScreenToViewport(Vector3 p)
		{
			return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		}

		// The world points on the near and far clip planes under a viewport point.
		void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 clipToWorld = (projectionMatrix * worldToCameraMatrix).inverse;
			float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
			near = Homogeneous(clipToWorld * new Vector4(x, y, -1f, 1f));
			far = Homogeneous(clipToWorld * new Vector4(x, y, 1f, 1f));
		}

		static Vector3 Homogeneous(Vector4 v)
		{
			float w = v.w != 0f ? v.w : 1e-7f;
			return new Vector3(v.x / w, v.y / w, v.z / w);
		}
	}
}
