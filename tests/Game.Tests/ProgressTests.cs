using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests
{
	static void Go(string key, int n = 1)
	{
		for (int i = 0; i < n; i++) Play.Keys(key, "wait 40");
	}

	static string Prompt(string owner) => GameObject.Find(owner).transform.FindChild("promptText").GetComponent<Text>().text;

	// The story line over the cube: every piece's text joined.
	static string Story() => string.Concat(GameObject.Find("canvas(Clone)").GetComponentsInChildren<Text>().Select(t => t.text));

	// A new game's tutorial route in zone 0 (facing East after A) to zone 1's button with the Green cube.
	static void ToZone1()
	{
		Play.NewGame();
		Assert.Equal("Use the arrow keys to reach the marker.", Prompt("Tutorial"));
		Go("UpArrow", 8);
		Assert.Same(Play.Tile(199, 22), Play.Cube.CurrTile);
		Assert.Equal("Press A or D to turn the view.", Prompt("Tutorial"));
		Go("A");
		Go("UpArrow", 9);
		Go("LeftArrow", 9);
		Assert.Equal("You pressed a button. Follow the path north. Enter closes this.", Prompt("Tutorial"));
		Go("LeftArrow", 16);
		Assert.Equal("You found a cube. Press X to call your cubes out.", Prompt("Tutorial"));
		Go("X");
		Go("S");
		Assert.Equal("Press an arrow key to place a cube there.", Prompt("Tutorial"));
		Go("S", 3);
		Go("LeftArrow");
		Go("Space");
		Assert.Equal(CubeType.Green, Play.Cube.CubeType);
		Go("LeftArrow");
		Go("DownArrow", 6);
		Assert.Equal(1, Prefs.GetInt("Current_Zone"));
	}

	[Fact]
	public void TheTutorialPromptsAndStepsLeadThroughZone0IntoZone1()
	{
		ToZone1();
		Assert.Equal("You reached a new zone. Enter closes this.", Prompt("Tutorial"));
		Go("R");
		Assert.Same(Play.Tile(202, 49), Play.Cube.CurrTile);
		Go("LeftArrow", 8);
		Assert.Equal("Carry the green relic to its cage. Enter closes this.", Prompt("Tutorial"));
		Go("LeftArrow", 18);
		Go("R", 2);
		Assert.Same(Play.Tile(202, 57), Play.Cube.CurrTile);
	}

	[Fact]
	public void TheGreenRelicFollowsIntoItsCageAndTheWhiteCubeGoesToZone2()
	{
		ToZone1();
		// The relic is drawn at full size.
		Assert.Equal(Vector3.one, VisualsController.Instance.installedObjectMap[Play.Tile(203, 62).InstalledObject].transform.localScale);
		Go("LeftArrow", 13);
		Go("UpArrow");
		Assert.Contains("green", Story());
		Assert.Equal(new Vector3(202, 4.5f, 75), GameObject.Find("Waypoint Marker").transform.position);
		Go("DownArrow");
		Go("LeftArrow", 14);
		Assert.Equal(1, Prefs.GetInt("Relic_1_Green"));
		Play.Keys("wait 300");
		Assert.Single(CubeController.Instance.Cubes);
		Assert.Same(Play.Tile(202, 79), Play.Cube.CurrTile);
		Assert.Equal(2, Prefs.GetInt("Current_Zone"));
		Assert.Equal(1, Play.Stat("RelicsCollected"));
		Assert.Equal(1, Play.Stat("NumLevelsFinished"));
	}

	// Space until the cube of this type is controlled, five at the most.
	static void ControlTo(CubeType type)
	{
		for (int i = 0; i < 5 && Play.Cube.CubeType != type; i++) Go("Space");
	}

	// A game resumed in zone 7 with the four colours and these of its relics saved as caged.
	static void ResumeZone7(params string[] savedRelics)
	{
		Driver.Boot("Start");
		Prefs.SetInt("Current_Zone", 7);
		foreach (string c in new[] { "Blue", "Green", "Pink", "Yellow" }) Prefs.SetInt(c + "_Cube", 1);
		foreach (string c in savedRelics) Prefs.SetInt("Relic_7_" + c, 1);
		Play.Keys("wait 120", "Return", "wait 300");
	}

	// A game resumed in zone 7 with the four colours: each in turn is placed north of the white cube and steps onto its relic, beside its cage.
	// Yellow's relic tile also has an empty cage south of it, which stays empty.
	[Fact]
	public void CagingZone7sFourRelicsLeadsIntoZone8sLesson()
	{
		ResumeZone7();
		InstalledObject cage = LevelController.Instance.Level.PlaceInstalledObject("Relic", Play.Tile(203, 228), "Pink", 7, "Cage");
		foreach (var (colour, side) in new[] { (CubeType.Blue, "RightArrow"), (CubeType.Green, "LeftArrow"), (CubeType.Yellow, "RightArrow"), (CubeType.Pink, "LeftArrow") })
		{
			Go("X");
			Go("UpArrow");
			ControlTo(colour);
			Go(side);
			if (colour == CubeType.Pink) break;
			Assert.Equal(7, Prefs.GetInt("Current_Zone"));
			ControlTo(CubeType.White);
			Go("DownArrow");
		}
		Play.Keys("wait 300");
		Assert.Equal(RelicType.Cage, cage.relicType);
		Assert.Equal(8, Prefs.GetInt("Current_Zone"));
		Assert.Same(Play.Tile(202, 247), Play.Cube.CurrTile);
		Go("UpArrow", 9);
		Assert.Equal("Go to the marker. Enter closes this.", Prompt("Tutorial"));
	}

	// Blue, Green and Yellow saved: the Pink cube, placed north of (202,227), cages the last relic and completes the zone.
	[Fact]
	public void AResumedZoneCountsItsSavedRelics()
	{
		ResumeZone7("Blue", "Green", "Yellow");
		Go("DownArrow", 3);
		Go("X");
		Go("S");
		Go("UpArrow");
		ControlTo(CubeType.Pink);
		Go("LeftArrow");
		Play.Keys("wait 300");
		Assert.Equal(8, Prefs.GetInt("Current_Zone"));
		Assert.Same(Play.Tile(202, 247), Play.Cube.CurrTile);
	}

	// The white cube, walked down into zone 6, and the Blue cube placed north of it in zone 7 are returned one after the other.
	[Fact]
	public void TwoCubesReturnedTogetherEachReappearOnTheirOwnZonesTile()
	{
		ResumeZone7();
		Cube white = Play.Cube;
		Go("X");
		Go("UpArrow");
		Go("DownArrow", 8);
		Play.Keys("R", "wait 5", "Space", "wait 5", "R", "wait 120");
		Assert.Equal(new Vector3(202, .5f, 201), CubeVisualsController.Instance.cubeMap[white].transform.position);
		Assert.Equal(new Vector3(202, .5f, 230), CubeVisualsController.Instance.cubeMap[Play.Cube].transform.position);
	}

	[Fact]
	public void SpaceShowsTheZoneStoryOverTheCubePieceByPiece()
	{
		Play.NewGame();
		Play.Keys("Space", "wait 60");
		Transform canvas = GameObject.Find("canvas(Clone)").transform;
		Assert.Equal(new Vector3(199, 5.5f, 15), canvas.position);
		Assert.Equal(5, canvas.childCount);
		Assert.Contains(">road<", Story());
	}

	[Fact]
	public void HShowsTheZoneHintAndReturnClosesIt()
	{
		Play.NewGame();
		Transform panel = GameObject.Find("Hints").transform.FindChild("promptPanel");
		Play.Keys("H", "wait 60");
		Assert.Equal("Turn the view with A and D; some paths show from one side only.", Prompt("Hints"));
		Assert.True(panel.localPosition.x > -50);
		Play.Keys("Return", "wait 60");
		Assert.True(panel.localPosition.x < -750);
	}

	// Past the zone's own hint, H picks a hint not shown yet, so the general hints come up too.
	[Fact]
	public void RepeatedHShowsTheGeneralHintsToo()
	{
		Play.NewGame();
		var shown = Enumerable.Range(0, 10).Select(_ => { Play.Keys("H", "wait 5"); return Prompt("Hints"); }).ToList();
		Assert.Contains("Blue cubes can stand on hidden tiles.", shown);
	}

	[Fact]
	public void CompletingZone100GathersTheRelicsRollsTheCreditsAndEscapeResetsProgress()
	{
		Driver.Boot("Start");
		Prefs.SetInt("Current_Zone", 100);
		Prefs.SetInt("Relic_1_Green", 1);
		Play.Keys("wait 120", "Return", "wait 300");
		Assert.Same(Play.Tile(202, 696), Play.Cube.CurrTile);
		Go("UpArrow", 39);
		// Onto each White relic, then beside its corner cage.
		Go("LeftArrow", 2); Go("UpArrow"); Go("LeftArrow");
		Go("UpArrow", 4); Go("RightArrow"); Go("UpArrow");
		Go("RightArrow", 4); Go("DownArrow"); Go("RightArrow");
		Go("DownArrow", 4); Go("LeftArrow"); Go("DownArrow");
		Assert.True(EndController.Instance.end);
		Play.Keys("wait 600");
		Assert.Equal(new Vector3(202, 0.5f, 738), CubeVisualsController.Instance.cubeMap[Play.Cube].transform.position);
		Assert.True(GameObject.Find("End Cube 0").activeSelf);
		// The credits rise within a minute of the last relic.
		Play.Keys("wait 3000");
		Assert.True(GameObject.Find("Credits Panel").transform.position.y > 1);
		Play.Keys("Escape", "wait 10");
		Assert.Equal("Start", Play.Scene);
		Assert.Equal(0, Prefs.GetInt("Relic_1_Green"));
	}
}
