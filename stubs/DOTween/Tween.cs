// Stand-in for DOTween (DG.Tweening): tweens, tweeners, sequences and their settings, written from the game's calls.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public object id;
		internal float delay;
		internal int loops = 1;
		internal Ease ease = Ease.OutQuad;
		internal Action onComplete;
		internal Sequence parent;
		internal float seqStart;	// where it sits in its parent sequence
		internal bool playing = true, started, completed, killed;
		internal float position;	// time it has run, delay included
		int m_doneLoops;

		internal abstract float Duration { get; }	// one loop
		internal virtual UnityEngine.Object Target => null;
		internal virtual bool Gone => false;
		internal int Loops => loops < 0 && parent != null ? 1 : loops;
		internal float Full => delay + Duration * Loops;
		internal bool Dead => killed || (parent != null && parent.Dead);

		internal virtual void Startup() { }
		internal virtual void Render(float time) { }	// time within the current loop
		internal virtual void NewLoop() { }

		public void Kill(bool complete = false)
		{
			if (killed || parent != null)
				return;
			if (complete && Loops >= 0)
				Goto(Full);
			killed = true;
		}

		internal void Goto(float time)
		{
			if (completed)
				return;
			position = time;
			if (time < delay)
				return;
			if (!started)
			{
				started = true;
				Startup();
			}
			float d = Duration, p = time - delay;
			bool end = d <= 0 || (Loops >= 0 && p >= d * Loops);
			int loop = end ? Math.Max(Loops, 1) - 1 : (int)(p / d);
			while (m_doneLoops < loop)
			{
				Render(d);
				m_doneLoops++;
				if (Dead)
					return;
				NewLoop();
			}
			Render(end ? d : p - loop * d);
			if (end && !Dead)
			{
				completed = true;
				Run(onComplete);
			}
		}

		// In safe mode an error inside a callback is logged and the tweens go on, as DOTween does.
		static void Run(Action callback)
		{
			if (callback == null)
				return;
			if (!DOTween.useSafeMode)
			{
				callback();
				return;
			}
			try { callback(); }
			catch (Exception e) { UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e.Message); }
		}

		// Back to where it was before it ran (a looping sequence restarting).
		internal virtual void Rewind()
		{
			position = 0;
			m_doneLoops = 0;
			completed = false;
		}
	}

	public class Tweener : Tween
	{
		readonly UnityEngine.Object m_target;
		readonly float m_duration;
		readonly Func<Action<float>> m_setup;	// reads the start values, returns the setter for an eased 0..1
		Action<float> m_apply;

		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup)
		{
			m_target = target;
			m_duration = duration;
			m_setup = setup;
		}

		internal override float Duration => m_duration;
		internal override UnityEngine.Object Target => m_target;
		internal override bool Gone => DOTween.useSafeMode && m_target == null;

		internal override void Startup()
		{
			if (!Gone)
				m_apply = m_setup();
		}

		internal override void Render(float time)
		{
			if (m_apply != null && !Gone)
				m_apply(DOTween.Evaluate(ease, m_duration > 0 ? time / m_duration : 1));
		}

		internal override void Rewind()
		{
			base.Rewind();
			Render(0);
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Callback : Tween
		{
			internal override float Duration => 0;
		}

		readonly List<Tween> m_items = new List<Tween>();
		float m_length, m_lastStart;

		internal Sequence() { }

		internal override float Duration => m_length;

		public Sequence Append(Tween t) => Insert(m_length, t, true);
		public Sequence Join(Tween t) => Insert(m_lastStart, t, true);
		public Sequence AppendCallback(Action callback) => Insert(m_length, new Callback { onComplete = callback }, false);

		public Sequence AppendInterval(float interval)
		{
			m_length += interval;
			return this;
		}

		public Sequence PrependInterval(float interval)
		{
			foreach (Tween t in m_items)
				t.seqStart += interval;
			m_lastStart += interval;
			m_length += interval;
			return this;
		}

		Sequence Insert(float at, Tween t, bool isTween)
		{
			t.parent = this;	// from now on driven by this sequence only
			t.seqStart = at;
			if (isTween)
				m_lastStart = at;
			m_items.Add(t);
			m_length = Math.Max(m_length, at + t.Full);
			return this;
		}

		/// <summary>
		/// The sequence's own ease is never read and its children get the plain elapsed time, so
		/// SetEase on a Sequence does nothing here, while DOTween eases the whole sequence's
		/// timeline.
		/// </summary>
		internal override void Render(float time)
		{
			for (int i = 0; i < m_items.Count; i++)
			{
				Tween t = m_items[i];
				if (t.completed || time < t.seqStart)
					continue;
				t.Goto(Math.Min(time - t.seqStart, t.Full));
				if (Dead)
					return;
			}
		}

		internal override void NewLoop()
		{
			for (int i = m_items.Count - 1; i >= 0; i--)
				if (m_items[i].started)
					m_items[i].Rewind();
		}

		internal override void Rewind()
		{
			base.Rewind();
			NewLoop();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		/// <summary>
		/// Only restarting loops exist here, with no LoopType argument, unlike DOTween, which also
		/// offers Yoyo and Incremental loops.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
		public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
		public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
	}
}
