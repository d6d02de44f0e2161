using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The pause menu, the settings pages, gamesettings.json, reset progress, the cloud save and the cursor.
public class MenuTests
{
	static MenuStage Stage => MenuControl.Instance.menuStage;
	static SettingsStage Page => MenuControl.Instance.settingsStage;

	// Each key, then the menu's 0.2 s delay between arrow presses.
	static void Menu(params string[] keys)
	{
		foreach (string k in keys) Play.Keys(k, "wait 12");
	}

	// A new start in the same save folder; before sets up what that start finds.
	static void Restart(string scene, Action before = null)
	{
		// The reset runs before the hook, so whatever the hook writes is what the scene finds when
		// it loads.
		Engine.Reset();
		Scenes.Register();
		before?.Invoke();
		SceneManager.LoadScene(scene);
		Play.Keys("wait 120");
	}

	[Fact]
	public void EscapeOpensThePausePromptThatHoldsTheCubeAndReturnPicksARow()
	{
		Play.NewGame();
		Tile start = Play.Cube.CurrTile;
		// Arrows held while the prompt is open must not reach the cube.
		Menu("Escape", "hold UpArrow 30");
		Assert.Equal(MenuStage.Prompt, Stage);
		Assert.Same(start, Play.Cube.CurrTile);
		Menu("Escape");
		Assert.Equal(MenuStage.Off, Stage);
		Menu("Escape", "DownArrow", "DownArrow", "UpArrow", "Return");
		Assert.Equal(MenuStage.Settings, Stage);
		// Return closes the prompt, so the next UpArrow moves the cube one tile, from its start to
		// (199, 16).
		Menu("Escape", "UpArrow", "Return", "UpArrow", "wait 30");
		Assert.Equal(MenuStage.Off, Stage);
		Assert.Same(Play.Tile(199, 16), Play.Cube.CurrTile);
	}

	// Nothing listens to the menu's navigation in the builder's test play.
	[Fact]
	public void EscapeInTheBuildersTestPlayOpensThePromptArrowsMoveItAndEscapeClosesIt()
	{
		Driver.Boot("Builder Scene");
		Play.Keys("wait 5", "press Test Button", "wait 120");
		Assert.Equal("Level Testing", Play.Scene);
		// No errors may be logged, even though nothing acts on the move.
		Assert.Equal("", Play.Errors("Escape", "wait 12", "DownArrow", "wait 12"));
		Assert.Equal(MenuStage.Prompt, Stage);
		Assert.Equal(1, Prompt.Instance.promptIndex);
		Menu("Escape");
		Assert.Equal(MenuStage.Off, Stage);
	}

