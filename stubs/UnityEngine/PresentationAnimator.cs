// Stand-in for the Unity engine: Animator, which keeps its parameters and the states asked for and animates nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		private readonly List<string> triggersSet = new List<string>();
		private float m_Speed = 1f;
		private string m_State = "";

		// Raised after any parameter is set (the animator, the parameter's name, its new value; a reset
		// trigger gives false). The host may hang its stand-ins for animation events on it.
		public static event Action<Animator, string, object> ParameterChanged;

		// Every parameter set so far with its current value (triggers: true while set, false once reset).
		public IReadOnlyDictionary<string, object> Parameters
		{
			get { return parameters; }
		}

		// The names of the triggers set, in order, a name for each SetTrigger call.
		public IReadOnlyList<string> TriggersSet
		{
			get { return triggersSet; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		// The state last started with Play ("" until then).
		public string CurrentState
		{
			get { return m_State; }
		}

		public void SetBool(string name, bool value) { Set(name, value); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public void SetInteger(string name, int value) { Set(name, value); }

		public void SetTrigger(string name)
		{
			triggersSet.Add(name);
			Set(name, true);
		}

		public void ResetTrigger(string name)
		{
			Set(name, false);
		}

		public bool GetBool(string name)
		{
			object v;
			return parameters.TryGetValue(name, out v) && v is bool b && b;
		}

		public float GetFloat(string name)
		{
			object v;
			if (!parameters.TryGetValue(name, out v)) return 0f;
			if (v is float f) return f;
			if (v is int i) return i;
			return 0f;
		}

		public int GetInteger(string name)
		{
			object v;
			if (!parameters.TryGetValue(name, out v)) return 0;
			if (v is int i) return i;
			if (v is float f) return (int)f;
			return 0;
		}

		public void Play(string stateName)
		{
			m_State = stateName ?? "";
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName);
		}

		private void Set(string name, object value)
		{
			if (name == null) return;
			parameters[name] = value;
			Action<Animator, string, object> handler = ParameterChanged;
			if (handler != null) handler(this, name, value);
		}
	}
}
