// Stand-in for Unity (UnityEngine): the phone, a device of the stand-in (not a Unity API). Its touch screen takes
// taps, presses and releases on named UI objects, swipes, typed text and several fingers at once, and turns them into
// the EventSystem's pointer events as Unity's touch input does (pointer enter, down, up, click, drag, exit, through
// ExecuteEvents to the object's handlers and up its parents). Screen() prints what is on screen as text.
//
// A target is the name of an active object in the loaded scenes, or a path "Parent/Child" (the end of its path) to
// tell apart objects of one name; "Name#2" is the second of the touchable objects of that name or path, in screen order
// (copies of one prefab, e.g. the elements of a list, have one name). The finger lands on the object itself, at its position (no layout: what might lie
// above it is not considered), unless a CanvasGroup above it has blocksRaycasts off (up to one that ignores its
// parents) or a Canvas above it is disabled: then it is not tappable. The touches go through EventSystem.current
// (none: the screen takes no touches). A missing, inactive, ambiguous or untappable target is reported on the console
// and the call returns false. Inputs happen between frames; the host runs frames after each input. A swipe and a
// multi-touch last a few frames and run them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	public static class Phone
	{
		const int SwipeSteps = 5;
		static PointerEventData finger;

		internal static void Reset()
		{
			finger = null;
			Input.touchCount = 0;
		}

		static bool Fail(string message)
		{
			Console.WriteLine("phone: " + message);
			return false;
		}

		static IEnumerable<GameObject> ActiveObjects()
		{
			foreach (SceneData s in SceneRegistry.AllLoaded())
				foreach (GameObject root in s.roots.ToArray())
					foreach (GameObject g in Lifecycle.Subtree(root, true)) yield return g;
		}

		static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		// Whether a raycast could reach it: no CanvasGroup above blocks raycasts, no Canvas above is disabled.
		static bool Tappable(GameObject go)
		{
			bool groupsDone = false;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				foreach (Canvas c in t.GetComponents<Canvas>())
					if (!c.enabled) return false;
				if (groupsDone) continue;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.blocksRaycasts) return false;
					groupsDone |= g.ignoreParentGroups;
				}
			}
			return true;
		}

		static GameObject Find(string target)
		{
			int pick = 0;
			int hash = (target ?? "").LastIndexOf('#');
			if (hash > 0 && int.TryParse(target.Substring(hash + 1), out pick) && pick > 0) target = target.Substring(0, hash);
			else pick = 0;
			string[] parts = (target ?? "").Trim().Trim('/').Split('/');
			List<GameObject> found = ActiveObjects().Where(g =>
			{
				Transform t = g.transform;
				for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
					if (t == null || t.name != parts[i]) return false;
				return true;
			}).ToList();
			if (found.Count == 0)
			{
				Fail("there is no active object '" + target + "' on screen");
				return null;
			}
			List<GameObject> tappable = found.Where(Tappable).ToList();
			if (tappable.Count == 0)
			{
				Fail("'" + target + "' cannot be touched (a CanvasGroup above it blocks raycasts, or its Canvas is disabled)");
				return null;
			}
			if (pick > tappable.Count)
			{
				Fail("there are only " + tappable.Count + " touchable '" + target + "' on screen");
				return null;
			}
			if (pick > 0) return tappable[pick - 1];
			if (tappable.Count > 1)
			{
				Fail("'" + target + "' is ambiguous, write one of: " + string.Join(", ", tappable.Select(PathOf)) + " (or " + target + "#1..#" + tappable.Count + ")");
				return null;
			}
			return tappable[0];
		}

		static Vector2 PositionOf(GameObject go)
		{
			Vector3 p = go.transform.position;
			return new Vector2(p.x, p.y);
		}

		// The finger goes down on the object, as Unity's touch input module does it.
		static bool Down(GameObject hit, Vector2 position)
		{
			if (finger != null) return Fail("a finger is already down (release it first)");
			EventSystem es = EventSystem.current;
			if (es == null) return Fail("there is no EventSystem: the screen takes no touches");
			var e = new PointerEventData(es)
			{
				pointerId = 0, button = PointerEventData.InputButton.Left, position = position, pressPosition = position,
				delta = Vector2.zero, eligibleForClick = true, useDragThreshold = true, dragging = false,
			};
			finger = e;
			Input.touchCount = 1;
			GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(hit);
			if (selectable != es.currentSelectedGameObject) es.SetSelectedGameObject(null, e);
			e.pointerEnter = hit;
			for (Transform t = hit.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerEnterHandler);
			GameObject pressed = ExecuteEvents.ExecuteHierarchy(hit, e, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
			e.clickCount = 1;
			e.clickTime = Time.unscaledTime;
			e.pointerPress = pressed;
			e.rawPointerPress = hit;
			e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
			if (e.pointerDrag != null) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.initializePotentialDrag);
			return true;
		}

		// The finger moves to a new position: a drag begins past the EventSystem's drag threshold.
		static void Move(Vector2 position)
		{
			PointerEventData e = finger;
			e.delta = position - e.position;
			e.position = position;
			if (e.pointerDrag == null) return;
			if (!e.dragging)
			{
				float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 0;
				if (e.useDragThreshold && (e.pressPosition - position).sqrMagnitude < threshold * threshold) return;
				ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
				e.dragging = true;
			}
			if (e.pointerPress != e.pointerDrag)
			{
				ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
				e.eligibleForClick = false;
				e.pointerPress = null;
				e.rawPointerPress = null;
			}
			ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
		}

		// The finger lifts over the object: up to the pressed object, a click if it is still the one under the finger.
		static void Up(GameObject over)
		{
			PointerEventData e = finger;
			finger = null;
			Input.touchCount = 0;
			e.delta = Vector2.zero;
			ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
			if (e.pointerPress != null && e.eligibleForClick && e.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
				ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerClickHandler);
			e.eligibleForClick = false;
			e.pointerPress = null;
			e.rawPointerPress = null;
			if (e.pointerDrag != null && e.dragging) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
			e.dragging = false;
			e.pointerDrag = null;
			for (Transform t = e.pointerEnter != null ? e.pointerEnter.transform : null; t != null; t = t.parent)
				ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerExitHandler);
			e.pointerEnter = null;
		}

		// A tap: the finger down and up on the target (pointer down, up and click).
		public static bool Tap(string target)
		{
			GameObject go = Find(target);
			if (go == null || !Down(go, PositionOf(go))) return false;
			Up(go);
			return true;
		}

		// The finger down on the target, held until Release.
		public static bool Press(string target)
		{
			GameObject go = Find(target);
			return go != null && Down(go, PositionOf(go));
		}

		// The held finger lifts over the target (a click if it is the one pressed).
		public static bool Release(string target)
		{
			if (finger == null) return Fail("no finger is down");
			GameObject go = Find(target);
			if (go == null) return false;
			Move(PositionOf(go));
			Up(go);
			return true;
		}

		// The topmost active, touchable object with a drag handler: the one in the Canvas of the highest sorting order,
		// then in the scene loaded last, then last in its hierarchy (drawn last). Null if there is none.
		static GameObject DragTarget()
		{
			GameObject best = null;
			int bestOrder = int.MinValue;
			foreach (GameObject g in ActiveObjects())
			{
				if (!ExecuteEvents.CanHandleEvent<IDragHandler>(g) || !Tappable(g)) continue;
				Canvas c = g.GetComponentInParent<Canvas>();
				int order = c != null ? c.sortingOrder : int.MinValue + 1;
				if (order >= bestOrder) { best = g; bestOrder = order; }
			}
			return best;
		}

		// A swipe across the screen (left, right, up or down: half the screen's width or height, from the drag target's
		// position) on the topmost drag handler, in a few steps with a frame after each.
		public static bool Swipe(string direction)
		{
			Vector2 way;
			switch ((direction ?? "").Trim().ToLowerInvariant())
			{
				case "left": way = new Vector2(-UnityEngine.Screen.width / 2f, 0f); break;
				case "right": way = new Vector2(UnityEngine.Screen.width / 2f, 0f); break;
				case "up": way = new Vector2(0f, UnityEngine.Screen.height / 2f); break;
				case "down": way = new Vector2(0f, -UnityEngine.Screen.height / 2f); break;
				default: return Fail("swipe left, right, up or down, not '" + direction + "'");
			}
			GameObject go = DragTarget();
			if (go == null) return Fail("nothing on screen takes a swipe");
			Vector2 start = PositionOf(go);
			if (!Down(go, start)) return false;
			Player.Frame();
			for (int i = 1; i <= SwipeSteps; i++)
			{
				Move(start + way * ((float)i / SwipeSteps));
				Player.Frame();
			}
			Up(go);
			return true;
		}

		// The touch keyboard: a tap on the input field (it takes the focus), then the text typed and the edit ended
		// (onValueChanged, then onEndEdit).
		public static bool Type(string target, string text)
		{
			GameObject go = Find(target);
			if (go == null) return false;
			InputField field = go.GetComponentInParent<InputField>();
			if (field == null) return Fail("'" + target + "' is not an input field");
			if (!Down(go, PositionOf(go))) return false;
			Up(go);
			if (!field.isFocused) return Fail("'" + target + "' does not take input (not interactable)");
			field.KeyboardDone(text ?? "");
			return true;
		}

		// Several fingers on the screen at once (Input.touchCount) for one frame.
		public static bool MultiTouch(int fingers)
		{
			if (finger != null) return Fail("a finger is already down (release it first)");
			Input.touchCount = Math.Max(0, fingers);
			Player.Frame();
			Input.touchCount = 0;
			return true;
		}

		// What is on screen, back to front: each active root object of the loaded scenes that holds a Canvas or a UI
		// graphic or control (by its Canvas's sorting order), with its visible texts and its controls.
		public static string Screen()
		{
			var roots = new List<(GameObject root, int order, int index)>();
			foreach (SceneData s in SceneRegistry.AllLoaded())
				foreach (GameObject root in s.roots.ToArray())
				{
					if (!root.activeInHierarchy) continue;
					Canvas c = root.GetComponentInChildren<Canvas>();
					if (c == null && root.GetComponentInChildren<Graphic>() == null && root.GetComponentInChildren<Selectable>() == null) continue;
					roots.Add((root, c != null ? c.sortingOrder : 0, roots.Count));
				}
			var sb = new StringBuilder();
			foreach (var r in roots.OrderBy(x => x.order).ThenBy(x => x.index))
			{
				sb.Append("== ").Append(r.root.name).Append(" ==\n");
				Print(r.root, sb);
			}
			return sb.Length > 0 ? sb.ToString() : "(nothing on screen)\n";
		}

		static bool Hidden(GameObject g)
		{
			return !g.activeInHierarchy || g.GetComponents<CanvasGroup>().Any(cg => cg.enabled && cg.alpha <= 0f) || g.GetComponents<Canvas>().Any(c => !c.enabled);
		}

		static void Print(GameObject g, StringBuilder sb)
		{
			if (Hidden(g)) return;
			// a scrollbar has no label of its own: what lies under it is printed
			Selectable control = g.GetComponents<Selectable>().FirstOrDefault(x => x.enabled && !(x is Scrollbar));
			if (control != null)
			{
				sb.Append("  ").Append(Describe(control)).Append('\n');
				return;
			}
			Text text = g.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrWhiteSpace(text.text)) sb.Append("  ").Append(Quote(text.text)).Append('\n');
			foreach (Transform child in g.transform.children.ToArray()) Print(child.gameObject, sb);
		}

		static string Describe(Selectable control)
		{
			string name = control.gameObject.name;
			string off = control.IsInteractable() ? "" : " (not interactable)";
			if (control is InputField field)
				return name + ": input " + Quote(field.text) + off;
			if (control is Slider slider)
				return name + ": slider " + slider.value + " (" + slider.minValue + ".." + slider.maxValue + ")" + off;
			if (control is Dropdown dropdown)
				return name + ": dropdown " + (dropdown.value < dropdown.options.Count ? Quote(dropdown.options[dropdown.value].text) : "(empty)") + off;
			string labels = string.Join(" ", Labels(control.gameObject));
			if (control is Toggle toggle)
				return (toggle.isOn ? "[x] " : "[ ] ") + name + (labels.Length > 0 ? " " + labels : "") + off;
			return "[" + name + "]" + (labels.Length > 0 ? " " + labels : "") + off;
		}

		// The visible texts inside a control: its label.
		static IEnumerable<string> Labels(GameObject g)
		{
			if (Hidden(g)) yield break;
			Text text = g.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrWhiteSpace(text.text)) yield return Quote(text.text);
			foreach (Transform child in g.transform.children.ToArray())
				foreach (string s in Labels(child.gameObject)) yield return s;
		}

		static string Quote(string s) { return "\"" + s.Trim().Replace("\r", "").Replace("\n", " / ") + "\""; }
	}
}