	[Fact]
	public void ExitAsksYesOrNoAndOnlyYesQuits()
	{
		Play.NewGame();
		// The second Return answers No, so the menu stays on the prompt and nothing quits.
		Menu("Escape", "DownArrow", "DownArrow", "Return", "DownArrow", "Return");
		Assert.Equal(MenuStage.Prompt, Stage);
		Assert.False(Engine.QuitRequested);
		// Yes sits above No.
		Menu("Return", "UpArrow", "Return");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void LeftAndRightMoveAcrossTheSettingsTitlesAndDownEntersGameplayOrGraphics()
	{
		Play.NewGame();
		// The middle title has no page, so Down stays on the titles.
		Menu("Escape", "DownArrow", "Return", "RightArrow", "DownArrow");
		Assert.Equal(SettingsStage.Title, Page);
		Menu("RightArrow", "DownArrow");
		Assert.Equal(SettingsStage.Graphics, Page);
		// LeftArrow stops at the first title, so the extra press does nothing.
		Menu("UpArrow", "LeftArrow", "LeftArrow", "LeftArrow", "DownArrow");
		Assert.Equal(SettingsStage.Gameplay, Page);
	}

	[Fact]
	public void GameplaySettingsFlipAutoSwapAndInvertRotationAndResetProgressAsksFirst()
	{
		Driver.Boot("Start");
		Prefs.SetInt("Blue_Cube", 1);
		Play.Keys("wait 120", "Return", "wait 300");
		// An earlier quit left a cloud save holding the cube.
		Engine.Quit();
		Menu("Escape", "DownArrow", "Return", "DownArrow", "Return", "DownArrow", "Return");
		Assert.True(CubeActivation.Instance.autoSwap);
		Assert.True(CameraController.Instance.invertRotation);
		// The first Return only asks, so progress is untouched until the answer.
		Menu("DownArrow", "Return", "Return");
		Assert.Equal(1, Prefs.GetInt("Blue_Cube"));
		Menu("Return", "UpArrow", "Return");
		Assert.Equal("Start", Play.Scene);
		Assert.Equal(0, Prefs.GetInt("Blue_Cube"));
		Play.Keys("wait 120", "Return", "wait 300");
		Assert.Equal("Level 0", Play.Scene);
		Assert.Same(Play.Tile(199, 15), Play.Cube.CurrTile);
	}

	[Fact]
	public void GraphicsSettingsChangeTheScreenCameraParticlesAndQualityWithinTheirRanges()
	{
		Play.NewGame();
		Menu("Escape", "DownArrow", "Return", "RightArrow", "RightArrow", "DownArrow", "Return");
		Assert.False(Screen.fullScreen);
		Menu("DownArrow", "LeftArrow");
		Assert.Equal(1600, Screen.currentResolution.width);
		// Holding LeftArrow drives the field of view to its floor of 35.
		Menu("DownArrow", "hold LeftArrow 600");
		Assert.Equal(35, CameraController.Instance.fovSetting);
		Menu("DownArrow", "RightArrow", "RightArrow");
		Assert.Null(GameObject.Find("Secondary Particles"));
		Menu("DownArrow", "DownArrow", "RightArrow");
		Assert.Equal(0, QualitySettings.vSyncCount);
		// Shadows stop at Disable however long RightArrow is held.
		Menu("DownArrow", "hold RightArrow 120");
		Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
	}

	[Fact]
	public void LoadedSettingsGiveTheSoundItsVolumes()
	{
		Play.NewGame();
		Menu("Escape");
		Assert.Equal(0.45f, GameObject.Find("Menu Container").GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.45f, AudioController.Instance.BackgroundVolume, 3);
	}

	[Fact]
	public void ClosingTheMenuSavesTheSettingsAndPutsItsPagesBackForTheNextStart()
	{
		Play.NewGame();
		// The two Escapes leave the settings and close the menu, and that close writes
		// gamesettings.json.
		Menu("Escape", "DownArrow", "Return", "DownArrow", "Return", "UpArrow", "RightArrow", "RightArrow", "DownArrow", "DownArrow", "DownArrow", "LeftArrow", "Escape", "Escape");
		Settings s = JsonUtility.FromJson<Settings>(File.ReadAllText(Application.persistentDataPath + "/gamesettings.json"));
		Assert.Equal(new object[] { true, 69 }, new object[] { s.AutoSwap, s.FOV });
		Menu("Escape", "Return");
		Assert.Equal(MenuStage.Off, Stage);
		// The save folder survives the restart, so the next start reads the file written above.
		Restart("Start");
		Play.Keys("Return", "wait 300");
		Assert.True(CubeActivation.Instance.autoSwap);
		Assert.Equal(69, CameraController.Instance.fovSetting);
	}

	[Fact]
	public void QuittingWritesTheCloudSaveThatANewStartReadsWhenNewerThanTheLocalQuit()
	{
		Driver.Boot("Start");
		Prefs.SetInt("Blue_Cube", 1);
		Prefs.SetInt("Relic_9_Yellow", 1);
		Prefs.SetInt("Current_Zone", 2);
		Play.Keys("wait 120", "Return", "wait 300");
		Engine.Quit();
		// The local quit is an hour later than the cloud save, so the cloud save is ignored and
		// the cube stays locked.
		Restart("Start", () => { PlayerPrefs.DeleteAll(); Prefs.SetString("QuitTime", DateTime.Now.AddHours(1).ToBinary() + ""); });
		Assert.Equal(0, Prefs.GetInt("Blue_Cube"));
		// Here the cloud save is newer, so all three values come back from it.
		Restart("Start", () => { PlayerPrefs.DeleteAll(); Prefs.SetString("QuitTime", DateTime.Now.AddHours(-1).ToBinary() + ""); });
		Assert.Equal(new[] { 1, 1, 2 }, new[] { Prefs.GetInt("Blue_Cube"), Prefs.GetInt("Relic_9_Yellow"), Prefs.GetInt("Current_Zone") });
	}

	[Fact]
	public void TheCursorShowsOnTheStartScreenAndInTheBuilderAndInPlayOnlyWhenTheMouseMoves()
	{
		Driver.Boot("Start");
		Play.Keys("wait 60");
		Assert.True(Cursor.visible);
		Play.Keys("Return", "wait 300");
		Assert.False(Cursor.visible);
		Play.Keys("mouse 400 300");
		Assert.True(Cursor.visible);
		// After the mouse goes still, the cursor hides again within 360 frames.
		Play.Keys("wait 360");
		Assert.False(Cursor.visible);
		Restart("Builder Scene");
		Assert.True(Cursor.visible);
	}
}
