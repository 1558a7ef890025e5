// Stand-in for the Unity engine: Time, Debug, Application and Screen.
using System;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_TimeScale = 1f;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_MaximumDeltaTime = 1f / 3f;
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_RealTime;
		internal static double s_FixedTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;

		// Inside FixedUpdate, as in Unity, deltaTime is the fixed step and time is the fixed time.
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }

		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }

		public static float unscaledTime { get { return (float)s_UnscaledTime; } }

		public static float fixedTime { get { return (float)s_FixedTime; } }

		/// <summary>
		/// Advances only by the seconds passed to BeginFrame, so it reads the same all through a
		/// frame; Unity's realtimeSinceStartup reads the real clock on every call.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_RealTime; } }

		public static int frameCount { get { return s_FrameCount; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f || value > 100f)
				{
					Debug.LogError("Time.timeScale is out of range. The value must be between 0.0 and 100.0.");
					return;
				}
				s_TimeScale = value;
			}
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = Math.Max(0.0001f, value); }
		}

		public static float maximumDeltaTime
		{
			get { return s_MaximumDeltaTime; }
			set { s_MaximumDeltaTime = Math.Max(s_FixedDeltaTime, value); }
		}

		internal static void BeginFrame(float realSeconds)
		{
			s_FrameCount++;
			s_RealTime += realSeconds;
			s_UnscaledTime += realSeconds;
			s_UnscaledDeltaTime = realSeconds;
			s_DeltaTime = Math.Min(realSeconds, s_MaximumDeltaTime) * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void ResetState()
		{
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_MaximumDeltaTime = 1f / 3f;
			s_Time = 0;
			s_UnscaledTime = 0;
			s_RealTime = 0;
			s_FixedTime = 0;
			s_FrameCount = 0;
			s_InFixedStep = false;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			EngineCore.s_Log(Text(message));
		}

		public static void LogWarning(object message)
		{
			EngineCore.s_Log("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			EngineCore.s_Log("Error: " + Text(message));
		}

		// The exception and the first lines of where it was thrown, as Unity's console shows it.
		public static void LogException(Exception exception)
		{
			Exception e = exception;
			while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			StringBuilder text = new StringBuilder();
			text.Append(e.GetType().Name).Append(": ").Append(e.Message);
			if (e.StackTrace != null)
			{
				int lines = 0;
				foreach (string line in e.StackTrace.Split('\n'))
				{
					string l = line.Trim();
					if (l.Length == 0 || l.Contains("System.Reflection") || l.Contains("System.RuntimeMethodHandle")
						|| l.Contains("UnityEngine.Messages") || l.Contains("UnityEngine.EngineCore") || l.Contains("UnityEngine.Coroutines"))
					{
						continue;
					}
					text.Append("\n  ").Append(l);
					if (++lines == 4)
					{
						break;
					}
				}
			}
			EngineCore.s_Log(text.ToString());
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Belarusian = 3,
		English = 10,
		Russian = 30,
		Ukrainian = 38,
		Unknown = 42
	}

	public static class Application
	{
		// The game runs as on an Android phone set to English.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		// Recorded for the host (EngineHost.OpenedUrls).
		public static void OpenURL(string url)
		{
			EngineCore.s_OpenedUrls.Add(url);
		}

		// Recorded for the host (EngineHost.QuitRequested).
		public static void Quit()
		{
			EngineCore.s_QuitRequested = true;
		}
	}

	public static class Screen
	{
		public static int width { get { return EngineCore.s_ScreenWidth; } }

		public static int height { get { return EngineCore.s_ScreenHeight; } }

		// No notch: the whole screen is safe.
		public static Rect safeArea { get { return new Rect(0f, 0f, EngineCore.s_ScreenWidth, EngineCore.s_ScreenHeight); } }
	}
}
