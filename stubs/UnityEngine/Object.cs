// Stand-in for the game engine (UnityEngine): Object with names, destruction, null semantics and Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		string objName;
		internal bool destroyed;
		public virtual string name { get => objName; set => objName = value; }
		public HideFlags hideFlags { get; set; }

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object x, Object y) => Alive(x) ? ReferenceEquals(x, y) : !Alive(y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => Alive(exists);

		public static void Destroy(Object obj) { if (Alive(obj)) Engine.destroyQueue.Add(obj); }
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g) g.transform.root.gameObject.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject g in Engine.objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is T t) return t;
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static Object Instantiate(Object original)
		{
			if (original is Component c) return Clone(c.gameObject).components[c.gameObject.components.IndexOf(c)];
			if (!(original is GameObject g))
			{
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			return Clone(g);
		}

		// Copies the object, its children and components; fields that point into the copied tree point into the copy.
		static GameObject Clone(GameObject src)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = null;
			Engine.Hold(() =>
			{
				copy = CloneTree(src, null, map);
				foreach (var p in map)
					if (p.Key is Component a) CopyFields(a, (Component)p.Value, map);
				copy.name = src.name + "(Clone)";
			});
			return copy;
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(s.name) { layer = s.layer, self = s.self };
			if (s.transform.GetType() != typeof(Transform)) g.Add(s.transform.GetType());
			Transform t = g.transform, st = s.transform;
			map[s] = g;
			map[st] = t;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls; t.hint = st.hint;
			if (parent is null) { t.lp = st.position; t.lr = st.rotation; t.hint = null; }
			else { t.up = parent; parent.children.Add(t); }
			foreach (Component c in s.components.ToArray())
				if (!(c is Transform)) map[c] = g.Add(c.GetType());
			foreach (Transform ch in st.children.ToArray()) CloneTree(ch.gameObject, t, map);
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();
		static void CopyFields(Component a, Component b, Dictionary<object, object> map)
		{
			Type type = a.GetType();
			if (!fields.TryGetValue(type, out var list))
			{
				fields[type] = list = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						// The engine's own components keep all their state; scripts keep what the inspector would save.
						if (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)))
							list.Add(f);
			}
			foreach (FieldInfo f in list)
			{
				object v = f.GetValue(a);
				if (v != null && map.TryGetValue(v, out object m)) v = m;
				// A value from outside the copied tree is shared by reference, so a list field
				// points to the same list in both objects. Unity's Instantiate gives the copy its
				// own.
				f.SetValue(b, v);
			}
			if (a is Behaviour ab) ((Behaviour)b).on = ab.on;
		}
	}
}
