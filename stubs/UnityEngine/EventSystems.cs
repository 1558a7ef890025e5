// Stand-in for the Unity engine: UnityEngine.EventSystems (the UI event system); a touch presses the UI image under it (rectangles of the screen canvas), and the same image is the UI that the pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public enum EventTriggerType
	{
		BeginDrag = 13,
		EndDrag = 14
	}

	// The scene's event trigger: the callbacks set in it for the events the event system sends to its object.
	public class EventTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers)
			{
				if (entry.eventID == id) entry.callback.Invoke(eventData);
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}

	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public bool used { get; private set; }

		public void Use()
		{
			used = true;
		}

		public GameObject selectedObject { get; set; }

		protected EventSystem eventSystem { get { return m_EventSystem; } }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int pointerId { get; set; }
		public GameObject pointerPress { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public Vector2 screenPosition;
	}

	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;

		// The scene's event system. A scene without one gets one on first use, as every scene with UI has one.
		public static EventSystem current
		{
			get
			{
				if (s_Current == null)
				{
					s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
				}
				return s_Current;
			}
			set { s_Current = value; }
		}

		// Whether the first touch (the mouse follows it) is over a UI image that takes it.
		public bool IsPointerOverGameObject()
		{
			return HitAt(Input.mousePosition) != null;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return IsPointerOverGameObject();
		}

		// Fills raycastResults with the UI under the pointer: the top-most image that takes it, if any.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			GameObject hit = HitAt(eventData.position);
			if (hit != null) raycastResults.Add(new RaycastResult { gameObject = hit, screenPosition = eventData.position });
		}

		private void OnEnable()
		{
			if (s_Current == null) s_Current = this;
		}

		private GameObject m_Pressed;
		private UI.ScrollRect m_DragScroll;
		private bool m_Dragging;
		private Vector2 m_PressPosition;

		// Pixels a finger moves before a press becomes a drag (Unity's default).
		public int pixelDragThreshold = 10;

		// The input module's part for the first touch: a touch that begins over the screen's UI sends OnPointerDown
		// to the first handler up from the image it hits; its end sends OnPointerUp there, and clicks a Button
		// released over the same place.
		private void Update()
		{
			if (!ReferenceEquals(s_Current, this) || Input.touchCount == 0) return;
			Touch touch = Input.GetTouch(0);
			PointerEventData data = new PointerEventData(this);
			data.position = touch.position;
			data.delta = touch.deltaPosition;
			if (touch.phase == TouchPhase.Began)
			{
				GameObject hit = HitAt(touch.position);
				m_Pressed = PressTarget(hit);
				m_DragScroll = hit != null ? hit.GetComponentInParent<UI.ScrollRect>() : null;
				if (m_DragScroll != null && !m_DragScroll.enabled) m_DragScroll = null;
				m_Dragging = false;
				m_PressPosition = touch.position;
				if (m_Pressed == null) return;
				data.pointerPress = m_Pressed;
				foreach (IPointerDownHandler handler in m_Pressed.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				// A drag goes to the scroll view under the press, which takes the touch from the pressed card or
				// button (it gets OnPointerUp then); a press that became a drag clicks nothing.
				if (!m_Dragging && (touch.position - m_PressPosition).magnitude >= pixelDragThreshold)
				{
					m_Dragging = true;
					if (m_DragScroll == null) return;
					foreach (IBeginDragHandler handler in m_DragScroll.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
					if (m_Pressed != null)
					{
						foreach (IPointerUpHandler handler in m_Pressed.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
						m_Pressed = null;
					}
				}
				if (m_Dragging && m_DragScroll != null) m_DragScroll.Drag(touch.deltaPosition, false);
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (m_DragScroll != null) m_DragScroll.Drag(Vector2.zero, true);
				if (m_DragScroll != null && m_Dragging)
				{
					foreach (IEndDragHandler handler in m_DragScroll.GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
				}
				m_DragScroll = null;
				if (m_Pressed == null) return;
				GameObject pressed = m_Pressed;
				m_Pressed = null;
				data.pointerPress = pressed;
				foreach (IPointerUpHandler handler in pressed.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
				UI.Button button = pressed.GetComponent<UI.Button>();
				if (button != null && touch.phase == TouchPhase.Ended && !m_Dragging && PressTarget(HitAt(touch.position)) == pressed) button.Press();
			}
		}

		// The first object up from the hit that takes a press: a pointer-down handler or a control.
		public static GameObject PressTarget(GameObject hit)
		{
			for (Transform t = hit != null ? hit.transform : null; t != null; t = t.parent)
			{
				if (t.GetComponent<IPointerDownHandler>() != null || t.GetComponent<UI.Selectable>() != null) return t.gameObject;
			}
			return null;
		}

		// The top-most active image of a screen canvas (the last drawn) whose rectangle holds the screen point.
		public static GameObject HitAt(Vector2 point)
		{
			GameObject hit = null;
			foreach (GameObject go in EngineCore.HierarchyOrder())
			{
				if (!go.activeInHierarchy) continue;
				UI.Graphic graphic = go.GetComponent<UI.Image>() ?? (UI.Graphic)go.GetComponent<UI.RawImage>();
				if (graphic != null && graphic.enabled && ScreenRect(go.transform as RectTransform).Contains(point) && RaycastValid(go, point) && Unmasked(go, point)) hit = go;
			}
			return hit;
		}

		// Whether the point lies inside the rectangle of every mask that clips the object (a scroll view's rows).
		public static bool Unmasked(GameObject go, Vector2 point)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (t.GetComponent<UI.RectMask2D>() != null && !ScreenRect(t as RectTransform).Contains(point)) return false;
			}
			return true;
		}

		// The raycast filters on the object and its parents may let the point through (e.g. a hole in an overlay).
		private static bool RaycastValid(GameObject go, Vector2 point)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				foreach (ICanvasRaycastFilter filter in t.GetComponents<ICanvasRaycastFilter>())
				{
					if (!filter.IsRaycastLocationValid(point, null)) return false;
				}
			}
			return true;
		}

		// A screen canvas's element in screen pixels: its canvas (the top RectTransform) spans the screen.
		public static Rect ScreenRect(RectTransform rect)
		{
			if (rect == null) return new Rect(0f, 0f, -1f, -1f);
			RectTransform canvas = rect;
			for (Transform t = rect.parent; t != null; t = t.parent)
			{
				canvas = t as RectTransform;
				if (canvas == null) return new Rect(0f, 0f, -1f, -1f);
			}
			float scale = canvas.sizeDelta.x > 0f ? Screen.width / canvas.sizeDelta.x : 1f;
			Vector3 offset = (rect.position - canvas.position) * scale;
			Vector3 size = Vector3.Scale(rect.lossyScale, new Vector3(rect.sizeDelta.x, rect.sizeDelta.y, 0f)) * scale;
			return new Rect(Screen.width * 0.5f + offset.x - rect.pivot.x * size.x, Screen.height * 0.5f + offset.y - rect.pivot.y * size.y, size.x, size.y);
		}

		private void OnDisable()
		{
			if (ReferenceEquals(s_Current, this)) s_Current = null;
		}
	}
}
