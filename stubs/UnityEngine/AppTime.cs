// Stand-in for the game engine (UnityEngine): Application paths and quit, fixed-step Time, Screen, Cursor and Debug output.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CubeTiles");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static void Quit() => Engine.QuitRequested = true;
	}

	// Each frame is 1/60 s of game time, scaled by timeScale.
	public static class Time
	{
		internal static double now;
		static float dt = 1 / 60f;
		public static float deltaTime => dt;
		public static float time => (float)now;
		public static float timeScale { get; set; } = 1;
		/// <summary>
		/// Every frame adds exactly timeScale/60 s, unlike Unity, where deltaTime follows the real
		/// time each frame took.
		/// </summary>
		internal static void Advance() { dt = timeScale / 60f; now += timeScale / 60.0; }
		internal static void Reset() { now = 0; timeScale = 1; dt = 1 / 60f; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public override string ToString() => width + " x " + height + " @ 60Hz";
	}

	public static class Screen
	{
		static readonly Resolution[] list = { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
			new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
		public static Resolution[] resolutions => (Resolution[])list.Clone();
		public static Resolution currentResolution { get; private set; } = list[3];
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			currentResolution = new Resolution { width = width, height = height };
			fullScreen = fullscreen;
		}
		internal static void Reset() { currentResolution = list[3]; fullScreen = true; }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}
}
