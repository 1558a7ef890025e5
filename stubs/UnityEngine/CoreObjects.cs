// Stand-in for the Unity engine: Object (a destroyed object equals null), GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		internal readonly int m_InstanceID = ++s_NextInstanceID;
		// Destroy has run to its end: from now on the object compares equal to null.
		internal bool m_Destroyed;
		// Destroy was called; the object goes at the end of the frame.
		internal bool m_PendingDestroy;
		string m_Name = "";

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				// Two destroyed objects are equal only if they are the same one; a destroyed one equals null.
				return xNull && yNull && ((object)x == null || (object)y == null || ReferenceEquals(x, y));
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return m_Destroyed;
			}
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode()
		{
			// The hash here comes from the reference, while Unity's Object hashes by its instance
			// ID; both stay fixed for the life of one object.
			return RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Removes the object at the end of the frame (a game object with its children and components).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		// Removes the object once t seconds of scaled time have passed.
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			EngineCore.RequestDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			EngineCore.DestroyNow(obj);
		}

		// Keeps the root object (with its children) when another scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).m_GameObject;
			}
			if ((object)go == null || go.m_Destroyed)
			{
				return;
			}
			// Here the root of a child is marked and the call succeeds, while Unity only warns
			// that DontDestroyOnLoad works on root objects and leaves the child alone; Unity also
			// moves the kept object into a separate scene, but m_Scene is left unchanged here.
			GameObject root = go.m_Transform.root.m_GameObject;
			root.m_DontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T), false);
		}

		public static T FindObjectOfType<T>(bool includeInactive) where T : Object
		{
			return (T)FindObjectOfType(typeof(T), includeInactive);
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectOfType(type, false);
		}

		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			List<Object> found = Find(type, includeInactive, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>(false);
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<Object> found = Find(typeof(T), includeInactive, false);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Find(type, false, false).ToArray();
		}

		// The objects (or components) of that type on live objects that are active in the hierarchy, in scene order.
		static List<Object> Find(Type type, bool includeInactive, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineCore.HierarchyOrder())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_Components)
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
						if (firstOnly)
						{
							return found;
						}
					}
				}
				if (firstOnly && found.Count > 0)
				{
					return found;
				}
			}
			return found;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal string m_Scene;
		// Order among the root objects (set when the object becomes a root).
		internal long m_RootOrder;
		int m_Layer;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			EngineCore.RegisterObject(this);
			m_Transform = (Transform)CreateComponent(typeof(Transform));
			m_Components.Add(m_Transform);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components != null)
			{
				foreach (Type type in components)
				{
					AddComponent(type);
				}
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any value is stored here, while Unity rejects a layer outside 0 to 31 with an error.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here, and null or empty becomes Untagged, while Unity throws
			// for a tag that is not defined in its tag manager.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, while Unity also reports an error when the tag is
			// not defined.
			return m_Tag == tag;
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed)
				{
					return false;
				}
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before == after)
			{
				return;
			}
			if (after)
			{
				EngineCore.ActivateTree(this);
			}
			else
			{
				EngineCore.DeactivateTree(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds the component; a script on an object active in the hierarchy gets Awake and OnEnable at once.
		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed || componentType == null)
			{
				return null;
			}
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type '" + componentType.Name + "'");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(m_Transform))
				{
					return m_Transform;
				}
				if (componentType == typeof(RectTransform))
				{
					return MakeRectTransform();
				}
				Debug.LogError("Can't add component '" + componentType.Name + "': the object already has a Transform.");
				return null;
			}
			// UI components live on objects with a RectTransform, as their RequireComponent asks in Unity.
			string ns = componentType.Namespace ?? "";
			if (ns == "UnityEngine.UI" || ns == "TMPro")
			{
				MakeRectTransform();
			}
			// Only the UI namespaces above get a required RectTransform; other [RequireComponent]
			// and [DisallowMultipleComponent] attributes are ignored here, while Unity adds the
			// required components and refuses a second disallowed one.
			Component c = CreateComponent(componentType);
			m_Components.Add(c);
			EngineCore.RegisterComponent(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				SerializedDefaults.Fill(mb);
				if (activeInHierarchy)
				{
					EngineCore.AwakeAndEnable(mb);
				}
			}
			return c;
		}

		RectTransform MakeRectTransform()
		{
			RectTransform rt = m_Transform as RectTransform;
			if (rt != null)
			{
				return rt;
			}
			rt = (RectTransform)CreateComponent(typeof(RectTransform));
			m_Transform.ReplaceWith(rt);
			return rt;
		}

		Component CreateComponent(Type type)
		{
			GameObject previous = Component.s_Constructing;
			Component.s_Constructing = this;
			try
			{
				Component c = (Component)Activator.CreateInstance(type, true);
				c.m_GameObject = this;
				return c;
			}
			finally
			{
				Component.s_Constructing = previous;
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		// Depth first, this object first; objects inactive in the hierarchy count only with includeInactive.
		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found, false);
			return found.ToArray();
		}

		// This object first, then up its parents; objects inactive in the hierarchy count only with includeInactive.
		public T GetComponentInParent<T>()
		{
			return GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components)
				{
					if (c is T)
					{
						return (T)(object)c;
					}
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (includeInactive || go.activeInHierarchy)
				{
					result.AddRange(go.GetComponents<T>());
				}
			}
			return result.ToArray();
		}

		static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in go.m_Components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
					if (firstOnly)
					{
						return true;
					}
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (Collect(child.m_GameObject, includeInactive, found, firstOnly))
				{
					return true;
				}
			}
			return false;
		}
	}

	public class Component : Object
	{
		// The object a component being constructed belongs to (so that even a constructor sees it).
		[ThreadStatic] internal static GameObject s_Constructing;

		internal GameObject m_GameObject;

		public Component()
		{
			// A component made with new outside AddComponent silently gets a null object here,
			// while Unity warns when a MonoBehaviour is created with new.
			m_GameObject = s_Constructing;
		}

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; }
		}

		public override string name
		{
			get { return (object)m_GameObject != null ? m_GameObject.name : base.name; }
			set
			{
				if ((object)m_GameObject != null)
				{
					m_GameObject.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInParent<T>(includeInactive);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return m_GameObject.GetComponentsInParent<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
				{
					EngineCore.EnabledChanged(mb);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
		}
	}
}
