// Stand-in for the Unity engine: the handle by which the host plays the engine's part — scenes, frames, time, screen and what the game asked of the device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Registers the builder of a scene; names are matched without regard to case.
		public static void RegisterScene(string name, Action build)
		{
			EngineCore.RegisterScene(name, build);
		}

		// Destroys the objects not kept with DontDestroyOnLoad and builds the scene now; the objects made by the
		// builder belong to the scene.
		public static void LoadSceneNow(string name)
		{
			EngineCore.LoadNow(name);
		}

		public static string ActiveScene { get { return EngineCore.s_ActiveScene; } }

		// Real seconds per frame; 1/30 by default.
		public static float FrameTime
		{
			get { return EngineCore.s_FrameTime; }
			set { EngineCore.s_FrameTime = value > 0f ? value : EngineCore.s_FrameTime; }
		}

		public static void Step()
		{
			EngineCore.Frame(EngineCore.s_FrameTime);
		}

		public static void Step(float realSeconds)
		{
			EngineCore.Frame(realSeconds);
		}

		// Frames of FrameTime (the last one shorter if need be) until that much real time has passed.
		public static void Run(float realSeconds)
		{
			double left = realSeconds;
			while (left > 1e-5)
			{
				float dt = (float)Math.Min(EngineCore.s_FrameTime, left);
				EngineCore.Frame(dt);
				left -= dt;
			}
		}

		// Sends OnApplicationPause(paused) to every script on active objects.
		public static void SetApplicationPaused(bool paused)
		{
			EngineCore.SendApplicationPause(paused);
		}

		// The live objects, each root followed by its children.
		public static List<GameObject> AllObjects()
		{
			return EngineCore.HierarchyOrder();
		}

		// Where Debug.Log, LogWarning, LogError and logged exceptions go.
		public static Action<string> Log
		{
			get { return EngineCore.s_Log; }
			set { EngineCore.s_Log = value ?? Console.WriteLine; }
		}

		// A fresh engine: every object goes without messages, and scenes, time, input and screen start over.
		public static void Reset()
		{
			EngineCore.Reset();
		}

		public static int ScreenWidth
		{
			get { return EngineCore.s_ScreenWidth; }
			set { EngineCore.s_ScreenWidth = Math.Max(1, value); }
		}

		public static int ScreenHeight
		{
			get { return EngineCore.s_ScreenHeight; }
			set { EngineCore.s_ScreenHeight = Math.Max(1, value); }
		}

		// What Application.OpenURL was asked to open, in order.
		public static List<string> OpenedUrls { get { return EngineCore.s_OpenedUrls; } }

		public static bool QuitRequested { get { return EngineCore.s_QuitRequested; } }
	}
}
