// Stand-in for the game engine (UnityEngine): the frame loop, message order, coroutines and destruction that the start and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<GameObject> pending = new List<GameObject>();
		static int hold;
		internal static bool makingTemplate, inFrame, endPhase;
		internal static int frame;

		public static bool QuitRequested { get; internal set; }
		public static event Action OnFrame;

		public static void Reset()
		{
			foreach (GameObject g in objects) Mark(g);
			objects.Clear(); behaviours.Clear(); routines.Clear(); destroyQueue.Clear(); pending.Clear();
			hold = 0; frame = 0; inFrame = endPhase = makingTemplate = false; QuitRequested = false;
			Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset(); Random.Reset(); Screen.Reset(); SceneManager.Reset();
			Cursor.visible = true;
		}

		public static void Frame()
		{
			frame++;
			Time.Advance();
			inFrame = true;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live && !b.started) { b.started = true; Call(b, "Start"); }
			// Only Start, Update and OnGUI are sent. Unity also sends FixedUpdate and LateUpdate,
			// and resumes coroutines that yield null before OnGUI, not after it.
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.live && b.started) Call(b, "Update");
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.live && b.started) Call(b, "OnGUI");
			Resume(false);
			endPhase = true;
			Resume(true);
			endPhase = false;
			OnFrame?.Invoke();
			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q) DestroyNow(o);
			}
			inFrame = false;
			SceneManager.RunPending();
			Compact();
			Input.EndFrame();
		}

		public static void Quit()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnApplicationQuit");
		}

		internal static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			routines.RemoveAll(c => c.done);
		}

		// Messages wait while a scene or a copy is being built; then each new object gets them in creation order.
		internal static void Hold(Action build)
		{
			hold++;
			try { build(); }
			finally { hold--; }
			if (hold > 0) return;
			while (pending.Count > 0)
			{
				GameObject[] list = pending.ToArray();
				pending.Clear();
				foreach (GameObject g in list) { g.pending = false; Touch(g); }
			}
		}

		internal static void TouchTree(GameObject g)
		{
			Touch(g);
			foreach (Transform c in g.transform.children.ToArray()) TouchTree(c.gameObject);
		}

		internal static void Touch(GameObject g)
		{
			if (g.template || g.destroyed) return;
			if (hold > 0) { if (!g.pending) { g.pending = true; pending.Add(g); } return; }
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m) Refresh(m);
		}

		internal static void Refresh(MonoBehaviour b)
		{
			GameObject g = b.gameObject;
			if (g.template || b.destroyed) return;
			if (hold > 0) { Touch(g); return; }
			if (g.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
			bool want = !b.destroyed && b.on && g.activeInHierarchy;
			if (want && !b.live) { b.live = true; Call(b, "OnEnable"); }
			else if (!want && b.live) { b.live = false; Call(b, "OnDisable"); }
			if (!g.activeInHierarchy) Stop(b, c => !c.invoke);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				var tree = new List<GameObject>();
				Subtree(g, tree);
				foreach (GameObject t in tree)
					foreach (Component c in t.components.ToArray()) if (c is MonoBehaviour m) Retire(m);
				g.transform.up?.children.Remove(g.transform);
				foreach (GameObject t in tree) Mark(t);
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour m) Retire(m);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else if (!(o is Transform)) o.destroyed = true;
		}
		static void Subtree(GameObject g, List<GameObject> tree)
		{
			tree.Add(g);
			foreach (Transform c in g.transform.children) Subtree(c.gameObject, tree);
		}
		static void Mark(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
		}
		/// <summary>
		/// A destroyed script gets only OnDisable here. Unity also sends OnDestroy to a script that
		/// had been awoken.
		/// </summary>
		static void Retire(MonoBehaviour m)
		{
			if (m.live) { m.live = false; Call(m, "OnDisable"); }
			Stop(m, c => true);
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo mi)) return mi;
			for (Type t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { mi = m; break; }
			return methods[(type, name, args)] = mi;
		}

		internal static void Call(MonoBehaviour b, string message)
		{
			MethodInfo mi = Method(b.GetType(), message, 0);
			if (mi != null) Call(b, mi, null);
		}
		// An exception is logged and the frame goes on, as the engine does.
		internal static object Call(MonoBehaviour b, MethodInfo mi, object[] args)
		{
			try { return mi.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, e = e, name = name };
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in routines) if (ReferenceEquals(c.owner, owner) && which(c)) c.done = true;
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.e.MoveNext()) { c.done = true; return; }
			}
			catch (Exception x) { c.done = true; Debug.LogError(x); return; }
			object y = c.e.Current;
			c.frame = frame;
			c.until = y is WaitForSeconds w ? Time.now + w.seconds : 0;
			c.op = y as AsyncOperation;
			c.endOfFrame = y is WaitForEndOfFrame ? (inFrame && !endPhase ? frame : frame + 1) : -1;
		}

		// null, 0 and other values wait one frame; WaitForSeconds waits game time; an AsyncOperation waits until done.
		static void Resume(bool end)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || (c.endOfFrame >= 0) != end) continue;
				if (end ? frame < c.endOfFrame : frame <= c.frame || Time.now < c.until - 1e-6 || (c.op != null && !c.op.isDone)) continue;
				if (!c.invoke) { Step(c); continue; }
				c.done = true;
				MethodInfo mi = Method(c.owner.GetType(), c.name, 0);
				if (mi != null) Call(c.owner, mi, null);
			}
		}
	}
}
