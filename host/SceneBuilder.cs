// What a scene file would hold: the host builds a scene's objects, joins their serialized references, then wakes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class SceneBuilder
	{
		readonly List<GameObject> roots = new List<GameObject>();
		readonly List<GameObject> inactive = new List<GameObject>();

		/// <summary>A root object, kept asleep until the scene is finished, as Unity loads a scene whole.</summary>
		public GameObject Root(string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			if (!active)
			{
				inactive.Add(go);
			}
			return go;
		}

		public GameObject Child(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			if (!active)
			{
				go.SetActive(false);
			}
			return go;
		}

		/// <summary>Adds the game's script of that name; null when the script is not in the build.</summary>
		public static Component Add(GameObject go, string typeName)
		{
			Type type = Assembly.Load("Game").GetType(typeName);
			return type == null ? null : go.AddComponent(type);
		}

		/// <summary>Sets a serialized field, private or not, as the scene file would.</summary>
		public static void Set(object component, string field, object value)
		{
			if (component == null)
			{
				return;
			}
			FieldInfo info = FindField(component.GetType(), field);
			if (info == null)
			{
				throw new MissingFieldException(component.GetType().Name, field);
			}
			info.SetValue(component, value);
		}

		public static object Get(object component, string field)
		{
			return FindField(component.GetType(), field).GetValue(component);
		}

		static FieldInfo FindField(Type type, string field)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					return info;
				}
			}
			return null;
		}

		/// <summary>Joins what is still unset, then wakes the scene: Awake and OnEnable in Unity's way.</summary>
		public void Finish()
		{
			List<GameObject> all = roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
			foreach (GameObject go in all)
			{
				foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				{
					if (IsGameScript(script.GetType()))
					{
						Join(script, all);
					}
				}
			}
			foreach (GameObject root in roots)
			{
				if (!inactive.Contains(root))
				{
					root.SetActive(true);
				}
			}
		}

		static bool IsGameScript(Type type)
		{
			return type.Assembly != typeof(GameObject).Assembly && type.Assembly != typeof(SceneBuilder).Assembly;
		}

		/// <summary>
		/// A null reference to an engine or UI component gets a new child holding one; a reference to a game
		/// script gets the scene's object of that type.
		/// </summary>
		static void Join(MonoBehaviour script, List<GameObject> scene)
		{
			for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
					{
						continue;
					}
					object current = field.GetValue(script);
					if (current is UnityEngine.Object o ? o != null : current != null)
					{
						continue;
					}
					Type wanted = field.FieldType;
					if (wanted == typeof(GameObject))
					{
						field.SetValue(script, NewChild(script, field.Name).gameObject);
					}
					else if (typeof(Component).IsAssignableFrom(wanted) && !IsGameScript(wanted) && !wanted.IsAbstract)
					{
						Transform child = NewChild(script, field.Name, wanted);
						field.SetValue(script, wanted == typeof(Transform) || wanted == typeof(RectTransform) ? child : child.gameObject.GetComponent(wanted) ?? child.gameObject.AddComponent(wanted));
					}
					else if (typeof(Component).IsAssignableFrom(wanted) && IsGameScript(wanted))
					{
						Component found = scene.Select(g => g.GetComponent(wanted)).FirstOrDefault(c => c != null);
						if (found != null)
						{
							field.SetValue(script, found);
						}
					}
				}
			}
		}

		static Transform NewChild(MonoBehaviour script, string name, Type component = null)
		{
			GameObject go = component == typeof(RectTransform) || (component != null && component.Namespace != null && (component.Namespace.StartsWith("UnityEngine.UI") || component.Namespace == "TMPro"))
				? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.transform.SetParent(script.transform, false);
			return go.transform;
		}
	}
}
