// Stand-in for UnityEngine.RectTransform, Canvas, CanvasGroup, CanvasRenderer (Unity 5.x), headless: rect layout maths on the Transform; canvases hold their settings.
namespace UnityEngine
{
	// anchoredPosition is the pivot's offset from the anchor reference point in the parent's rect, kept in localPosition.
	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 anchorMin { get => m_AnchorMin; set { var a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get => m_AnchorMax; set { var a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

		public Rect rect
		{
			get
			{
				var p = ParentRect();
				float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * p.width, h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * p.height;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public Vector2 anchoredPosition
		{
			get { var r = AnchorReference(); var l = localPosition; return new Vector2(l.x - r.x, l.y - r.y); }
			set { var r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
		}

		/// <summary>
		/// A parent that is not a RectTransform counts as a zero-size rect at the origin, so a
		/// top-level rect is just sizeDelta placed about its pivot. In Unity, a screen-space root
		/// canvas is sized to the screen instead.
		/// </summary>
		Rect ParentRect() { var p = parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); }
		Vector2 AnchorReference()
		{
			var p = ParentRect();
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x, ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(p.x + ax * p.width, p.y + ay * p.height);
		}
	}

	public sealed class Canvas : Behaviour
	{
		[SerializeField] Camera m_Camera;
		[SerializeField] float m_PlaneDistance = 100f;
		public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
		public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true, m_IgnoreParentGroups;
		public float alpha { get => m_Alpha; set => m_Alpha = value; }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
	}

	// The colour (alpha included) the canvas multiplies into this element's vertices.
	public sealed class CanvasRenderer : Component
	{
		[SerializeField] Color m_Color = Color.white;
		public Color GetColor() => m_Color;
		public void SetColor(Color color) { m_Color = color; }
		public float GetAlpha() => m_Color.a;
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
	}
}
