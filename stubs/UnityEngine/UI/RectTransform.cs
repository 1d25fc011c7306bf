// Stand-in for UnityEngine.RectTransform (Unity engine replacement, UI and event system): a Transform with a UI
// rectangle from anchors, pivot and size delta; the anchored position is read from and written to localPosition.
namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		// Unity's defaults for a new RectTransform.
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		// The pivot's position relative to the anchor reference point (the anchors interpolated by the pivot).
		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 p = localPosition;
				Vector2 reference = AnchorReference();
				return new Vector2(p.x - reference.x, p.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference();
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
			}
		}

		// In local space, around the pivot: its size is sizeDelta plus the parent's size times the anchor spread.
		public Rect rect
		{
			get
			{
				Vector2 size = m_SizeDelta;
				RectTransform p = parent as RectTransform;
				if (p != null)
				{
					Rect pr = p.rect;
					size += new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y));
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		// A point in the parent's local space; the origin when the parent is not a RectTransform.
		Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if (p == null)
			{
				return Vector2.zero;
			}
			Rect pr = p.rect;
			return new Vector2(pr.x + pr.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
				pr.y + pr.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
		}

		// Bottom-left, top-left, top-right, bottom-right.
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}
	}
}
