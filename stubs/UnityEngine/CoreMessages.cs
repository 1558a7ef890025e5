// Stand-in for the Unity engine: messages called by name on scripts, and the default values of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The method a message of that name reaches: the most derived declaration, any access, taking no
		// argument or the one argument given.
		internal static MethodInfo Find(Type type, string name, Type argType)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_Cache[type] = byName;
			}
			string key = argType == null ? name : name + "|" + argType.FullName;
			MethodInfo found;
			if (byName.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo noArg = null;
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] ps = m.GetParameters();
					if (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
					{
						found = m;
						break;
					}
					if (ps.Length == 0)
					{
						noArg = m;
					}
				}
				if (found == null)
				{
					found = noArg;
				}
				if (found != null)
				{
					break;
				}
			}
			byName[key] = found;
			return found;
		}

		internal static MethodInfo FindInvokeMethod(Type type, string name)
		{
			return Find(type, name, null);
		}

		internal static MethodInfo FindCoroutineMethod(Type type, string name, bool withArgument)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name == name && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length <= 1)
					{
						if (m.GetParameters().Length == 0 || withArgument)
						{
							return m;
						}
					}
				}
			}
			return null;
		}

		// Calls the method, logging what it throws as Unity does, and starts it as a coroutine when it is one.
		internal static void Call(MonoBehaviour target, MethodInfo method, object arg)
		{
			object result;
			try
			{
				result = method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				target.StartCoroutine(routine);
			}
		}

		// Sends the message to the script if it defines it.
		internal static void Send(MonoBehaviour target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, null);
			if (m != null)
			{
				Call(target, m, null);
			}
		}

		internal static void Send(MonoBehaviour target, string name, object arg, Type argType)
		{
			MethodInfo m = Find(target.GetType(), name, argType);
			if (m != null)
			{
				Call(target, m, arg);
			}
		}

		// Sends the message to every script on the object (disabled ones too).
		internal static void SendToObject(GameObject go, string name, object arg, Type argType)
		{
			if (go == null || go.m_Destroyed)
			{
				return;
			}
			MonoBehaviour[] scripts = go.GetComponents<MonoBehaviour>();
			foreach (MonoBehaviour mb in scripts)
			{
				if (!mb.m_Destroyed)
				{
					Send(mb, name, arg, argType);
				}
			}
		}

		internal static void ResolveFrameFunctions(MonoBehaviour mb)
		{
			mb.m_FnResolved = true;
			mb.m_UpdateFn = MakeAction(mb, "Update");
			mb.m_LateUpdateFn = MakeAction(mb, "LateUpdate");
			mb.m_FixedUpdateFn = MakeAction(mb, "FixedUpdate");
		}

		static Action MakeAction(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name, null);
			if (m == null || m.ReturnType != typeof(void))
			{
				return null;
			}
			return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
		}

		internal static void Run(Action fn)
		{
			try
			{
				fn();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	// As Unity does when it creates a component: serialized fields that are null get an empty value.
	internal static class SerializedDefaults
	{
		/// <summary>
		/// Filling stops after seven levels of nested [Serializable] values here, while Unity's
		/// serializer goes ten levels deep, so deeper fields stay null in this stub.
		/// </summary>
		const int MaxDepth = 7;

		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static void Fill(object target)
		{
			Fill(target, 0);
		}

		static void Fill(object target, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				object value = f.GetValue(target);
				Type ft = f.FieldType;
				if (value == null)
				{
					object made = Make(ft, depth);
					if (made != null)
					{
						f.SetValue(target, made);
					}
				}
				else if (depth < MaxDepth && IsSerializableType(ft))
				{
					Fill(value, depth + 1);
					if (ft.IsValueType)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static object Make(Type ft, int depth)
		{
			if (ft == typeof(string))
			{
				return "";
			}
			if (ft.IsArray)
			{
				return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(ft);
			}
			if (depth < MaxDepth && IsSerializableType(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object made = Activator.CreateInstance(ft, true);
				Fill(made, depth + 1);
				return made;
			}
			return null;
		}

		// A [Serializable] class or struct of the game or a library (not an engine object, not a system type).
		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsInterface || t.IsAbstract || t.IsGenericType || t.IsArray || t.IsPointer)
			{
				return false;
			}
			if (t.Assembly == typeof(object).Assembly || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
			{
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> fields;
			if (s_Fields.TryGetValue(type, out fields))
			{
				return fields;
			}
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
#pragma warning disable SYSLIB0050
					bool notSerialized = f.IsNotSerialized;
#pragma warning restore SYSLIB0050
					if (f.IsInitOnly || f.IsLiteral || notSerialized)
					{
						continue;
					}
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					fields.Add(f);
				}
			}
			s_Fields[type] = fields;
			return fields;
		}
	}
}
