// Stand-in for DOTween (DG.Tweening): the tween manager, eases and rotate modes, written from the game's calls.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public enum Ease { Linear, InSine, InExpo, OutQuad, InBack, OutBack, InOutBack, OutBounce, OutElastic, Flash }

	public enum RotateMode { Fast, FastBeyond360 }

	public static class DOTween
	{
		public static bool useSafeMode = true;

		static readonly List<Tween> s_tweens = new List<Tween>();

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		// Kills the running tweens whose id (or target) is the given one; returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in Find(targetOrId))
			{
				t.Kill(complete);
				n++;
			}
			return n;
		}

		public static int Pause(object targetOrId)
		{
			int n = 0;
			foreach (Tween t in Find(targetOrId))
			{
				t.playing = false;
				n++;
			}
			return n;
		}

		static List<Tween> Find(object targetOrId)
		{
			return s_tweens.FindAll(t => !t.killed && t.parent == null && (Equals(t.id, targetOrId) || (t.Target != null && Equals(t.Target, targetOrId))));
		}

		internal static T Add<T>(T t) where T : Tween
		{
			s_tweens.Add(t);
			return t;
		}

		// Called by UnityEngine.Host once a frame; tweens made during this call start on the next one.
		internal static void HostUpdate(float deltaTime)
		{
			foreach (Tween t in s_tweens.ToArray())
			{
				if (t.killed || t.parent != null || !t.playing)
					continue;
				if (t.Gone)
					t.killed = true;
				else
					t.Goto(t.position + deltaTime);
				if (t.completed)
					t.killed = true;
			}
			s_tweens.RemoveAll(t => t.killed || t.parent != null);
		}

		internal static void HostReset()
		{
			s_tweens.Clear();
			useSafeMode = true;
		}

		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0)
				return 0;
			if (t >= 1)
				return 1;
			const float s = 1.70158f, pi = MathF.PI;
			switch (ease)
			{
			case Ease.Linear: return t;
			case Ease.InSine: return 1 - MathF.Cos(t * pi / 2);
			case Ease.InExpo: return MathF.Pow(2, 10 * (t - 1));
			case Ease.InBack: return t * t * ((s + 1) * t - s);
			case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			case Ease.InOutBack:
				{
					const float s2 = s * 1.525f;
					if (t < 0.5f)
						return 2 * t * t * ((s2 + 1) * 2 * t - s2);
					t = 2 * t - 2;
					return (t * t * ((s2 + 1) * t + s2) + 2) / 2;
				}
			case Ease.OutBounce:
				if (t < 1 / 2.75f)
					return 7.5625f * t * t;
				if (t < 2 / 2.75f)
					return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
				if (t < 2.5f / 2.75f)
					return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
				return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
			case Ease.OutElastic: return MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * 2 * pi / 3) + 1;
			case Ease.Flash: return t * MathF.Abs(MathF.Cos(2 * pi * t));	// blinks out twice on the way, lit at the end
			default: return 1 - (1 - t) * (1 - t);	// OutQuad
			}
		}
	}
}
