// Stand-in for the Unity engine: RectTransform (UI rectangle: anchors, pivot, size, anchored position).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		Rect ParentRect() { return _parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }

		public Rect rect
		{
			get
			{
				Rect p = ParentRect();
				float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * p.width, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * p.height;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		// The pivot's place relative to the anchors' reference point in the parent's rectangle.
		Vector2 Reference()
		{
			Rect p = ParentRect();
			return new Vector2(p.x + (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x) * p.width, p.y + (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y) * p.height);
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 r = Reference(); return new Vector2(localPosition.x - r.x, localPosition.y - r.y); }
			set { Vector2 r = Reference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
		}
	}
}
