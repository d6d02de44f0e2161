// Stand-in for the game engine (UnityEngine): rays against box colliders, layer masks.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		int mask;
		public static implicit operator int(LayerMask mask) => mask.mask;
		public static implicit operator LayerMask(int value) => new LayerMask { mask = value };
	}

	public struct Ray
	{
		internal Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 normal { get; set; }
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider { }

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		// The nearest box (unit cube of the collider's transform) the ray enters within maxDistance; triggers count too.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			bool found = false;
			foreach (GameObject g in Engine.objects)
			{
				if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (Component c in g.components)
					if (c is BoxCollider b && Hit(ray, b.transform, out float d, out Vector3 n) && d <= maxDistance)
					{
						maxDistance = d;
						found = true;
						hitInfo = new RaycastHit { collider = b, normal = n };
					}
			}
			return found;
		}

		static bool Hit(Ray ray, Transform t, out float d, out Vector3 normal)
		{
			d = 0;
			normal = Vector3.zero;
			Vector3 s = t.lossyScale;
			if (s.x * s.y * s.z == 0) return false;
			Vector3 o = t.InverseTransformPoint(ray.origin), e = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(e[i]) < 1e-9f)
				{
					if (o[i] < -0.5f || o[i] > 0.5f) return false;
					continue;
				}
				float a = (-0.5f - o[i]) / e[i], b = (0.5f - o[i]) / e[i];
				if (a > b) (a, b) = (b, a);
				if (a > near) { near = a; axis = i; }
				far = Math.Min(far, b);
			}
			// A ray that starts inside a box does not hit it.
			if (axis < 0 || near > far || near < 0) return false;
			float side = e[axis] > 0 ? -1 : 1;
			normal = Quaternion.Rotate(t.rotation, new Vector3(axis == 0 ? side : 0, axis == 1 ? side : 0, axis == 2 ? side : 0));
			d = near;
			return true;
		}
	}
}
