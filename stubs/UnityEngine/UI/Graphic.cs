// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity engine replacement, UI and event system): a UI
// element's colour, material and raycast target; Raycast asks the ICanvasRaycastFilter components on it and its
// parents. Nothing is drawn.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		// The nearest enabled Canvas on this object or above it.
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.isActiveAndEnabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		// True unless an enabled ICanvasRaycastFilter on this object or a parent (up to the root canvas, or a
		// canvas that overrides sorting) says the point is not valid.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool last = false;
				foreach (Component c in t.GetComponents<Component>())
				{
					Canvas canvas = c as Canvas;
					if (canvas != null && canvas.enabled && (canvas.overrideSorting || canvas.isRootCanvas))
					{
						last = true;
					}
					ICanvasRaycastFilter filter = c as ICanvasRaycastFilter;
					Behaviour behaviour = c as Behaviour;
					if (filter != null && (behaviour == null || behaviour.enabled) && !filter.IsRaycastLocationValid(sp, eventCamera))
					{
						return false;
					}
				}
				if (last)
				{
					break;
				}
			}
			return true;
		}

		// The default mesh: one quad over the rectangle in the graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;
	}
}
