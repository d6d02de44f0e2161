using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SteamAndAudioTests
{
	static void Moves(string keys)
	{
		foreach (string k in keys.Split(' ')) Play.Keys(k + "Arrow", "wait 20");
	}

	static AudioSource Source(string name) => GameObject.Find(name).GetComponent<AudioSource>();

	[Fact]
	public void PlayChangesTheStoredStatsAndTravelling100TilesSetsItsAchievement()
	{
		Play.NewGame();
		// Blue is collected on the way, the white cube dies on the hidden tile (203,15).
		Moves("Right Right Right Right");
		Play.Keys("wait 300");
		for (int i = 0; i < 47; i++) Moves("Up Down");
		// With the landing at the start that makes 100 tiles; then Blue placed on (201,15), controlled, and white again.
		Moves("Right");
		Play.Keys("wait 20", "X", "wait 30", "S", "wait 30", "RightArrow", "wait 60", "Space", "wait 20", "Space", "wait 20");
		JsonElement saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "steam_stats.json"))).RootElement;
		JsonElement stats = saved.GetProperty("stats");
		foreach (var (stat, n) in new[] { ("NumGames", 1), ("CubesCollected", 1), ("NumDeaths", 1), ("CubesPlaced", 1), ("CubeChanges", 2), ("TilesTraveled", 100) })
			Assert.Equal(n, stats.GetProperty(stat).GetDouble());
		Assert.True(saved.GetProperty("achievements").GetProperty("ACH_TRAVEL_100_TILES").GetBoolean());
	}

	// A change of game state, as a door makes, ends the game begun at the start key: its tiles over its own time go into
	// the average speed once, and the next game's length counts apart from it.
	[Fact]
	public void AGameStateChangeFoldsTheGamesTilesOverItsTimeIntoTheAverageSpeedOnce()
	{
		Driver.Boot("Start");
		Play.Keys("wait 120", "Return");
		float start = Time.time;
		Play.Keys("wait 300");
		// The landing and four moves; the fifth reaches the button at (196,17), whose press stores the stats again.
		Moves("Up Up Left Left");
		PersoClient.Instance.ChangeState();
		double speed = 5 / (Time.time - start);
		Play.Keys("wait 2");
		Assert.Equal(speed, Play.Stat("AverageSpeed"), 0.01);
		Moves("Left");
		Assert.Equal(speed, Play.Stat("AverageSpeed"), 0.01);
		Assert.Equal(5, Play.Stat("MaxTilesTraveled"));
	}

	// A new session whose game is shorter than the best an earlier one stored keeps that best.
	[Fact]
	public void AShorterGameKeepsTheBestDistanceStoredEarlier()
	{
		Driver.Boot("Start");
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "steam_stats.json"), "{\"stats\":{\"MaxTilesTraveled\":50}}");
		Engine.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Start");
		Play.Keys("wait 120", "Return", "wait 300");
		Moves("Up Up Left Left Left");
		Assert.Equal(1, Play.Stat("ButtonsPressed"));
		Assert.Equal(50, Play.Stat("MaxTilesTraveled"));
	}

	// The white cube on the button (196,17) with Blue, then Blue placed beside it: one press, none for Blue's arrival.
	[Fact]
	public void AnotherCubesArrivalIsNoButtonPress()
	{
		Play.NewGame();
		Moves("Right Right Up Up Left Left Left Left Left");
		Play.Keys("X", "wait 30", "S", "wait 30", "RightArrow", "wait 60");
		Assert.Equal(1, Play.Stat("CubesPlaced"));
		Assert.Equal(1, Play.Stat("ButtonsPressed"));
	}

	[Fact]
	public void TheSteamOverlayPausesTimeUntilItCloses()
	{
		Play.NewGame();
		Play.Keys("overlay on", "UpArrow", "wait 30");
		Assert.Equal(0, Time.timeScale);
		Assert.Same(Play.Tile(199, 15), Play.Cube.CurrTile);
		Play.Keys("overlay off", "UpArrow", "wait 30");
		Assert.Equal(1, Time.timeScale);
		Assert.Same(Play.Tile(199, 16), Play.Cube.CurrTile);
	}

	[Fact]
	public void ThePlaylistPlaysInLevel0AndZone99HasItsOwnLoopedTrack()
	{
		Play.NewGame();
		AudioSource music = Source("Background Audio");
		Play.Keys("wait 300");
		// Zone 0: three tracks; the default volumes give 0.6 * 0.75.
		Assert.Contains(music.clip.name, new[] { "loop_0", "loop_1", "sound_0" });
		Assert.True(music.isPlaying);
		Assert.Equal(0.45f, music.volume, 3);
		// Half a minute on, the playlist plays on the second source.
		Play.Keys("wait 1500");
		Assert.True(Source("Second Source").isPlaying);
		// Pads (199,11) -> (199,6), then (200,5) -> zone 99 (202,697).
		Moves("Down Down Down Down");
		Play.Keys("wait 120");
		Moves("Down Right");
		Play.Keys("wait 120");
		Moves("Up");
		Play.Keys("wait 200");
		Assert.Equal("sound_10", music.clip.name);
		Assert.True(music.loop && music.isPlaying);
		// The playlist fades out under it.
		Play.Keys("wait 400");
		Assert.Equal(0, Source("Second Source").volume);
		Assert.Equal(0.45f, music.volume, 3);
	}

	// A designer opens "Level 0" directly: its playlist waits for the tracks still loading.
	[Fact]
	public void Level0OpenedDirectlyPlaysItsPlaylistOnceTheTracksHaveLoaded()
	{
		Driver.Boot("Level 0");
		Play.Keys("wait 120");
		Assert.True(Source("Background Audio").isPlaying);
	}

	// The builder keeps the audio for the play it opens, as the start screen does.
	[Fact]
	public void PlayOpenedFromTheBuilderPlaysTheZonesPlaylist()
	{
		Driver.Boot("Builder Scene");
		Assert.Equal("", Play.Errors("press Play Level Button", "wait 120"));
		Assert.Equal("Level 0", Play.Scene);
		Assert.True(Source("Background Audio").isPlaying);
	}

	[Fact]
	public void EffectsPlayOnTheCubeTheButtonAndTheMenuAtTheVolumeSet()
	{
		Driver.Boot("Start");
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "gamesettings.json"), "{\"MasterVolume\":1,\"BackgroundVolume\":1,\"SoundEffectsVolume\":0.5}");
		Play.Keys("wait 120", "Return", "wait 300", "UpArrow");
		AudioSource cube = CubeVisualsController.Instance.cubeMap[Play.Cube].GetComponent<AudioSource>();
		Assert.Equal("Cube_Moved_Clip", cube.oneShot.name);
		Assert.Equal(0.5f, cube.volume);
		Play.Keys("wait 20");
		Moves("Up Left Left");
		Play.Keys("LeftArrow", "wait 10");
		AudioSource button = VisualsController.Instance.tileGameObjectMap[Play.Tile(196, 17)].GetComponent<AudioSource>();
		Assert.Equal("Button_Press_Clip", button.oneShot.name);
		Assert.Equal(0.5f, button.volume);
		Play.Keys("Escape");
		Assert.Equal("Menu_Slide", Source("Menu Container").oneShot.name);
		Assert.Equal(0.5f, Source("Menu Container").volume);
	}
}
