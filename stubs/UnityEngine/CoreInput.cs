// Stand-in for the Unity engine: Input with touches and keys fed by the host; the mouse follows the first touch, as on a phone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		/// <summary>
		/// Only five key codes exist in this stub. Unity defines many more, and these five have the
		/// same values there.
		/// </summary>
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static readonly Touch[] s_NoTouches = new Touch[0];
		static Touch[] s_PendingTouches;
		static Touch[] s_Touches = s_NoTouches;
		static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static Vector3 s_MousePosition;

		// The host's touches: seen during the next frame only.
		public static void SetTouches(params Touch[] touches)
		{
			s_PendingTouches = touches == null ? s_NoTouches : (Touch[])touches.Clone();
		}

		// The key is down during the next frame only.
		public static void PressKey(KeyCode key)
		{
			s_PendingKeys.Add(key);
		}

		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return s_Touches[index];
		}

		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

		/// <summary>
		/// In this stub GetKey reads the same one-frame set as GetKeyDown, so a key counts as held
		/// for a single frame only. In Unity, GetKey stays true for as long as the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return s_KeysDown.Contains(key); }

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_Touches.Length > 0 && (s_Touches[0].phase == TouchPhase.Ended || s_Touches[0].phase == TouchPhase.Canceled);
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		internal static void BeginFrame()
		{
			s_Touches = s_PendingTouches ?? s_NoTouches;
			s_PendingTouches = null;
			HashSet<KeyCode> keys = s_KeysDown;
			s_KeysDown = s_PendingKeys;
			s_PendingKeys = keys;
			s_PendingKeys.Clear();
			if (s_Touches.Length > 0)
			{
				s_MousePosition = new Vector3(s_Touches[0].position.x, s_Touches[0].position.y, 0f);
			}
		}

		internal static void EndFrame()
		{
			s_Touches = s_NoTouches;
			s_KeysDown.Clear();
		}

		internal static void ResetState()
		{
			s_PendingTouches = null;
			s_Touches = s_NoTouches;
			s_PendingKeys.Clear();
			s_KeysDown.Clear();
			s_MousePosition = Vector3.zero;
		}
	}
}
