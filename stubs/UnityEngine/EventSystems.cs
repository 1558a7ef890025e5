// Stand-in for the Unity engine: UnityEngine.EventSystems (the UI event system); no UI geometry is simulated, so raycasts hit nothing unless a test says the pointer is over UI.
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

		// Set by a test or the host to say that the pointer is over a UI element; nothing else sets it.
		public bool PointerOverUI { get; set; }

		public bool IsPointerOverGameObject()
		{
			return PointerOverUI;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return PointerOverUI;
		}

		// Fills raycastResults with the UI under the pointer: empty, or this object when PointerOverUI is set.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			if (PointerOverUI)
			{
				RaycastResult hit = new RaycastResult();
				hit.gameObject = gameObject;
				hit.screenPosition = eventData != null ? eventData.position : Vector2.zero;
				raycastResults.Add(hit);
			}
		}

		private void OnEnable()
		{
			if (s_Current == null) s_Current = this;
		}

		private void OnDisable()
		{
			if (ReferenceEquals(s_Current, this)) s_Current = null;
		}
	}
}
