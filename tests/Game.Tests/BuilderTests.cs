using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuilderTests
{
	// The builder camera looks down on (199,15), 27 pixels a tile, until it turns or pans.
	static string Over(int x, int z) => "mouse " + (960 + 27 * (x - 199)) + " " + (540 + 27 * (z - 15));

	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

	static void Open(params string[] lines)
	{
		// ClearTestAndExitButtons calls this several times, so the builder scene is booted again
		// before each of its checks.
		Driver.Boot("Builder Scene");
		Play.Keys("wait 5");
		Play.Keys(lines);
	}

	// Saving writes the level file beside the tests (and Test Build a streaming copy): put them back afterwards.
	static void KeepingLevelFile(Action act)
	{
		string file = Path.Combine(Application.dataPath, "Resources/LevelData/LevelSave_4.xml"), text = File.ReadAllText(file);
		try { act(); }
		finally
		{
			// File.Delete does nothing when no streaming copy exists, so tests that never press
			// Test Build also get through this.
			File.WriteAllText(file, text);
			File.Delete(Path.Combine(Application.streamingAssetsPath, "LevelData/LevelSave_4"));
		}
	}

	[Fact]
	public void KeysAndMouseBuildTilesShowThePointedTileAndMoveTheView()
	{
		// Over(190, 20) is "mouse 717 675", 9 tiles left of and 5 below the centre 960 540. Alpha3
		// gives height 3, Type Dropdown 3 elevators and two Next Color presses blue, as the
		// asserts show; the drag covers both corners, and (192,20) stays empty.
		Open("Alpha3", "select Type Dropdown 3", "press Next Color Button", "press Next Color Button",
			Over(190, 20), "hold mouse 0", Over(191, 21), "release mouse 0", "wait 1");
		foreach (Tile t in new[] { Play.Tile(190, 20), Play.Tile(191, 21) })
		{
			Assert.Equal(new[] { TileType.Elevator, TileType.Elevator, TileType.Elevator, TileType.Elevator }, t.TileDirectionTypes);
			Assert.Equal(new[] { 3, 3, 3, 3 }, t.TileDirectionY);
			Assert.Equal(CubeType.Blue, t.TileColor);
		}
		Assert.Equal(TileType.Elevator, Play.Tile(190, 20).VisibleType);
		Assert.Equal(TileType.Empty, Play.Tile(192, 20).NorthType);
		// The text shows the last tile pointed at, (191,21), with the height built there.
		Assert.Equal("X= 191\nY= 3\nZ= 21", Text("coordText"));
		Play.Keys("BackQuote");
		Assert.Equal("0", Text("tileHeightValueText"));

		Play.Keys("hold mouse 1", Over(195, 22), "release mouse 1", "scroll 1");
		Vector3 view = GameObject.Find("Camera Parent").transform.position;
		Assert.Equal(195, view.x, 3);
		Assert.Equal(14, view.z, 3);
		Assert.Equal(19, Camera.main.orthographicSize);
	}

	[Fact]
	public void NormalRemovesTheObjectThenTheCubesThenChangesTheTile()
	{
		Open("Alpha2", Over(201, 15), "click 0");
		Assert.Null(Play.Tile(201, 15).InstalledObject);
		Assert.Equal(0, Play.Tile(201, 15).VisibleY);
		// A click on a tile holding cubes removes only the cubes and keeps the height; the next
		// click changes the tile, to height 2 here.
		Play.Keys(Over(199, 15), "click 0");
		Assert.Empty(Play.Tile(199, 15).InstalledCubes);
		Assert.Equal(0, Play.Tile(199, 15).NorthY);
		Play.Keys("click 0", Over(201, 15), "click 0");
		Assert.Equal(2, Play.Tile(199, 15).NorthY);
		Assert.Equal(2, Play.Tile(201, 15).NorthY);
	}

	[Fact]
	public void TurningTheBuilderCameraShowsEachDirectionsTiles()
	{
		// (202,19): North Normal 0, East Normal 1, South Normal 2, West Empty; All shows North's.
		Open();
		Tile t = Play.Tile(202, 19);
		Assert.Equal(TileType.Normal, t.VisibleType);
		// A and the Previous button step through All, North, East, South and West; D and Next step
		// back, from All to West, which is what the asserts below follow.
		Play.Keys("A", "A");
		Assert.Equal("East", Text("directionText"));
		Assert.Equal(1, t.VisibleY);
		Play.Keys("press Previous Direction Button");
		Assert.Equal(2, t.VisibleY);
		Play.Keys("press Next Direction Button", "press Next Direction Button", "press Next Direction Button", "D");
		Assert.Equal("West", Text("directionText"));
		Assert.Equal(TileType.Empty, t.VisibleType);
		Play.Keys("A");
		Assert.Equal(TileType.Normal, t.VisibleType);
		Assert.Equal(0, t.VisibleY);
	}

	[Fact]
	public void TheButtonsPlaceAndLinkWhatASavedLevelKeeps()
	{
		KeepingLevelFile(() =>
		{
			Open();
			string log = Play.Errors("press Raise Height Button", "press Raise Height Button", "press Lower Height Button",
				"press Next Color Button", "press Next Color Button", "press Next Color Button", "press Previous Color Button",
				Over(190, 20), "click 0",
				"press Zone Button", "type Door Index Field 7", "click 0", "wait 1");
			Assert.Equal("Zone= 7", Text("zoneText"));
			// Clicking the selected (199,11) a second time logs the self-link error; clicking
			// (200,12) then links the pair both ways.
			log += Play.Errors("press Cancel Mode Button",
				"press Relic Button", "press Cage Button", Over(198, 16), "click 0", "press Cancel Mode Button",
				"press Select Button", "click 0", "type Door Index Field 4", "press Save Door Index Button", "press Cancel Mode Button",
				"press Start Button", Over(197, 17), "click 0", "press Cancel Mode Button", Over(199, 15), "click 0",
				"press Cube Button", Over(198, 18), "click 0", Over(197, 13), "click 0", "press Cancel Mode Button",
				"press Select Button", Over(199, 11), "click 0", "click 0", Over(200, 12), "click 0", "press Cancel Mode Button",
				"press Select Button", Over(196, 17), "click 0", Over(196, 19), "click 0", "press Cancel Mode Button");
			Assert.Contains("You cannot link the teleport tile to itself", log);
			Assert.Equal("1", Text("tileHeightValueText"));
			Assert.Equal("Blue", Text("objectColorValueText"));

			Play.Keys("press Save Button", "press Save Level Button", Over(150, 0), "press Load Button", "press Load Level Button", "wait 5");
			Tile built = Play.Tile(190, 20), relic = Play.Tile(198, 16), child = Play.Tile(196, 19);
			Assert.Equal(TileType.Normal, built.VisibleType);
			Assert.Equal(1, built.VisibleY);
			Assert.Equal(CubeType.Blue, built.TileColor);
			Assert.Equal(7, built.ZoneIndex);
			Assert.Equal("Relic", relic.InstalledObject.ObjectType);
			Assert.Equal(RelicType.Cage, relic.InstalledObject.relicType);
			Assert.Equal(4, relic.InstalledObject.ZoneIndex);
			Assert.Same(Play.Tile(197, 17), CubeController.Instance.Cubes[0].CurrTile);
			Assert.Equal("Blue", Play.Tile(198, 18).InstalledObject.ObjectColor);
			Assert.Equal("Yellow", Play.Tile(197, 13).InstalledObject.ObjectColor);
			Assert.Null(Play.Tile(201, 15).InstalledObject);
			Assert.Same(Play.Tile(200, 12), Play.Tile(199, 11).LinkedTeleportTile);
			Assert.Same(Play.Tile(199, 11), Play.Tile(200, 12).LinkedTeleportTile);
			Assert.Null(Play.Tile(199, 6).LinkedTeleportTile);
			Assert.Same(Play.Tile(196, 17), child.ParentButton);
			Assert.Equal(TileType.Normal, child.VisibleType);
		});
	}

	// The start cube removed, Red placed, removed and placed elsewhere, a Hidden row rebuilt Normal at height 1.
	[Fact]
	public void WhatTheBuilderRemovesOrRebuildsIsSavedAndDrawnAsItShows()
	{
		KeepingLevelFile(() =>
		{
			Open(Over(199, 15), "click 0", "press Cube Button", "press Next Color Button", "press Next Color Button", "press Next Color Button",
				"press Next Color Button", "press Next Color Button", "press Next Color Button", Over(198, 18), "click 0",
				"select Type Dropdown 1", "click 0", "press Cube Button", Over(197, 17), "click 0",
				"select Type Dropdown 2", Over(190, 20), "hold mouse 0", Over(192, 20), "release mouse 0",
				"Alpha1", "select Type Dropdown 1", Over(190, 20), "hold mouse 0", Over(192, 20), "release mouse 0", "wait 1");
			// The rebuilt row must be drawn at height 1, not where the Hidden tiles stood.
			for (int x = 190; x <= 192; x++)
				Assert.Equal(1, VisualsController.Instance.tileGameObjectMap[Play.Tile(x, 20)].transform.position.y);
			Play.Keys("press Save Button", "press Save Level Button", Over(150, 0), "press Load Button", "press Load Level Button", "wait 5");
			Assert.Empty(CubeController.Instance.Cubes);
			Assert.Equal("Red", Play.Tile(197, 17).InstalledObject.ObjectColor);
			Assert.Null(Play.Tile(198, 18).InstalledObject);
		});
	}

	[Fact]
	public void ClearTestAndExitButtons()
	{
		KeepingLevelFile(() =>
		{
			Open("press Clear Button");
			// Clear leaves a 400 by 1000 level with no tiles built and no cubes.
			Assert.Equal(400, LevelController.Instance.Level.Width);
			Assert.Equal(1000, LevelController.Instance.Level.Depth);
			Assert.Equal(TileType.Empty, Play.Tile(199, 16).NorthType);
			Assert.Empty(CubeController.Instance.Cubes);

			Open("press Start Button", Over(197, 17), "click 0", "press Test Button", "wait 60");
			Assert.Equal("Level Testing", Play.Scene);
			// The cube starts on the start tile placed just before Test.
			Assert.Same(Play.Tile(197, 17), Play.Cube.CurrTile);

			// Test Build writes the streaming copy, which KeepingLevelFile deletes afterwards.
			Open("press Test Build Button", "wait 60");
			Assert.Equal("Level 0", Play.Scene);
			Assert.Same(Play.Tile(197, 17), Play.Cube.CurrTile);
			Assert.NotNull(VisualsController.Instance.tileGameObjectMap[Play.Cube.CurrTile]);

			Open("press Exit Button");
			Assert.Equal("Start", Play.Scene);
		});
	}
}
