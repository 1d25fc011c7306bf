// Stand-in for UnityEngine.Canvas (Unity engine replacement, UI and event system): render mode, camera and sorting
// order, which decide how the event system raycasts the Graphics below it.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		Camera m_Camera;
		int m_SortingOrder;
		bool m_OverrideSorting;
		float m_ScaleFactor = 1f;

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		// A nested canvas sorts with its root canvas unless this is set.
		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}

		public bool isRootCanvas
		{
			get { return ParentCanvas() == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Canvas c = ParentCanvas(); c != null; c = c.ParentCanvas())
				{
					root = c;
				}
				return root;
			}
		}

		// The nearest enabled canvas above this one.
		Canvas ParentCanvas()
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				Canvas c = t.GetComponent<Canvas>();
				if (c != null && c.enabled)
				{
					return c;
				}
			}
			return null;
		}

		// The camera events are raycast with: none for an overlay canvas (or a camera canvas without a camera).
		internal Camera EventCamera
		{
			get
			{
				Canvas root = rootCanvas;
				return root.m_RenderMode == RenderMode.ScreenSpaceOverlay ? null : root.m_Camera;
			}
		}

		// The canvas whose sorting order applies to this one's graphics.
		internal Canvas SortingCanvas
		{
			get
			{
				Canvas c = this;
				while (!c.m_OverrideSorting && c.ParentCanvas() != null)
				{
					c = c.ParentCanvas();
				}
				return c;
			}
		}
	}
}
