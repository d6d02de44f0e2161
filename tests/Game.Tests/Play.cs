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

	public static string Scene => SceneManager.GetActiveScene().name;
	public static Cube Cube => CubeController.Instance.CurrentCube;
	public static Tile Tile(int x, int z) => LevelController.Instance.Level.GetTileAt(x, z);

	// A stat as the Steam stand-in last stored it.
	public static double Stat(string name) => JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "steam_stats.json")))
		.RootElement.GetProperty("stats").GetProperty(name).GetDouble();
}
