// Stand-in for DOTween: position shakes and paths on a transform, advanced by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum PathType { Linear, CatmullRom }

	public enum PathMode { Full3D }

	public abstract class Tweener { }

	// Runs apply(t), t from 0 to 1, once a frame over the duration of game time; stops if the target is destroyed.
	sealed class FrameTween : Tweener
	{
		readonly Transform target;
		readonly float duration;
		readonly Action<float> apply;
		float elapsed;

		internal FrameTween(Transform target, float duration, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.apply = apply;
			Engine.OnFrame += Step;
		}

		void Step()
		{
			if (!target) { Engine.OnFrame -= Step; return; }
			elapsed += Time.deltaTime;
			float t = elapsed >= duration ? 1 : elapsed / duration;
			apply(t);
			if (t >= 1) Engine.OnFrame -= Step;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
			=> target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);

		// Random offsets around the start, fading out if asked; at the end the transform is back where it was.
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			Vector3 start = target.localPosition;
			return new FrameTween(target, duration, t =>
			{
				float k = t >= 1 ? 0 : fadeOut ? 1 - t : 1;
				target.localPosition = new Vector3(start.x + UnityEngine.Random.Range(-1f, 1f) * strength.x * k,
					start.y + UnityEngine.Random.Range(-1f, 1f) * strength.y * k, start.z + UnityEngine.Random.Range(-1f, 1f) * strength.z * k);
			});
		}

		// Moves at an even speed from the current position through the points, in straight segments.
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			List<Vector3> points = new List<Vector3> { target.position };
			points.AddRange(path);
			float length = 0;
			for (int i = 1; i < points.Count; i++)
				length += Vector3.Distance(points[i - 1], points[i]);
			return new FrameTween(target, duration, t =>
			{
				float d = t * length;
				for (int i = 1; i < points.Count; i++)
				{
					float seg = Vector3.Distance(points[i - 1], points[i]);
					if (d <= seg || i == points.Count - 1)
					{
						target.position = seg > 0 ? Vector3.Lerp(points[i - 1], points[i], d / seg) : points[i];
						return;
					}
					d -= seg;
				}
			});
		}
	}
}
