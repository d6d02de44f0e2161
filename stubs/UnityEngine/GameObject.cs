// Stand-in for the game engine (UnityEngine): GameObject with active state, components and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool self = true, kept, template, pending;
		internal string scene;
		public int layer { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			template = Engine.makingTemplate;
			scene = SceneManagement.SceneManager.SceneForNewObjects;
			Add(typeof(Transform));
			if (!template) Engine.objects.Add(this);
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => self && !destroyed && (transform.up is null || transform.up.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Engine.TouchTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)Add(typeof(T));
		internal Component Add(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			if (c is Transform t)
			{
				if (transform is not null) { t.Take(transform); transform.destroyed = true; components[0] = t; }
				else components.Add(t);
				transform = t;
				return t;
			}
			components.Add(c);
			if (c is MonoBehaviour m && !template) Engine.behaviours.Add(m);
			Engine.Touch(this);
			return c;
		}

		internal Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			if (GetComponent(typeof(T)) is T found) return found;
			foreach (Transform ch in transform.children)
				if (ch.gameObject.GetComponentInChildren<T>() is T t) return t;
			return default;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(list);
			return list.ToArray();
		}
		void Collect<T>(List<T> list)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components) if (c is T t) list.Add(t);
			foreach (Transform ch in transform.children) ch.gameObject.Collect(list);
		}

		/// <summary>
		/// Only a whole name matches. Unity also reads a name that contains '/' as a path down the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in Engine.objects)
				if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
