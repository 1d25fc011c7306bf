// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine replacement, UI and event system): the current
// event system, its selected object (with select and deselect events) and raycasts against the UI's Graphics.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		// Enabled event systems; the first is current.
		static readonly List<EventSystem> systems = new List<EventSystem>();

		static EventSystem()
		{
			Engine.Resetting += systems.Clear;
		}

		[System.NonSerialized] GameObject m_CurrentSelected;
		[System.NonSerialized] bool m_SelectionGuard;

		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
			set
			{
				if (systems.Remove(value))
				{
					systems.Insert(0, value);
				}
			}
		}

		internal override void EngineEnabled(bool enabled)
		{
			systems.Remove(this);
			if (enabled)
			{
				systems.Add(this);
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		// Sends OnDeselect to the old selection and OnSelect to the new one.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected != m_CurrentSelected)
			{
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
				m_CurrentSelected = selected;
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			}
			m_SelectionGuard = false;
		}

		struct Hit
		{
			internal RaycastResult result;
			internal bool overlay;
			internal int rootIndex;
		}

		// Every enabled raycast-target Graphic on an active object under an enabled canvas whose rectangle contains
		// the pointer's screen position and whose Raycast accepts it; front first: overlay canvases before camera
		// ones, then higher sorting order, later root canvas, later drawn (children after parents, later siblings
		// after earlier ones), nearer.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<Hit> hits = new List<Hit>();
			Canvas[] roots = live.OfType<Canvas>().Where(c => !c.destroyed && c.isActiveAndEnabled && c.isRootCanvas).ToArray();
			for (int i = 0; i < roots.Length; i++)
			{
				int depth = 0;
				Collect(roots[i].transform, roots[i], i, eventData.position, ref depth, hits);
			}
			IEnumerable<Hit> sorted = hits.OrderByDescending(h => h.overlay).ThenByDescending(h => h.result.sortingOrder)
				.ThenByDescending(h => h.rootIndex).ThenByDescending(h => h.result.depth).ThenBy(h => h.result.distance);
			foreach (Hit hit in sorted)
			{
				RaycastResult r = hit.result;
				r.index = raycastResults.Count;
				raycastResults.Add(r);
			}
		}

		static void Collect(Transform t, Canvas root, int rootIndex, Vector2 point, ref int depth, List<Hit> hits)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			Camera cam = root.EventCamera;
			foreach (Graphic g in t.GetComponents<Graphic>())
			{
				if (!g.isActiveAndEnabled)
				{
					continue;
				}
				int order = depth++;
				CanvasRenderer renderer = g.GetComponent<CanvasRenderer>();
				RectTransform rect = g.rectTransform;
				Vector3 world;
				float distance;
				if (!g.raycastTarget || (renderer != null && renderer.cull) || rect == null
					|| !RectTransformUtility.RectangleContainsScreenPoint(rect, point, cam)
					|| !RectTransformUtility.RayToRectangle(rect, point, cam, out world, out distance) || !g.Raycast(point, cam))
				{
					continue;
				}
				Canvas canvas = g.canvas;
				GraphicRaycaster module = canvas.GetComponent<GraphicRaycaster>() ?? root.GetComponent<GraphicRaycaster>();
				RaycastResult result = new RaycastResult
				{
					gameObject = g.gameObject,
					module = module,
					distance = cam == null ? 0f : distance,
					depth = order,
					sortingOrder = canvas.SortingCanvas.sortingOrder,
					worldPosition = world,
					screenPosition = point,
				};
				hits.Add(new Hit { result = result, overlay = cam == null, rootIndex = rootIndex });
			}
			foreach (Transform child in t.children.ToArray())
			{
				Collect(child, root, rootIndex, point, ref depth, hits);
			}
		}
	}
}
