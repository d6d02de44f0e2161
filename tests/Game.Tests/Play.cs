using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

// Drives the game through the start as a player would.
static class Play
{
	// The start screen, a key, then "Level 0" with the level read.
	public static void NewGame()
	{
		Driver.Boot("Start");
		Keys("wait 120", "Return", "wait 300");
	}

	public static void Keys(params string[] lines)
	{
		foreach (string line in lines) Driver.Run(line);
	}

	// What the game writes to standard error while the steps run.
	public static string Errors(params string[] lines)
	{
		TextWriter was = Console.Error;
		StringWriter err = new StringWriter();
		Console.SetError(err);
		try { Keys(lines); }
		finally { Console.SetError(was); }
		return err.ToString();
	}

	public static string Scene => SceneManager.GetActiveScene().name;
	public static Cube Cube => CubeController.Instance.CurrentCube;
	public static Tile Tile(int x, int z) => LevelController.Instance.Level.GetTileAt(x, z);

	// A stat as the Steam stand-in last stored it.
	public static double Stat(string name) => JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "steam_stats.json")))
		.RootElement.GetProperty("stats").GetProperty(name).GetDouble();
}
