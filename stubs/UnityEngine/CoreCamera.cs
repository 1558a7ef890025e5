// Stand-in for the Unity engine: the orthographic camera, renderers and materials, and the visibility messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0f, 0f, 0f, 1f);
		public RenderTexture targetTexture { get; set; }

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in EngineCore.s_Cameras)
				{
					if (!c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Width over height of the view: the screen's unless set.
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Math.Max(1, pixelHeight); }
			set { m_Aspect = value; }
		}

		public void ResetAspect()
		{
			m_Aspect = -1f;
		}

		// Screen pixels (0,0 at the bottom left) to the world, linearly over the view; z is the camera's z plus p.z.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float halfHeight = orthographicSize;
			float halfWidth = halfHeight * aspect;
			float x = c.x + (position.x / Math.Max(1, pixelWidth) * 2f - 1f) * halfWidth;
			float y = c.y + (position.y / Math.Max(1, pixelHeight) * 2f - 1f) * halfHeight;
			return new Vector3(x, y, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float halfHeight = orthographicSize;
			float halfWidth = halfHeight * aspect;
			float x = halfWidth == 0f ? 0f : ((position.x - c.x) / halfWidth + 1f) * 0.5f * pixelWidth;
			float y = halfHeight == 0f ? 0f : ((position.y - c.y) / halfHeight + 1f) * 0.5f * pixelHeight;
			return new Vector3(x, y, position.z - c.z);
		}

		// The view in the world: position.xy ± (orthographicSize * aspect, orthographicSize).
		internal Rect ViewRect()
		{
			Vector3 c = transform.position;
			float halfHeight = orthographicSize;
			float halfWidth = halfHeight * aspect;
			return new Rect(c.x - halfWidth, c.y - halfHeight, halfWidth * 2f, halfHeight * 2f);
		}

		// Nothing is drawn: the target texture is cleared to the background colour.
		public void Render()
		{
			RenderTexture target = targetTexture;
			if (target == null || target.pixels == null)
			{
				return;
			}
			Color32 clear = backgroundColor;
			for (int i = 0; i < target.pixels.Length; i++)
			{
				target.pixels[i] = clear;
			}
		}
	}

	public static class RectTransformUtility
	{
		// With no camera (an overlay canvas), world positions are already screen pixels.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}

		// Whether a screen point lies in a screen canvas's rectangle (the canvas, the top RectTransform, spans the screen).
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return EventSystems.EventSystem.ScreenRect(rect).Contains(screenPoint);
		}

		// A screen point in the world plane of a screen canvas's rectangle (the canvas, the top RectTransform, spans the screen).
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			RectTransform canvas = rect;
			while (canvas.parent is RectTransform)
			{
				canvas = (RectTransform)canvas.parent;
			}
			float scale = canvas.sizeDelta.x > 0f ? canvas.sizeDelta.x / Screen.width : 1f;
			worldPoint = canvas.position + new Vector3(screenPoint.x - Screen.width * 0.5f, screenPoint.y - Screen.height * 0.5f, 0f) * scale;
			return true;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material()
		{
		}

		public Material(Material source)
		{
			if (source == null)
			{
				return;
			}
			name = source.name;
			foreach (KeyValuePair<string, float> f in source.m_Floats)
			{
				m_Floats[f.Key] = f.Value;
			}
			foreach (KeyValuePair<string, Color> c in source.m_Colors)
			{
				m_Colors[c.Key] = c.Value;
			}
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		public float GetFloat(string name)
		{
			float v;
			return m_Floats.TryGetValue(name, out v) ? v : 0f;
		}

		public void SetColor(string name, Color value) { m_Colors[name] = value; }

		public Color GetColor(string name)
		{
			Color c;
			return m_Colors.TryGetValue(name, out c) ? c : Color.white;
		}
	}

	public class Renderer : Component
	{
		internal bool m_IsVisible;
		Material m_Material;
		bool m_Instanced;

		public bool enabled { get; set; } = true;

		public bool isVisible { get { return m_IsVisible; } }

		public int sortingOrder { get; set; }

		// This renderer's own copy of its material, made on first use.
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					Material shared = m_Material;
					m_Material = shared != null ? new Material(shared) : new Material();
					m_Material.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
					m_Instanced = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_Instanced = true;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				m_Instanced = false;
			}
		}

		// The size in the world before scale, for visibility.
		internal virtual Vector2 LocalSize() { return new Vector2(1f, 1f); }
	}

	public sealed class SpriteRenderer : Renderer
	{
		Vector2 m_Size = new Vector2(1f, 1f);

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		// The drawn size in world units (1×1 until set).
		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Vector2 LocalSize() { return m_Size; }
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class LineRenderer : Renderer
	{
		readonly List<Vector3> m_Positions = new List<Vector3>();

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				int n = Math.Max(0, value);
				while (m_Positions.Count > n)
				{
					m_Positions.RemoveAt(m_Positions.Count - 1);
				}
				while (m_Positions.Count < n)
				{
					m_Positions.Add(Vector3.zero);
				}
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
	}

	// At the end of each frame: renderers entering or leaving the main camera's view tell their object's scripts.
	internal static class Visibility
	{
		internal static void Update()
		{
			Camera cam = Camera.main;
			Rect view = cam != null ? cam.ViewRect() : new Rect(0f, 0f, 0f, 0f);
			Renderer[] all = EngineCore.s_Renderers.ToArray();
			foreach (Renderer r in all)
			{
				GameObject go = r.gameObject;
				bool visible = cam != null && !r.m_Destroyed && r.enabled && go != null && !go.m_Destroyed && go.activeInHierarchy && Overlaps(r, view);
				if (visible == r.m_IsVisible)
				{
					continue;
				}
				r.m_IsVisible = visible;
				Messages.SendToObject(go, visible ? "OnBecameVisible" : "OnBecameInvisible", null, null);
			}
		}

		static bool Overlaps(Renderer r, Rect view)
		{
			Transform t = r.transform;
			Vector3 p = t.position;
			Vector3 s = t.lossyScale;
			Vector2 size = r.LocalSize();
			float hw = Math.Abs(size.x * s.x) * 0.5f;
			float hh = Math.Abs(size.y * s.y) * 0.5f;
			return p.x + hw >= view.xMin && p.x - hw <= view.xMax && p.y + hh >= view.yMin && p.y - hh <= view.yMax;
		}
	}
}
