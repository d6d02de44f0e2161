// Stand-in for the game engine (UnityEngine): Transform hierarchy with local and world placement.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3? hint;
		internal Transform up;
		internal List<Transform> children = new List<Transform>();

		public Transform parent { get => up; set => SetParent(value); }
		internal Transform root => up is null ? this : up.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Only direct children match, by whole name; Unity's lookup also follows a path such as
		/// "Arm/Hand".
		/// </summary>
		public Transform FindChild(string n) => children.Find(c => c.name == n);
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t is not null; t = t.up)
				if (ReferenceEquals(t, parent)) return true;
			return false;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Quaternion localRotation { get => lr; set { lr = value; hint = null; } }
		// Euler angles set here read back exactly, until the rotation is changed another way.
		public Vector3 localEulerAngles
		{
			get => hint ?? lr.eulerAngles;
			set { lr = Quaternion.Euler(value); hint = new Vector3(Mathf.Angle360(value.x), Mathf.Angle360(value.y), Mathf.Angle360(value.z)); }
		}
		public Vector3 position
		{
			get => up is null ? lp : up.TransformPoint(lp);
			set => lp = up is null ? value : up.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => up is null ? lr : Quaternion.Mul(up.rotation, lr);
			set { lr = up is null ? value : Quaternion.Mul(up.rotation.inverse, value); hint = null; }
		}
		internal Vector3 lossyScale => up is null ? ls : Vector3.Scale(up.lossyScale, ls);

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + Quaternion.Rotate(lr, Vector3.Scale(ls, p));
			return up is null ? v : up.TransformPoint(v);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (up is not null) p = up.InverseTransformPoint(p);
			Vector3 v = Quaternion.Rotate(lr.inverse, p - lp);
			return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
		}

		public void Rotate(Vector3 eulers) => localRotation = Quaternion.Mul(lr, Quaternion.Euler(eulers));
		public void Rotate(Vector3 axis, float angle) => localRotation = Quaternion.Mul(lr, Quaternion.AngleAxis(angle, axis));
		public void Translate(float x, float y, float z) => position = position + Quaternion.Rotate(rotation, new Vector3(x, y, z));

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			up?.children.Remove(this);
			up = parent;
			up?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (up is not null)
				{
					Vector3 s = up.lossyScale;
					ls = new Vector3(s.x == 0 ? ls.x : ws.x / s.x, s.y == 0 ? ls.y : ws.y / s.y, s.z == 0 ? ls.z : ws.z / s.z);
				}
				else ls = ws;
			}
			Engine.TouchTree(gameObject);
		}

		internal void Take(Transform o)
		{
			lp = o.lp; lr = o.lr; ls = o.ls; hint = o.hint; up = o.up; children = o.children;
			foreach (Transform c in children) c.up = this;
			if (up is not null) up.children[up.children.IndexOf(o)] = this;
		}
	}
}
