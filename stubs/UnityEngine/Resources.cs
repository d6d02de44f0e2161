// Stand-in for the game engine (UnityEngine): Resources loaded from Assets/Resources, text assets and async operations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, (DateTime time, Object asset)> cache = new Dictionary<string, (DateTime, Object)>();
		static string Root => Path.Combine(Application.dataPath, "Resources");

		public static Object Load(string path) => Find(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Find(path, typeof(T)) as T;
		/// <summary>
		/// The request is done before it is returned, unlike Unity, which finishes loading over
		/// later frames.
		/// </summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path), isDone = true };
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path.TrimEnd('/'));
			if (!Directory.Exists(dir)) return new T[0];
			return Files(dir).Select(f => Asset(f, typeof(T)) as T).Where(a => a != null).ToArray();
		}

		static IEnumerable<string> Files(string dir) => Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal);

		// The path names a file without its extension; the first file whose kind fits the type is the asset.
		static Object Find(string path, Type type)
		{
			string full = Path.Combine(Root, path), dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Files(dir))
				if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) && Asset(f, type) is Object a) return a;
			return null;
		}

		static Object Asset(string file, Type type)
		{
			Type kind = Path.GetExtension(file).ToLowerInvariant() switch
			{
				".xml" or ".txt" or ".json" => typeof(TextAsset),
				".prefab" => typeof(GameObject),
				".mat" => typeof(Material),
				".wav" => typeof(AudioClip),
				".png" => type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D),
				".mesh" => typeof(Mesh),
				_ => null
			};
			bool part = kind == typeof(GameObject) && typeof(Component).IsAssignableFrom(type);
			if (kind == null || !(part || type.IsAssignableFrom(kind))) return null;
			DateTime time = File.GetLastWriteTimeUtc(file);
			string key = file + "|" + kind.Name;
			if (!cache.TryGetValue(key, out var e) || e.time != time) cache[key] = e = (time, Make(file, kind));
			return part ? ((GameObject)e.asset).GetComponent(type) : e.asset;
		}

		static Object Make(string file, Type kind)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			// Only text keeps its file's content; materials, sprites, textures and meshes come
			// back blank, and a PNG gives a 1x1 texture whatever its size.
			Object o = kind == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) }
				: kind == typeof(GameObject) ? Prefab(file, name)
				: kind == typeof(Material) ? new Material()
				: kind == typeof(AudioClip) ? new AudioClip { length = 30 } // a blank clip plays as 30 s of silence
				: kind == typeof(Sprite) ? new Sprite()
				: kind == typeof(Texture2D) ? new Texture2D(1, 1)
				: new Mesh();
			o.name = name;
			return o;
		}

		// A prefab file lists the root's component types, and "Child Name: TypeA, TypeB" for each child.
		static GameObject Prefab(string file, string name)
		{
			Engine.makingTemplate = true;
			try
			{
				var root = new GameObject(name);
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					GameObject target = root;
					int colon = line.IndexOf(':');
					if (colon >= 0)
					{
						target = new GameObject(line.Substring(0, colon).Trim());
						target.transform.SetParent(root.transform, false);
						line = line.Substring(colon + 1);
					}
					foreach (string part in line.Split(','))
					{
						if (part.Trim() == "") continue;
						Type t = TypeNamed(part.Trim());
						if (t == null) { Debug.LogError("Prefab " + name + ": no component type " + part.Trim()); continue; }
						if (target.Add(t) is MeshFilter mf) mf.sharedMesh = new Mesh { name = name };
					}
				}
				return root;
			}
			finally { Engine.makingTemplate = false; }
		}

		static Type TypeNamed(string n)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(n) ?? asm.GetType("UnityEngine." + n) ?? asm.GetType("UnityEngine.UI." + n);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static void Reset()
		{
			foreach (var e in cache.Values) e.asset.destroyed = true;
			cache.Clear();
		}
	}
}
