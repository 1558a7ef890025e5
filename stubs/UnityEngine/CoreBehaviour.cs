// Stand-in for the Unity engine: MonoBehaviour with its coroutines and timed calls by name, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		// True between OnEnable and OnDisable, as the script sees it.
		internal bool m_EnabledState;
		internal bool m_FnResolved;
		internal Action m_UpdateFn;
		internal Action m_LateUpdateFn;
		internal Action m_FixedUpdateFn;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.FindCoroutineMethod(GetType(), methodName, value != null);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!Coroutines.CheckCanStart(this))
			{
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
			{
				Coroutines.Stop(c => c.m_Owner == this && ReferenceEquals(c.m_Routine, routine));
			}
		}

		// As in Unity, stops only the coroutines that were started by this name.
		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(c => c.m_Owner == this && c.m_MethodName == methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if ((object)routine != null)
			{
				Coroutines.Stop(c => c.m_Owner == this && ReferenceEquals(c, routine));
			}
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(c => c.m_Owner == this);
		}

		// Calls the method by name after time seconds of scaled time.
		public void Invoke(string methodName, float time)
		{
			Invokes.Add(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			if (repeatRate <= 0.00001f)
			{
				Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
				return;
			}
			Invokes.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Invokes.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Invokes.Cancel(this, methodName);
		}

		public bool IsInvoking()
		{
			return Invokes.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Invokes.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Finished;
		internal Coroutines.Wait m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;
		internal object m_WaitOn;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	// The time is read each time the instruction is yielded, so one instance can be yielded again.
	public class WaitForSecondsRealtime : YieldInstruction
	{
		/// <summary>
		/// In this stub the class derives from YieldInstruction, and Coroutines.Advance reads
		/// waitTime to set the wait. In Unity, WaitForSecondsRealtime is a CustomYieldInstruction
		/// that waits through its keepWaiting property.
		/// </summary>
		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal float m_Progress;
		internal bool m_IsDone;
		internal string m_Scene;
		bool m_AllowSceneActivation = true;

		public float progress { get { return m_Progress; } }

		public bool isDone { get { return m_IsDone; } }

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}

		/// <summary>
		/// In this stub the value is only stored and has no effect. In Unity, priority orders
		/// queued asynchronous operations.
		/// </summary>
		public int priority { get; set; }
	}

	internal static class Coroutines
	{
		internal enum Wait { NextFrame, ScaledTime, RealTime, EndOfFrame, FixedStep, Operation, Routine }

		internal static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal static bool CheckCanStart(MonoBehaviour owner)
		{
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				string name = owner.m_GameObject == null ? "" : owner.m_GameObject.name;
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return false;
			}
			return true;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null");
				return null;
			}
			if (!CheckCanStart(owner))
			{
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			s_All.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine up to its next yield and records what it waits for.
		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				c.m_Finished = true;
				Debug.LogException(e);
				return;
			}
			if (c.m_Finished)
			{
				return;
			}
			if (!more)
			{
				c.m_Finished = true;
				return;
			}
			object current = c.m_Routine.Current;
			c.m_WaitFrame = Time.frameCount;
			c.m_WaitOn = null;
			if (current == null)
			{
				c.m_Wait = Wait.NextFrame;
			}
			else if (current is WaitForSeconds)
			{
				c.m_Wait = Wait.ScaledTime;
				c.m_WaitUntil = Time.s_InFixedStep ? Time.s_FixedTime : Time.s_Time;
				c.m_WaitUntil += ((WaitForSeconds)current).m_Seconds;
			}
			else if (current is WaitForSecondsRealtime)
			{
				c.m_Wait = Wait.RealTime;
				c.m_WaitUntil = Time.s_RealTime + ((WaitForSecondsRealtime)current).waitTime;
			}
			else if (current is WaitForEndOfFrame)
			{
				c.m_Wait = Wait.EndOfFrame;
			}
			else if (current is WaitForFixedUpdate)
			{
				c.m_Wait = Wait.FixedStep;
			}
			else if (current is AsyncOperation)
			{
				c.m_Wait = Wait.Operation;
				c.m_WaitOn = current;
			}
			else if (current is Coroutine)
			{
				c.m_Wait = Wait.Routine;
				c.m_WaitOn = current;
			}
			else if (current is IEnumerator)
			{
				Coroutine child = Start(c.m_Owner, (IEnumerator)current, null);
				if (child == null)
				{
					c.m_Wait = Wait.NextFrame;
				}
				else
				{
					c.m_Wait = Wait.Routine;
					c.m_WaitOn = child;
				}
			}
			else
			{
				c.m_Wait = Wait.NextFrame;
			}
		}

		// Resumes the coroutines whose wait of this phase is over (those started during the pass wait for the next one).
		internal static void Resume(Wait phase)
		{
			int count = s_All.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine c = s_All[i];
				if (c.m_Finished || !Ready(c, phase))
				{
					continue;
				}
				Advance(c);
			}
			s_All.RemoveAll(c => c.m_Finished);
		}

		static bool Ready(Coroutine c, Wait phase)
		{
			switch (c.m_Wait)
			{
				case Wait.EndOfFrame:
					return phase == Wait.EndOfFrame;
				case Wait.FixedStep:
					return phase == Wait.FixedStep;
				default:
					if (phase != Wait.NextFrame)
					{
						return false;
					}
					break;
			}
			switch (c.m_Wait)
			{
				case Wait.NextFrame:
					return Time.frameCount > c.m_WaitFrame;
				case Wait.ScaledTime:
					return Time.frameCount > c.m_WaitFrame && Time.s_Time >= c.m_WaitUntil;
				case Wait.RealTime:
					return Time.frameCount > c.m_WaitFrame && Time.s_RealTime >= c.m_WaitUntil;
				case Wait.Operation:
					return Time.frameCount > c.m_WaitFrame && ((AsyncOperation)c.m_WaitOn).m_IsDone;
				case Wait.Routine:
					return ((Coroutine)c.m_WaitOn).m_Finished;
			}
			return false;
		}

		internal static void Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_All)
			{
				if (!c.m_Finished && which(c))
				{
					c.m_Finished = true;
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_All)
			{
				if (c.m_Owner == (object)owner)
				{
					c.m_Finished = true;
				}
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine c in s_All)
			{
				c.m_Finished = true;
			}
			s_All.Clear();
		}
	}

	internal static class Invokes
	{
		sealed class Entry
		{
			internal MonoBehaviour m_Owner;
			internal string m_Name;
			internal double m_Due;
			internal float m_Rate;
			internal bool m_Cancelled;
		}

		static readonly List<Entry> s_All = new List<Entry>();

		static double Now { get { return Time.s_InFixedStep ? Time.s_FixedTime : Time.s_Time; } }

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			if (owner.m_Destroyed)
			{
				return;
			}
			Entry e = new Entry();
			e.m_Owner = owner;
			e.m_Name = name;
			e.m_Due = Now + Math.Max(0f, time);
			e.m_Rate = rate;
			s_All.Add(e);
		}

		internal static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Entry e in s_All)
			{
				if (e.m_Owner == (object)owner && (name == null || e.m_Name == name))
				{
					e.m_Cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			foreach (Entry e in s_All)
			{
				if (!e.m_Cancelled && e.m_Owner == (object)owner && (name == null || e.m_Name == name))
				{
					return true;
				}
			}
			return false;
		}

		// Fires the calls that are due on scaled time; they run on inactive objects too.
		internal static void Run()
		{
			int count = s_All.Count;
			for (int i = 0; i < count; i++)
			{
				Entry e = s_All[i];
				if (e.m_Cancelled)
				{
					continue;
				}
				if (e.m_Owner.m_Destroyed)
				{
					e.m_Cancelled = true;
					continue;
				}
				if (Time.s_Time < e.m_Due)
				{
					continue;
				}
				if (e.m_Rate > 0f)
				{
					e.m_Due += e.m_Rate;
					if (e.m_Due <= Time.s_Time)
					{
						e.m_Due = Time.s_Time + e.m_Rate;
					}
				}
				else
				{
					e.m_Cancelled = true;
				}
				MethodInfo method = Messages.FindInvokeMethod(e.m_Owner.GetType(), e.m_Name);
				if (method == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_Name + " couldn't be called.");
					continue;
				}
				Messages.Call(e.m_Owner, method, null);
			}
			s_All.RemoveAll(x => x.m_Cancelled);
		}

		internal static void Clear()
		{
			s_All.Clear();
		}
	}
}
