// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityAction; listeners added in code) and the UnityEngine.Analytics EventTrigger type.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> m_Listeners = new List<Delegate>();

		public int GetListenerCount()
		{
			return m_Listeners.Count;
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		protected void AddDelegate(Delegate listener)
		{
			if (listener != null) m_Listeners.Add(listener);
		}

		protected void RemoveDelegate(Delegate listener)
		{
			// Removes every registration of this listener, as Unity does.
			m_Listeners.RemoveAll(d => d.Equals(listener));
		}

		// The listeners as they stand when Invoke starts; listeners added or removed meanwhile count from the next call.
		protected Delegate[] Snapshot()
		{
			return m_Listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			foreach (Delegate d in Snapshot()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
		}
	}
}

namespace UnityEngine.Analytics
{
	// Stand-in for the analytics event tracker's trigger settings (held by scripts, not acted on).
	[Serializable]
	public class EventTrigger
	{
	}
}
