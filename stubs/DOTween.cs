// Small working replacement of DOTween (DG.Tweening), written from the game's calls: tweens of a
// transform's scale and position, shakes, eases, yoyo loops, pause and kill, run by the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		InBack
	}

	public enum LoopType
	{
		Yoyo
	}

	public enum UpdateType
	{
		Normal,
		Fixed
	}

	/// <summary>
	/// Takes a value from where it is at its first update to an end value, or shakes it around
	/// that start, then calls OnComplete.
	/// </summary>
	public class Tween
	{
		internal static readonly List<Tween> all = new List<Tween> ();
		static readonly System.Random shakes = new System.Random (7);

		internal readonly UnityEngine.Object target;
		readonly Func<Vector3> get;
		readonly Action<Vector3> set;
		readonly Vector3 end;
		readonly float duration;
		internal float strength;
		internal int vibrato;
		Vector3 start, offset;
		float elapsed;
		int loops = 1, beat = -1;
		bool started, paused, fixedStep;
		Ease ease = Ease.OutQuad;
		Action done;

		internal Tween (UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
		{
			this.target = target;
			this.get = get;
			this.set = set;
			this.end = end;
			this.duration = duration;
			all.Add (this);
		}

		public Tween SetEase (Ease ease)
		{
			this.ease = ease;
			return this;
		}

		/// <summary>Fixed tweens advance in the physics step.</summary>
		public Tween SetUpdate (UpdateType type)
		{
			fixedStep = type == UpdateType.Fixed;
			return this;
		}

		/// <summary>Yoyo: odd loops run backward.</summary>
		public Tween SetLoops (int loops, LoopType type)
		{
			this.loops = loops;
			return this;
		}

		public Tween OnComplete (Action done)
		{
			this.done = done;
			return this;
		}

		public void Pause ()
		{
			paused = true;
		}

		public void Play ()
		{
			paused = false;
		}

		internal static void Step (bool fixedStep)
		{
			foreach (var t in all.Where (t => t.fixedStep == fixedStep).ToList ())
				if (all.Contains (t))
					t.Advance ();
		}

		void Advance ()
		{
			if (target == null)
			{
				all.Remove (this);
				return;
			}
			if (paused)
				return;
			if (!started)
			{
				start = get ();
				started = true;
			}
			elapsed += Time.deltaTime;
			float total = duration * loops, e = Math.Min (elapsed, total);
			int loop = duration > 0 ? Math.Min ((int) (e / duration), loops - 1) : 0;
			float t = duration > 0 ? e / duration - loop : 1;
			if (loop % 2 == 1)
				t = 1 - t;
			if (vibrato > 0)
			{
				if ((int) (elapsed * vibrato) != beat)
				{
					beat = (int) (elapsed * vibrato);
					offset = new Vector3 (Shake (), Shake (), Shake ()) * (strength * (1 - e / total));
				}
				set (elapsed < total ? start + offset : start);
			}
			else
				set (start + (end - start) * Eased (t));
			if (elapsed < total)
				return;
			all.Remove (this);
			done?.Invoke ();
		}

		static float Shake () => (float) shakes.NextDouble () * 2 - 1;

		float Eased (float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.InBack:
					return t * t * (2.70158f * t - 1.70158f);
				default:
					return t * (2 - t);
			}
		}
	}

	/// <summary>The tweens the game starts on a Transform or a Camera.</summary>
	public static class TweenShortcuts
	{
		public static Tween DOScale (this Transform t, Vector3 end, float duration) => new Tween (t, () => t.localScale, v => t.localScale = v, end, duration);

		public static Tween DOMove (this Transform t, Vector3 end, float duration) => new Tween (t, () => t.position, v => t.position = v, end, duration);

		public static Tween DOLocalMoveY (this Transform t, float end, float duration) =>
			new Tween (t, () => new Vector3 (0, t.localPosition.y, 0), v => t.localPosition.y = v.y, new Vector3 (0, end, 0), duration);

		public static Tween DOShakeScale (this Transform t, float duration, float strength, int vibrato, float randomness) =>
			new Tween (t, () => t.localScale, v => t.localScale = v, Vector3.zero, duration) { strength = strength, vibrato = vibrato };

		/// <summary>Shakes the camera's rotation by up to strength degrees about each axis.</summary>
		public static Tween DOShakeRotation (this Camera camera, float duration, float strength, int vibrato, float randomness)
		{
			var rest = camera.transform.localRotation;
			return new Tween (camera, () => Vector3.zero, v => camera.transform.localRotation = rest * Quaternion.Euler (v.x, v.y, v.z), Vector3.zero, duration) { strength = strength, vibrato = vibrato };
		}

		/// <summary>Kills the target's tweens without their OnComplete.</summary>
		public static int DOKill (this Transform t) => Tween.all.RemoveAll (w => ReferenceEquals (w.target, t));
	}
}
