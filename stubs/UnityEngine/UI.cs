// Stand-in for the Unity engine: UnityEngine.UI graphics and controls, which keep their values (colours, texts, fills, alphas) and draw nothing.
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	// The per-graphic render state the UI keeps; here its colour and alpha.
	public sealed class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;

		public void SetAlpha(float alpha)
		{
			m_Color.a = alpha;
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public Color GetColor()
		{
			return m_Color;
		}
	}
}

namespace UnityEngine
{
	// A component that decides whether a screen point over its graphic takes the touch.
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;
		private CanvasRenderer m_CanvasRenderer;
		private IEnumerator m_Fade;
		private float m_FadeTargetAlpha = -1f;
		private float m_FadeDuration;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// Unity adds one to every graphic's object; here it is added on first use.
		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null)
				{
					m_CanvasRenderer = GetComponent<CanvasRenderer>();
					if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
				}
				return m_CanvasRenderer;
			}
		}

		// The alpha the last CrossFadeAlpha aims at (-1 before any) and its duration in seconds.
		public float CrossFadeTargetAlpha { get { return m_FadeTargetAlpha; } }
		public float CrossFadeDuration { get { return m_FadeDuration; } }

		// Fades the canvas renderer's alpha to alpha over duration seconds (scaled time unless ignoreTimeScale).
		// As in Unity, an inactive graphic, or a zero duration, takes the target at once.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			m_FadeTargetAlpha = alpha;
			m_FadeDuration = duration;
			if (m_Fade != null)
			{
				StopCoroutine(m_Fade);
				m_Fade = null;
			}
			float start = canvasRenderer.GetAlpha();
			if (start == alpha) return;
			if (duration <= 0f || !isActiveAndEnabled)
			{
				canvasRenderer.SetAlpha(alpha);
				return;
			}
			m_Fade = Fade(start, alpha, duration, ignoreTimeScale);
			StartCoroutine(m_Fade);
		}

		private IEnumerator Fade(float from, float to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRenderer.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
			canvasRenderer.SetAlpha(to);
			m_Fade = null;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get; set; }

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; }
		}
	}

	public class Text : MaskableGraphic
	{
		private string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class Selectable : UIBehaviour
	{
		private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		// Whether the control takes input now: interactable and active.
		public virtual bool IsInteractable()
		{
			return m_Interactable && isActiveAndEnabled;
		}
	}

	public class Button : Selectable
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		// What a tap on the button does: onClick runs when the button is active and interactable.
		public void Press()
		{
			if (!IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	// Clips the UI under this object to its rectangle: what lies outside takes no touch.
	public class RectMask2D : UIBehaviour
	{
	}

	// Keeps inertia and velocity: a finger's drag moves the content, a velocity carries it on, slowing with
	// decelerationRate while inertia is on and stopping at once when it is off; a content larger than the view
	// is kept covering it (the clamped movement). onValueChanged tells of each move of the content, with its
	// normalized position (0 to 1 along the scroll range; 0 at the left and at the bottom).
	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		private Vector2 m_Velocity;
		private Vector2 m_PrevPosition;

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public Vector2 normalizedPosition
		{
			get
			{
				RectTransform view = transform as RectTransform;
				Vector2 normalized = Vector2.zero;
				if (content == null || view == null) return normalized;
				for (int axis = 0; axis < 2; axis++)
				{
					float half = (content.sizeDelta[axis] - view.sizeDelta[axis]) * 0.5f;
					if (half > 0f) normalized[axis] = Mathf.Clamp01((half + Centred(view, axis) - content.anchoredPosition[axis]) / (2f * half));
				}
				return normalized;
			}
		}

		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		private bool m_Dragging;

		// A finger dragging over the scroll view (sent by the event system): the content follows it, and the
		// speed it had carries it on after the release.
		internal void Drag(Vector2 delta, bool ended)
		{
			m_Dragging = !ended;
			if (ended || content == null || !isActiveAndEnabled) return;
			if (!horizontal) delta.x = 0f;
			if (!vertical) delta.y = 0f;
			content.anchoredPosition += delta;
			float dt = Time.unscaledDeltaTime;
			m_Velocity = dt > 0f ? delta / dt : Vector2.zero;
		}

		// The content's position that puts its centre on the view's centre (their pivots may lie elsewhere).
		private float Centred(RectTransform view, int axis)
		{
			return (0.5f - view.pivot[axis]) * view.sizeDelta[axis] - (0.5f - content.pivot[axis]) * content.sizeDelta[axis];
		}

		// Keeps a content larger than the view covering it, along each axis (the view is this object's rect).
		private void Clamp()
		{
			RectTransform view = transform as RectTransform;
			if (content == null || view == null) return;
			Vector2 pos = content.anchoredPosition;
			for (int axis = 0; axis < 2; axis++)
			{
				float half = (content.sizeDelta[axis] - view.sizeDelta[axis]) * 0.5f;
				if (half > 0f) pos[axis] = Mathf.Clamp(pos[axis], Centred(view, axis) - half, Centred(view, axis) + half);
			}
			content.anchoredPosition = pos;
		}

		private void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
		}

		private void LateUpdate()
		{
			// A move since the last frame (a drag, the inertia, or a script setting the content) is told once.
			if (content != null && content.anchoredPosition != m_PrevPosition)
			{
				m_PrevPosition = content.anchoredPosition;
				onValueChanged.Invoke(normalizedPosition);
			}
			if (m_Dragging) return;
			Clamp();
			float dt = Time.unscaledDeltaTime;
			if (m_Velocity == Vector2.zero || dt <= 0f) return;
			if (!inertia)
			{
				m_Velocity = Vector2.zero;
				return;
			}
			if (!horizontal) m_Velocity.x = 0f;
			if (!vertical) m_Velocity.y = 0f;
			if (content != null) content.anchoredPosition += m_Velocity * dt;
			Clamp();
			m_Velocity *= Mathf.Pow(decelerationRate, dt);
			if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
			if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
		}
	}
}
