// Stand-in for Unity (UnityEngine): the engine side of the UI, nothing laid out or drawn. RectTransform keeps its
// anchors, pivot and size (its rect is sizeDelta around the pivot; anchoredPosition is the local x, y); Canvas
// and CanvasGroup keep their values. The UI stand-in (UnityEngine.UI, EventSystems) builds on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 p;
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p);
			float x0 = -rect.pivot.x * rect.sizeDelta.x, y0 = -rect.pivot.y * rect.sizeDelta.y;
			return p.x >= x0 && p.x < x0 + rect.sizeDelta.x && p.y >= y0 && p.y < y0 + rect.sizeDelta.y;
		}
		// Screen points are taken as world points in the canvas plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			localPoint = new Vector2(p.x, p.y);
			return true;
		}
	}


	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }
		public static void ForceUpdateCanvases() { }
	}

	// A change of interactable or ignoreParentGroups tells the UI behaviours below it (OnCanvasGroupChanged), as in Unity.
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_IgnoreParentGroups;

		public float alpha { get; set; } = 1f;
		public bool interactable { get { return m_Interactable; } set { if (m_Interactable != value) { m_Interactable = value; Changed(); } } }
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { if (m_IgnoreParentGroups != value) { m_IgnoreParentGroups = value; Changed(); } } }

		void Changed()
		{
			foreach (EventSystems.UIBehaviour b in GetComponentsInChildren<EventSystems.UIBehaviour>()) b.CanvasGroupChanged();
		}
	}
}
