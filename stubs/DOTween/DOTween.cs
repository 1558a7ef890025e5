// Stand-in for the DOTween tweening library: DOTween.To/Sequence/Kill, the settings and control extensions (Play, Pause, Kill), and the frame runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> activeTweens = new List<Tween>();
		static DOTweenRunner runner;

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration,
				(a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t)));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration,
				(a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t)));
		}

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		/// <summary>
		/// Kills the playing tweens whose target or id is targetOrId (completing them first if asked);
		/// returns how many were killed.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null)
				return 0;
			int killed = 0;
			foreach (Tween t in activeTweens.ToArray())
			{
				if (!t.active)
					continue;
				if (!Equals(t.target, targetOrId) && !Equals(t.id, targetOrId))
					continue;
				if (complete)
					t.Complete();
				KillTween(t);
				killed++;
			}
			return killed;
		}

		static T Add<T>(T tween) where T : Tween
		{
			EnsureRunner();
			tween.creationFrame = Time.frameCount;
			activeTweens.Add(tween);
			return tween;
		}

		internal static void KillTween(Tween t)
		{
			t.DoKill();
			activeTweens.Remove(t);
		}

		/// <summary>A nested tween is played by its sequence, no longer by itself.</summary>
		internal static void Unregister(Tween t)
		{
			activeTweens.Remove(t);
		}

		static void EnsureRunner()
		{
			if (runner != null)
				return;
			// The runner is gone with the world it ran in (or was never made): so are that world's tweens.
			foreach (Tween t in activeTweens)
				t.DoKill();
			activeTweens.Clear();
			GameObject go = new GameObject("[DOTween]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<DOTweenRunner>();
		}

		/// <summary>One frame: every playing tween advances by the frame's scaled (or, after SetUpdate(true), unscaled) time.</summary>
		internal static void Update()
		{
			int frame = Time.frameCount;
			foreach (Tween t in activeTweens.ToArray())
			{
				if (!t.active || !t.isPlaying || t.isSequenced || t.creationFrame == frame)
					continue;
				float dt = t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
				t.GotoElapsed(t.elapsed + dt);
				if (t.active && t.isComplete)
					KillTween(t);
			}
		}
	}

	/// <summary>Hidden component that advances the tweens on each engine frame.</summary>
	internal sealed class DOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active)
				t.easeType = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t != null && t.active)
				t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && t.active)
			{
				t.SetLoops(loops);
				t.loopType = loopType;
			}
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.active)
				t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null && t.active)
				t.target = target;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onComplete = action;
			return t;
		}

		/// <summary>Adds the tween at the end of the sequence; the sequence plays it from then on.</summary>
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s == null || !s.active || t == null || !t.active)
				return s;
			DOTween.Unregister(t);
			s.AppendTween(t);
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isSequenced)
				t.isPlaying = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isSequenced)
				t.isPlaying = false;
			return t;
		}

		/// <summary>Stops the tween for good (completing it first if asked); a killed tween is never updated again.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active)
				return;
			if (complete)
				t.Complete();
			DOTween.KillTween(t);
		}
	}
}
