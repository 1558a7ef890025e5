// Stand-in for the singleton-registry plug-in (SPStudios.Tools): a registry of one live instance per type, found in the scene on first request.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SPStudios.Tools
{
	public static class Singletons
	{
		static readonly Dictionary<Type, UnityEngine.Object> registry = new Dictionary<Type, UnityEngine.Object>();

		/// <summary>
		/// The registered instance of T while it lives; otherwise the first active T in the scene,
		/// which is then registered; null if there is none.
		/// </summary>
		public static T Get<T>() where T : UnityEngine.Object
		{
			UnityEngine.Object registered;
			if (registry.TryGetValue(typeof(T), out registered))
			{
				if (registered != null)
					return (T)registered;
				registry.Remove(typeof(T));
			}
			T found = UnityEngine.Object.FindObjectOfType<T>();
			if (found != null)
				registry[typeof(T)] = found;
			return found;
		}

		/// <summary>Forgets every registered instance; the next Get looks in the scene again.</summary>
		public static void UnregisterAllSingletons()
		{
			registry.Clear();
		}
	}

	/// <summary>
	/// Base of a component reached through Singletons.Get&lt;T&gt;(). It declares no Unity message, so
	/// subclasses keep their own Awake/Start; the instance is registered on its first Get.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
	}
}
