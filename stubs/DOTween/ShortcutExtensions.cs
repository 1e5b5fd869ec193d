// Stand-in for DOTween (DG.Tweening): the shortcut tweens on transforms and colours, written from the game's calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
			To(t, duration, () => t.position, v => t.position = v, endValue, snapping);
		public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
			ToAxis(t, duration, () => t.position, v => t.position = v, 0, endValue, snapping);
		public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
			ToAxis(t, duration, () => t.position, v => t.position = v, 1, endValue, snapping);
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
			To(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, snapping);
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
			ToAxis(t, duration, () => t.localPosition, v => t.localPosition = v, 0, endValue, snapping);
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
			ToAxis(t, duration, () => t.localPosition, v => t.localPosition = v, 1, endValue, snapping);

		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
			To(t, duration, () => t.localScale, v => t.localScale = v, endValue, false);
		public static Tweener DOScale(this Transform t, float endValue, float duration) =>
			DOScale(t, new Vector3(endValue, endValue, endValue), duration);
		public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
			ToAxis(t, duration, () => t.localScale, v => t.localScale = v, 0, endValue, false);
		public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
			ToAxis(t, duration, () => t.localScale, v => t.localScale = v, 1, endValue, false);

		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			Rotate(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, endValue, mode);
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			Rotate(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, mode);

		/// <summary>
		/// This stub returns a Tweener from DOJump and DOLocalJump, unlike DOTween, where both
		/// return a Sequence.
		/// </summary>
		public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
			Jump(t, duration, () => t.position, v => t.position = v, endValue, jumpPower, numJumps, snapping);
		public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
			Jump(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, jumpPower, numJumps, snapping);

		// Shakes around the start position in the x/y plane: vibrato turns a second, each turned up to randomness degrees off
		// the opposite way, the strength fading to nothing when fadeOut; it ends back on the start position.
		public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return DOTween.Add(new Tweener(t, duration, () =>
			{
				Vector3 from = t.localPosition;
				int n = Math.Max(2, (int)(vibrato * duration));
				Vector3[] points = new Vector3[n + 1];
				float angle = UnityEngine.Random.Range(0f, 360f);
				for (int i = 1; i < n; i++)
				{
					if (i > 1)
						angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
					float s = fadeOut ? strength * (n - i) / n : strength;
					points[i] = new Vector3(MathF.Cos(angle * MathF.PI / 180) * s, MathF.Sin(angle * MathF.PI / 180) * s, 0);
				}
				return e =>
				{
					float f = e * n;
					int i = Math.Clamp((int)f, 0, n - 1);
					t.localPosition = e >= 1 ? from : Snap(from + Vector3.LerpUnclamped(points[i], points[i + 1], f - i), snapping);
				};
			}));
		}

		public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
			Fade(r, duration, () => r.color, c => r.color = c, endValue);
		public static Tweener DOFade(this UnityEngine.UI.Image r, float endValue, float duration) =>
			Fade(r, duration, () => r.color, c => r.color = c, endValue);
		public static Tweener DOFade(this UnityEngine.UI.Text r, float endValue, float duration) =>
			Fade(r, duration, () => r.color, c => r.color = c, endValue);

		static Tweener To(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snapping)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 from = get();
				return e => set(e == 1 ? end : Snap(Vector3.LerpUnclamped(from, end, e), snapping));
			}));
		}

		// One axis only: the other axes keep whatever they have meanwhile.
		static Tweener ToAxis(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float end, bool snapping)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				float from = get()[axis];
				return e =>
				{
					Vector3 v = get();
					v[axis] = e == 1 ? end : from + (end - from) * e;
					set(Snap(v, snapping));
				};
			}));
		}

		// Fast turns each euler angle the short way round; FastBeyond360 turns by the full difference asked.
		static Tweener Rotate(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, RotateMode mode)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 from = get(), delta = end - from;
				if (mode == RotateMode.Fast)
					for (int i = 0; i < 3; i++)
					{
						float d = delta[i] % 360;
						delta[i] = d > 180 ? d - 360 : d < -180 ? d + 360 : d;
					}
				return e => set(e == 1 ? end : from + delta * e);
			}));
		}

		// Goes to end on a straight line while hopping numJumps arcs jumpPower high on y.
		static Tweener Jump(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, float jumpPower, int numJumps, bool snapping)
		{
			numJumps = Math.Max(1, numJumps);
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 from = get();
				return e =>
				{
					float hop = e * numJumps % 1;
					set(e == 1 ? end : Snap(Vector3.LerpUnclamped(from, end, e) + new Vector3(0, jumpPower * 4 * hop * (1 - hop), 0), snapping));
				};
			}));
		}

		static Tweener Fade(UnityEngine.Object target, float duration, Func<Color> get, Action<Color> set, float end)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				float from = get().a;
				return e =>
				{
					Color c = get();
					c.a = e == 1 ? end : from + (end - from) * e;
					set(c);
				};
			}));
		}

		static Vector3 Snap(Vector3 v, bool snapping) =>
			snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
	}
}
