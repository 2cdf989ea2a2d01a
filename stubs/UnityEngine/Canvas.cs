// Stand-in for Unity (UnityEngine): the engine side of the UI, nothing laid out or drawn. RectTransform keeps its
// anchors, pivot and size (its rect is sizeDelta around the pivot; anchoredPosition is the local x, y); Canvas,
// CanvasGroup and CanvasRenderer keep their values. The UI stand-in (UnityEngine.UI, EventSystems) builds on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
		}
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			float x0 = -pivot.x * sizeDelta.x, y0 = -pivot.y * sizeDelta.y, x1 = x0 + sizeDelta.x, y1 = y0 + sizeDelta.y;
			fourCornersArray[0] = new Vector3(x0, y0, 0f);
			fourCornersArray[1] = new Vector3(x0, y1, 0f);
			fourCornersArray[2] = new Vector3(x1, y1, 0f);
			fourCornersArray[3] = new Vector3(x1, y0, 0f);
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
		public void ForceUpdateRectTransforms() { }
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

	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
		public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		public Color GetColor() { return color; }
		public void SetColor(Color value) { color = value; }
		public float GetAlpha() { return color.a; }
		public void SetAlpha(float alpha) { Color c = color; c.a = alpha; color = c; }
		public bool cull { get; set; }
		public void Clear() { }
		Color color = Color.white;
	}
}
