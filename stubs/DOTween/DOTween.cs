// Replacement for the DOTween tween library (namespace DG.Tweening), with the members that src/ calls.
// Tweens move their values over the engine stand-in's frames by their ease; loops and sequences
// are played on one timeline.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { OutQuad, Linear, OutCirc, OutElastic, OutExpo }
	public enum LoopType { Restart, Yoyo }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T x);

	public abstract class Tween
	{
		internal float duration, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool relative, started;

		protected Tween() { DOTween.tweens.Add(this); }

		/// <summary>
		/// Gives the length of one loop, whereas DOTween's Duration counts all loops by default.
		/// </summary>
		public float Duration() => duration;

		/// <summary>Puts the tween at time t (0 to its duration) of one loop.</summary>
		internal abstract void Goto(float t);

		/// <summary>Moves the tween on by deltaTime; false once its last loop has ended.</summary>
		internal bool Advance(float deltaTime)
		{
			elapsed += deltaTime;
			bool done = loops >= 0 && elapsed >= duration * loops;
			if (done) elapsed = duration * loops;
			int loop = duration <= 0 ? 0 : (int)(elapsed / duration);
			if (done) loop = Math.Max(loops - 1, 0);
			float t = duration <= 0 ? 0 : elapsed - loop * duration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = duration - t;
			Goto(t);
			return !done;
		}
	}

	public class Tweener : Tween
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly Vector3 endValue;
		Vector3 from, change;

		internal Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
		}

		/// <summary>The start value is read when the tween first plays; a relative end is added to it.</summary>
		internal override void Goto(float t)
		{
			if (!started)
			{
				started = true;
				from = getter();
				change = relative ? endValue : endValue - from;
			}
			setter(from + change * DOTween.Evaluate(ease, duration <= 0 ? 1 : t / duration));
		}
	}

	public class Sequence : Tween
	{
		readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
		float lastAt;

		internal Sequence() { ease = Ease.Linear; }

		public Sequence Append(Tween t) => Insert(lastAt = duration, t);
		public Sequence Join(Tween t) => Insert(lastAt, t);

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.tweens.Remove(t);
			items.Add((atPosition, t));
			duration = Math.Max(duration, atPosition + t.duration);
			return this;
		}

		internal override void Goto(float t)
		{
			foreach (var (at, tween) in items)
				if (t >= at || tween.started) tween.Goto(Math.Min(Math.Max(t - at, 0), tween.duration));
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			Engine.lateUpdate += Update;
			Engine.reset += tweens.Clear;
		}

		static void Update(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
				if (!t.Advance(deltaTime)) tweens.Remove(t);
		}

		/// <summary>
		/// An empty body: the arguments are ignored, whereas DOTween's Init applies the recycling,
		/// safe-mode and logging settings it is given.
		/// </summary>
		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }
		public static Sequence Sequence() => new Sequence();
		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => new Tweener(getter, setter, endValue, duration);

		internal static float Evaluate(Ease ease, float x)
		{
			switch (ease)
			{
				case Ease.Linear: return x;
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
				case Ease.OutExpo: return x >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * x);
				case Ease.OutElastic: return x <= 0 || x >= 1 ? x : (float)(Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * 2 * Math.PI / 3) + 1);
				default: return x * (2 - x);
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
	}

	public static class ShortcutExtensions
	{
		/// <summary>A tween of one axis (0, 1 or 2) of a vector; the other axes are left as they are.</summary>
		static Tweener Axis(DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration) =>
			new Tweener(getter, v => { Vector3 c = getter(); setter(new Vector3(axis == 0 ? v.x : c.x, axis == 1 ? v.y : c.y, axis == 2 ? v.z : c.z)); },
				new Vector3(endValue, endValue, endValue), duration);

		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => new Tweener(() => t.position, v => t.position = v, endValue, duration);
		public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Axis(() => t.position, v => t.position = v, 0, endValue, duration);
		public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Axis(() => t.position, v => t.position = v, 1, endValue, duration);
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => new Tweener(() => t.localPosition, v => t.localPosition = v, endValue, duration);
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) => Axis(() => t.localPosition, v => t.localPosition = v, 0, endValue, duration);
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => Axis(() => t.localPosition, v => t.localPosition = v, 1, endValue, duration);
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => new Tweener(() => t.localScale, v => t.localScale = v, endValue, duration);
		public static Tweener DOScaleY(this Transform t, float endValue, float duration) => Axis(() => t.localScale, v => t.localScale = v, 1, endValue, duration);
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => new Tweener(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
	}
}
