// Stand-in for the engine's rendering: renderers, materials, meshes, lights, textures, gradients and curves keep their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get => mat; set => mat = value; }
		// Reading material gives this renderer its own copy of a shared one, or a new one if it has none.
		public Material material
		{
			get { if (mat == null) mat = new Material { owner = this }; else if (mat.owner != this) mat = new Material(mat) { owner = this }; return mat; }
			set => mat = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public float startWidth { get; set; } = 1;
		Vector3[] positions = new Vector3[2];
		public float endWidth { get; set; } = 1;
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public Vector3 GetPosition(int index) => positions[index];
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Unity's mesh getter gives this filter its own copy of a shared mesh; here it returns the
		/// shared mesh itself, so edits reach every filter using it.
		/// </summary>
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}

	public sealed class Mesh : Object { }

	public class Shader : Object { }

	public class Material : Object
	{
		internal Renderer owner;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		HashSet<string> keywords = new HashSet<string>();
		public Material() { }
		public Material(Shader shader) { }
		public Material(Material source)
		{
			name = source.name + " (Instance)";
			colors = new Dictionary<string, Color>(source.colors);
			keywords = new HashSet<string>(source.keywords);
		}
		public void EnableKeyword(string keyword) => keywords.Add(keyword);
		public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
		public Color GetColor(string name) { colors.TryGetValue(name, out Color c); return c; }
		public void SetColor(string name, Color value) => colors[name] = value;
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = new Color(1, 1, 1, 1);
		public float intensity { get; set; } = 1;
	}

	public class Texture : Object { }

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		public int width { get; }
		public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
		public Color GetPixel(int x, int y) => pixels[y * width + x];
		// Would upload the pixels to the graphics card; there is none.
		public void Apply() { }
	}

	public class RenderTexture : Texture { }

	public static class Graphics
	{
		/// <summary>
		/// Nothing is copied into dest here; Unity renders source through mat into it.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public sealed class Sprite : Object { }

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public class Gradient
	{
		GradientColorKey[] colorKeys = { new GradientColorKey(new Color(1, 1, 1, 1), 0), new GradientColorKey(new Color(1, 1, 1, 1), 1) };
		GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			Array.Sort(this.colorKeys = colorKeys, (a, b) => a.time.CompareTo(b.time));
			Array.Sort(this.alphaKeys = alphaKeys, (a, b) => a.time.CompareTo(b.time));
		}

		public Color Evaluate(float time)
		{
			int n = colorKeys.Length;
			return new Color(AnimationCurve.Lerp(n, i => colorKeys[i].time, i => colorKeys[i].color.r, time),
				AnimationCurve.Lerp(n, i => colorKeys[i].time, i => colorKeys[i].color.g, time),
				AnimationCurve.Lerp(n, i => colorKeys[i].time, i => colorKeys[i].color.b, time),
				AnimationCurve.Lerp(alphaKeys.Length, i => alphaKeys[i].time, i => alphaKeys[i].alpha, time));
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) => Array.Sort(this.keys = keys, (a, b) => a.time.CompareTo(b.time));
		/// <summary>
		/// Unity eases between keys using the keys' tangents, which this constructor sets to zero;
		/// this stub interpolates straight lines instead.
		/// </summary>
		public float Evaluate(float time) => Lerp(keys.Length, i => keys[i].time, i => keys[i].value, time);

		// Linear between the keys around time; the end keys hold beyond them.
		internal static float Lerp(int n, Func<int, float> timeAt, Func<int, float> valueAt, float time)
		{
			if (n == 0) return 0;
			float v = valueAt(0);
			for (int i = 1; i < n; i++)
				if (time > timeAt(i - 1))
					v = Mathf.Lerp(valueAt(i - 1), valueAt(i), (time - timeAt(i - 1)) / (timeAt(i) - timeAt(i - 1)));
			return v;
		}
	}
}
