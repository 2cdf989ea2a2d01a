// Stand-in for Unity (UnityEngine.EventSystems): UIBehaviour, the EventSystem and the event data. Pointer events come
// from the stand-in's phone (StandIn/Phone.cs), which sends them through ExecuteEvents as Unity's input module does.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// The base of the UI components: Unity's messages as protected virtual methods.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
		protected virtual void OnCanvasGroupChanged() { }
		internal void CanvasGroupChanged() { OnCanvasGroupChanged(); }
	}

	public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

	// The enabled EventSystem (the first one enabled, as in Unity) is current; the phone sends its touches through it.
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		[SerializeField] int m_DragThreshold = 5;
		GameObject selected;

		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
			set { if (value != null && systems.Remove(value)) systems.Insert(0, value); }
		}

		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
		public GameObject currentSelectedGameObject { get { return selected; } }

		// Selection: the old object gets OnDeselect, the new one OnSelect.
		public void SetSelectedGameObject(GameObject go) { SetSelectedGameObject(go, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject go, BaseEventData eventData)
		{
			if (go == selected) return;
			ExecuteEvents.Execute(selected, eventData, ExecuteEvents.deselectHandler);
			selected = go;
			ExecuteEvents.Execute(selected, eventData, ExecuteEvents.selectHandler);
		}

		protected override void OnEnable() { base.OnEnable(); systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }
	}

	public class BaseEventData
	{
		readonly EventSystem eventSystem;
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
		public bool used { get; private set; }
		public void Use() { used = true; }
		public void Reset() { used = false; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
		// Screen-space canvases: no camera.
		public Camera enterEventCamera { get { return null; } }
		public Camera pressEventCamera { get { return null; } }
	}
}
