// Stand-in for the game engine (UnityEngine): scenes registered by the start, loaded by name or build index.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		class Entry { public Scene scene; public Action build; }
		class Load { public Entry entry; public LoadSceneMode mode; public AsyncOperation op; public int due; }
		static readonly List<Entry> scenes = new List<Entry>();
		static readonly List<Load> queue = new List<Load>();
		static Scene active;
		static string building;
		static bool loading;
		internal static string SceneForNewObjects => building ?? active.name;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void RegisterScene(string name, int buildIndex, Action build)
		{
			scenes.RemoveAll(s => s.scene.name == name);
			scenes.Add(new Entry { scene = new Scene { name = name, buildIndex = buildIndex }, build = build });
		}

		public static Scene GetActiveScene() => active;
		public static void LoadScene(int sceneBuildIndex) => Request(Find(null, sceneBuildIndex), LoadSceneMode.Single, null);
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(Find(sceneName, -1), mode, null);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			var op = new AsyncOperation();
			Request(Find(null, sceneBuildIndex), LoadSceneMode.Single, op);
			return op;
		}

		/// <summary>
		/// This returns true even when no scene of that name is loaded, where Unity returns false.
		/// </summary>
		public static bool UnloadScene(string sceneName)
		{
			foreach (GameObject g in Engine.objects.ToArray())
				if (!g.destroyed && g.transform.up is null && !g.kept && g.scene == sceneName) Engine.DestroyNow(g);
			return true;
		}

		static Entry Find(string name, int index)
		{
			Entry e = scenes.Find(s => name != null ? s.scene.name == name : index >= 0 && s.scene.buildIndex == index);
			if (e == null) Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
			return e;
		}

		// Outside a frame a load happens at once; during a frame at its end; an async load at the end of the next frame.
		static void Request(Entry e, LoadSceneMode mode, AsyncOperation op)
		{
			if (e == null) return;
			if (op == null && !Engine.inFrame && !loading) Run(new Load { entry = e, mode = mode });
			else queue.Add(new Load { entry = e, mode = mode, op = op, due = Engine.frame + (op != null || loading ? 1 : 0) });
		}

		internal static void RunPending()
		{
			foreach (Load l in queue.ToArray())
				if (l.due <= Engine.frame) { queue.Remove(l); Run(l); }
		}

		static void Run(Load l)
		{
			loading = true;
			try
			{
				if (l.mode == LoadSceneMode.Single)
				{
					foreach (GameObject g in Engine.objects.ToArray())
						if (!g.destroyed && g.transform.up is null && !g.kept) Engine.DestroyNow(g);
					Engine.Compact();
					active = l.entry.scene;
				}
				building = l.entry.scene.name;
				Engine.Hold(l.entry.build);
				building = null;
				if (l.op != null) l.op.isDone = true;
				try { sceneLoaded?.Invoke(l.entry.scene, l.mode); }
				catch (Exception e) { Debug.LogError(e); }
			}
			finally { building = null; loading = false; }
		}

		internal static void Reset()
		{
			queue.Clear();
			active = default;
			building = null;
			loading = false;
			sceneLoaded = null;
		}
	}
}
