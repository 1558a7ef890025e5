// Stand-in for the DOTween tweening library: tweens, tweeners and sequences, with their loops, eases and timing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	/// <summary>
	/// A tween: plays over its duration (times its loops) on the engine's frames. Its elapsed time counts
	/// from its first update; <see cref="GotoElapsed"/> renders the state at a given elapsed time.
	/// </summary>
	public abstract class Tween
	{
		// DOTween.To sets neither; they are what DOTween.Kill(targetOrId) matches.
		internal object target;
		internal object id;

		internal float duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType;
		internal bool isIndependentUpdate;
		internal TweenCallback onComplete;

		internal bool active = true;
		internal bool isPlaying = true;
		internal bool isSequenced;
		internal Sequence parent;
		internal bool isComplete;
		internal float elapsed;
		internal int creationFrame;

		/// <summary>Duration of all loops; infinity for infinite loops.</summary>
		internal float FullDuration
		{
			get
			{
				if (duration <= 0f) return 0f;
				return loops < 0 ? float.PositiveInfinity : duration * loops;
			}
		}

		/// <summary>Moves the tween to the given elapsed time (clamped to its full duration) and fires OnComplete on reaching the end.</summary>
		internal void GotoElapsed(float newElapsed)
		{
			if (!active)
				return;
			float full = FullDuration;
			if (newElapsed < 0f) newElapsed = 0f;
			if (newElapsed > full) newElapsed = full;
			float prev = elapsed;
			elapsed = newElapsed;
			Render(prev, newElapsed);
			if (!active)
				return;
			if (newElapsed >= full)
			{
				if (!isComplete)
				{
					isComplete = true;
					if (onComplete != null)
					{
						try
						{
							onComplete();
						}
						catch (Exception e)
						{
							UnityEngine.Debug.Log("DOTween: OnComplete callback error: " + e);
						}
					}
				}
			}
			else
			{
				isComplete = false;
			}
		}

		/// <summary>Loop index and position inside that loop at the given elapsed time.</summary>
		internal void Split(float at, out int loop, out float position)
		{
			if (duration <= 0f)
			{
				loop = 0;
				position = 0f;
				return;
			}
			if (loops >= 0 && at >= duration * loops)
			{
				loop = Math.Max(loops - 1, 0);
				position = duration;
				return;
			}
			loop = (int)Math.Floor(at / duration);
			position = at - loop * duration;
			if (position > duration) position = duration;
		}

		/// <summary>True when that loop plays backwards (odd loops of a Yoyo).</summary>
		internal bool IsBackwards(int loop)
		{
			return loopType == LoopType.Yoyo && loop % 2 == 1;
		}

		internal abstract void Render(float prevElapsed, float newElapsed);

		/// <summary>Stops the tween for good; a killed tween is never updated again.</summary>
		internal virtual void DoKill()
		{
			active = false;
			isPlaying = false;
		}

		/// <summary>Jumps to the end (unless it loops forever) and fires OnComplete.</summary>
		internal void Complete()
		{
			if (!active || loops < 0)
				return;
			GotoElapsed(FullDuration);
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener()
		{
			easeType = Ease.OutQuad;
		}
	}

	public sealed class Sequence : Tween
	{
		struct Entry
		{
			public float start;
			public Tween tween;
		}

		readonly List<Entry> entries = new List<Entry>();

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal void AppendTween(Tween t)
		{
			if (t == null || !t.active || t.isSequenced || ReferenceEquals(t, this))
				return;
			t.isSequenced = true;
			t.parent = this;
			t.isPlaying = false;
			// A nested tween cannot loop forever.
			if (t.loops < 0) t.loops = 1;
			entries.Add(new Entry { start = duration, tween = t });
			duration += t.FullDuration;
		}

		internal override void Render(float prevElapsed, float newElapsed)
		{
			if (duration <= 0f)
				return;
			int prevLoop, newLoop;
			float prevPos, newPos;
			Split(prevElapsed, out prevLoop, out prevPos);
			Split(newElapsed, out newLoop, out newPos);
			if (newLoop - prevLoop > 2)
			{
				// Whole loops passed in one step: only the last two matter for the state.
				prevLoop = newLoop - 2;
				prevPos = 0f;
				if (loopType == LoopType.Restart)
					MoveTo(duration, 0f);
			}
			for (int loop = prevLoop; loop <= newLoop && active; loop++)
			{
				bool backwards = IsBackwards(loop);
				float fromPos = loop == prevLoop ? prevPos : 0f;
				float toPos = loop == newLoop ? newPos : duration;
				if (loop > prevLoop && loopType == LoopType.Restart)
					MoveTo(duration, 0f);
				MoveTo(SequenceTime(fromPos, backwards), SequenceTime(toPos, backwards));
			}
		}

		float SequenceTime(float position, bool backwards)
		{
			float t = backwards ? duration - position : position;
			return EaseManager.Evaluate(easeType, t / duration) * duration;
		}

		/// <summary>Brings every nested tween that lies between the two sequence times to its state at 'to', in play order.</summary>
		void MoveTo(float from, float to)
		{
			if (to >= from)
			{
				for (int i = 0; i < entries.Count && active; i++)
				{
					Entry e = entries[i];
					float end = e.start + e.tween.FullDuration;
					if (e.start <= to && end >= from)
						e.tween.GotoElapsed(to - e.start);
				}
			}
			else
			{
				for (int i = entries.Count - 1; i >= 0 && active; i--)
				{
					Entry e = entries[i];
					float end = e.start + e.tween.FullDuration;
					if (e.start <= from && end >= to)
						e.tween.GotoElapsed(to - e.start);
				}
			}
		}

		internal override void DoKill()
		{
			base.DoKill();
			foreach (Entry e in entries)
				e.tween.DoKill();
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// A tweener of one value: reads the start value from the getter when it starts, then sets
	/// start + (end - start) * ease(time) through the setter on every update.
	/// </summary>
	public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly DOGetter<T1> getter;
		readonly DOSetter<T1> setter;
		readonly T2 endValue;
		readonly Func<T1, T2, float, T1> interpolate;
		T1 startValue;
		bool startupDone;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> interpolate)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.interpolate = interpolate;
		}

		internal override void Render(float prevElapsed, float newElapsed)
		{
			// As DOTween's safe mode: a getter or setter that fails (e.g. its object is gone) kills the tween,
			// and the sequence it is in.
			if (TargetGone.Of(getter) || TargetGone.Of(setter))
			{
				KillWithParent();
				return;
			}
			try
			{
				if (!startupDone)
				{
					startValue = getter();
					startupDone = true;
				}
				int loop;
				float position;
				Split(newElapsed, out loop, out position);
				float t;
				if (duration <= 0f)
					t = 1f;
				else
					t = (IsBackwards(loop) ? duration - position : position) / duration;
				setter(interpolate(startValue, endValue, EaseManager.Evaluate(easeType, t)));
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log("DOTween: tween killed, its target failed: " + e.Message);
				KillWithParent();
			}
		}

		void KillWithParent()
		{
			Tween top = this;
			while (top.parent != null)
				top = top.parent;
			DOTween.KillTween(top);
		}
	}

	/// <summary>
	/// Whether a getter or setter belongs to an engine object that was destroyed: the script whose
	/// lambda it is (its own object, or the object its closure captured as 'this'). In Unity such
	/// a lambda throws on the destroyed object and DOTween's safe mode kills the tween.
	/// </summary>
	internal static class TargetGone
	{
		static readonly Dictionary<Type, FieldInfo> thisFields = new Dictionary<Type, FieldInfo>();

		internal static bool Of(Delegate d)
		{
			if (d == null || d.Target == null)
				return false;
			object owner = d.Target;
			if (!(owner is UnityEngine.Object))
			{
				FieldInfo thisField = ThisField(owner.GetType());
				if (thisField == null)
					return false;
				owner = thisField.GetValue(owner);
			}
			UnityEngine.Object engineObject = owner as UnityEngine.Object;
			return !ReferenceEquals(engineObject, null) && engineObject == null;
		}

		static FieldInfo ThisField(Type closureType)
		{
			FieldInfo field;
			if (!thisFields.TryGetValue(closureType, out field))
			{
				// The C# compiler keeps the captured 'this' of a lambda in a field named "<>4__this".
				if (closureType.IsDefined(typeof(CompilerGeneratedAttribute), false))
					field = closureType.GetField("<>4__this", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				thisFields[closureType] = field;
			}
			return field;
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct VectorOptions
	{
	}

	public struct ColorOptions
	{
	}
}
