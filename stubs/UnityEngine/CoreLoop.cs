// Stand-in for the Unity engine: the player loop — lifetime messages in Unity's order, frames, fixed steps, destruction and scene loads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class EngineCore
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
		internal static readonly List<Renderer> s_Renderers = new List<Renderer>();
		internal static readonly List<Camera> s_Cameras = new List<Camera>();

		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> s_TimedDestroy = new List<KeyValuePair<Object, double>>();

		static readonly Dictionary<string, KeyValuePair<string, Action>> s_Scenes = new Dictionary<string, KeyValuePair<string, Action>>(StringComparer.OrdinalIgnoreCase);
		static readonly List<string> s_LoadQueue = new List<string>();
		static readonly List<AsyncOperation> s_AsyncLoads = new List<AsyncOperation>();

		internal static string s_ActiveScene = "";
		static string s_BuildingScene;
		static long s_RootCounter;

		/// <summary>
		/// The screen stays 1920 by 1080 unless these fields are set, unlike Unity, where
		/// Screen.width and Screen.height follow the real window or display.
		/// </summary>
		internal static int s_ScreenWidth = 1920;
		internal static int s_ScreenHeight = 1080;
		internal static float s_FrameTime = 1f / 30f;
		internal static readonly List<string> s_OpenedUrls = new List<string>();
		internal static bool s_QuitRequested;
		internal static Action<string> s_Log = Console.WriteLine;

		// ---- objects and components ----

		internal static void RegisterObject(GameObject go)
		{
			go.m_RootOrder = ++s_RootCounter;
			go.m_Scene = s_BuildingScene ?? s_ActiveScene;
			s_Objects.Add(go);
		}

		internal static void BecameRoot(GameObject go)
		{
			go.m_RootOrder = ++s_RootCounter;
		}

		internal static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour)
			{
				s_Behaviours.Add((MonoBehaviour)c);
			}
			else if (c is Collider2D)
			{
				s_Colliders.Add((Collider2D)c);
			}
			else if (c is Rigidbody2D)
			{
				s_Bodies.Add((Rigidbody2D)c);
			}
			else if (c is Renderer)
			{
				s_Renderers.Add((Renderer)c);
			}
			else if (c is Camera)
			{
				s_Cameras.Add((Camera)c);
			}
		}

		internal static List<GameObject> Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
				{
					roots.Add(go);
				}
			}
			roots.Sort((a, b) => a.m_RootOrder.CompareTo(b.m_RootOrder));
			return roots;
		}

		// Live objects: each root in turn, followed by its children depth first.
		internal static List<GameObject> HierarchyOrder()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in Roots())
			{
				AddTree(root, all, false);
			}
			return all;
		}

		// The object and its descendants, depth first; with activeOnly, only the children that are active themselves.
		static void AddTree(GameObject go, List<GameObject> list, bool activeOnly)
		{
			if (go.m_Destroyed)
			{
				return;
			}
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (!activeOnly || child.m_GameObject.m_ActiveSelf)
				{
					AddTree(child.m_GameObject, list, activeOnly);
				}
			}
		}

		// ---- lifetime messages ----

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Send(mb, "Awake");
			}
			if (!mb.m_Destroyed && !mb.m_EnabledState && mb.enabled && go.activeInHierarchy)
			{
				mb.m_EnabledState = true;
				Messages.Send(mb, "OnEnable");
			}
		}

		// The object became active in the hierarchy: Awake (first time) and OnEnable down the hierarchy.
		internal static void ActivateTree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(root, list, true);
			foreach (GameObject go in list)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed)
					{
						continue;
					}
					if (!go.activeInHierarchy)
					{
						break;
					}
					AwakeAndEnable(mb);
				}
			}
		}

		// The object stopped being active in the hierarchy: OnDisable down the hierarchy, coroutines stop.
		internal static void DeactivateTree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(root, list, true);
			foreach (GameObject go in list)
			{
				if (go.m_Destroyed || go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed)
					{
						continue;
					}
					Coroutines.StopAll(mb);
					if (mb.m_EnabledState)
					{
						mb.m_EnabledState = false;
						Messages.Send(mb, "OnDisable");
					}
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (go == null)
			{
				return;
			}
			if (mb.enabled)
			{
				if (mb.m_Awoken && !mb.m_EnabledState && go.activeInHierarchy)
				{
					mb.m_EnabledState = true;
					Messages.Send(mb, "OnEnable");
				}
			}
			else if (mb.m_EnabledState)
			{
				mb.m_EnabledState = false;
				Messages.Send(mb, "OnDisable");
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && !mb.m_PendingDestroy && mb.m_Started && mb.m_EnabledState && mb.enabled
				&& !mb.m_GameObject.m_PendingDestroy && mb.m_GameObject.activeInHierarchy;
		}

		// ---- destruction ----

		internal static void RequestDestroy(Object obj, float t)
		{
			if (t > 0f)
			{
				s_TimedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
				return;
			}
			if (obj.m_PendingDestroy)
			{
				return;
			}
			obj.m_PendingDestroy = true;
			s_PendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
			{
				if (Time.s_Time >= s_TimedDestroy[i].Value)
				{
					Object o = s_TimedDestroy[i].Key;
					s_TimedDestroy.RemoveAt(i);
					if (!o.m_Destroyed && !o.m_PendingDestroy)
					{
						o.m_PendingDestroy = true;
						s_PendingDestroy.Add(o);
					}
				}
			}
			int rounds = 0;
			while (s_PendingDestroy.Count > 0 && rounds++ < 100)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			AddTree(go, tree, false);
			if (go.activeInHierarchy)
			{
				go.m_ActiveSelf = false;
				DeactivateTree(go);
				go.m_ActiveSelf = true;
			}
			foreach (GameObject o in tree)
			{
				foreach (Component c in o.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed)
					{
						Coroutines.StopAll(mb);
						Invokes.Cancel(mb, null);
						if (mb.m_Awoken)
						{
							Messages.Send(mb, "OnDestroy");
						}
					}
				}
			}
			Transform parent = go.m_Transform.m_Parent;
			if (parent != null)
			{
				parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
			foreach (GameObject o in tree)
			{
				foreach (Component c in o.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						Coroutines.StopAll(mb);
						Invokes.Cancel(mb, null);
					}
				}
				o.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
				c.m_PendingDestroy = false;
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
				if (mb.m_EnabledState)
				{
					mb.m_EnabledState = false;
					Messages.Send(mb, "OnDisable");
				}
				if (mb.m_Awoken)
				{
					Messages.Send(mb, "OnDestroy");
				}
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
			}
			if (c.m_GameObject != null)
			{
				c.m_GameObject.m_Components.Remove(c);
			}
			c.m_Destroyed = true;
		}

		// ---- scenes ----

		internal static void RegisterScene(string name, Action build)
		{
			// Here a scene is a build delegate registered by name, so loading one runs that
			// delegate, while Unity loads the scene assets added to its build settings.
			s_Scenes[name] = new KeyValuePair<string, Action>(name, build);
		}

		internal static bool HasScene(string name)
		{
			return name != null && s_Scenes.ContainsKey(name);
		}

		static void LogMissingScene(string name)
		{
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
		}

		internal static void RequestLoad(string name)
		{
			if (!HasScene(name))
			{
				LogMissingScene(name);
				return;
			}
			s_LoadQueue.Add(name);
		}

		internal static AsyncOperation RequestLoadAsync(string name)
		{
			if (!HasScene(name))
			{
				LogMissingScene(name);
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.m_Scene = name;
			s_AsyncLoads.Add(op);
			return op;
		}

		// Destroys the roots not kept with DontDestroyOnLoad, then builds the scene (objects made meanwhile belong to it).
		internal static void LoadNow(string name)
		{
			KeyValuePair<string, Action> scene;
			if (name == null || !s_Scenes.TryGetValue(name, out scene))
			{
				LogMissingScene(name);
				return;
			}
			foreach (GameObject root in Roots())
			{
				if (!root.m_DontDestroyOnLoad)
				{
					DestroyNow(root);
				}
			}
			ProcessDestroys();
			s_ActiveScene = scene.Key;
			s_BuildingScene = scene.Key;
			try
			{
				if (scene.Value != null)
				{
					scene.Value();
				}
			}
			finally
			{
				s_BuildingScene = null;
			}
		}

		static void AdvanceAsyncLoads()
		{
			foreach (AsyncOperation op in s_AsyncLoads.ToArray())
			{
				// Progress climbs a fixed 0.3 each frame (0.3, 0.6, then 0.9) whatever the load,
				// unlike Unity, where it follows the real loading work; it holds at 0.9 until
				// allowSceneActivation is set, as in Unity.
				if (op.m_Progress < 0.9f)
				{
					op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
				}
				else if (op.allowSceneActivation)
				{
					s_AsyncLoads.Remove(op);
					s_LoadQueue.Add(op.m_Scene);
					op.m_Progress = 1f;
					op.m_IsDone = true;
				}
			}
		}

		// ---- the frame ----

		internal static void Frame(float realSeconds)
		{
			if (realSeconds < 0f)
			{
				realSeconds = 0f;
			}
			Time.BeginFrame(realSeconds);
			Input.BeginFrame();

			// Start, once, before the first Update.
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started || mb.m_Destroyed || !mb.m_Awoken || !mb.m_EnabledState || !mb.isActiveAndEnabled)
				{
					continue;
				}
				mb.m_Started = true;
				Messages.Send(mb, "Start");
			}

			FixedSteps();

			CallEach(0);
			Invokes.Run();
			Coroutines.Resume(Coroutines.Wait.NextFrame);
			AdvanceAsyncLoads();
			CallEach(1);

			Visibility.Update();
			Coroutines.Resume(Coroutines.Wait.EndOfFrame);

			ProcessDestroys();
			if (s_LoadQueue.Count > 0)
			{
				string[] loads = s_LoadQueue.ToArray();
				s_LoadQueue.Clear();
				foreach (string name in loads)
				{
					LoadNow(name);
				}
			}
			Input.EndFrame();
			Compact();
		}

		static void FixedSteps()
		{
			int steps = 0;
			while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-7)
			{
				if (++steps > 1000)
				{
					Time.s_FixedTime = Time.s_Time;
					break;
				}
				Time.s_FixedTime += Time.s_FixedDeltaTime;
				Time.s_InFixedStep = true;
				try
				{
					CallEach(2);
					Physics2D.Simulate(Time.s_FixedDeltaTime);
					Coroutines.Resume(Coroutines.Wait.FixedStep);
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}
		}

		// 0: Update, 1: LateUpdate, 2: FixedUpdate — for the scripts that have started and are active and enabled.
		static void CallEach(int which)
		{
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!Runs(mb))
				{
					continue;
				}
				if (!mb.m_FnResolved)
				{
					Messages.ResolveFrameFunctions(mb);
				}
				Action fn = which == 0 ? mb.m_UpdateFn : which == 1 ? mb.m_LateUpdateFn : mb.m_FixedUpdateFn;
				if (fn != null)
				{
					Messages.Run(fn);
				}
			}
		}

		static void Compact()
		{
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(o => o.m_Destroyed);
			s_Colliders.RemoveAll(o => o.m_Destroyed);
			s_Bodies.RemoveAll(o => o.m_Destroyed);
			s_Renderers.RemoveAll(o => o.m_Destroyed);
			s_Cameras.RemoveAll(o => o.m_Destroyed);
		}

		internal static void SendApplicationPause(bool paused)
		{
			foreach (GameObject go in HierarchyOrder())
			{
				if (go.activeInHierarchy)
				{
					Messages.SendToObject(go, "OnApplicationPause", paused, typeof(bool));
				}
			}
		}

		// Everything goes, without messages.
		internal static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Colliders.Clear();
			s_Bodies.Clear();
			s_Renderers.Clear();
			s_Cameras.Clear();
			s_PendingDestroy.Clear();
			s_TimedDestroy.Clear();
			s_Scenes.Clear();
			s_LoadQueue.Clear();
			s_AsyncLoads.Clear();
			s_ActiveScene = "";
			s_BuildingScene = null;
			s_ScreenWidth = 1920;
			s_ScreenHeight = 1080;
			s_OpenedUrls.Clear();
			s_QuitRequested = false;
			Coroutines.Clear();
			Invokes.Clear();
			Time.ResetState();
			Input.ResetState();
			Physics2D.ResetState();
		}
	}
}
