using System.Linq;
using UnityEngine;
using Xunit;

// Coloured cubes in "Level 0", zone 0, near the white cube's start (199,15).
public class ColouredCubeTests
{
	// A returning player's game with these colours collected; then per arrow: X, and the arrow places the colour offered on that side.
	static void Game(string[] colours, params string[] arrows)
	{
		Driver.Boot("Start");
		foreach (string c in colours) Prefs.SetInt(c + "_Cube", 1);
		Play.Keys("wait 120", "Return", "wait 300");
		foreach (string a in arrows) Play.Keys("X", "wait 30", a, "wait 60");
	}

	// White (199,15), Yellow (200,15), Blue (199,16), Pink (199,14).
	static void FourCubes()
	{
		Game(new[] { "Blue", "Yellow", "Pink" }, "RightArrow", "UpArrow");
		Play.Keys("X", "wait 30", "S", "S", "wait 30", "DownArrow", "wait 60");
	}

	static Cube Of(CubeType t) => CubeController.Instance.Cubes.Single(c => c.CubeType == t);

	static void At(Cube c, int x, int z, float y = .5f)
	{
		Assert.Same(Play.Tile(x, z), c.CurrTile);
		Assert.Equal(y, c.Y);
	}

	[Fact]
	public void WalkingOntoACubePickupCollectsIt()
	{
		Game(new string[0]);
		Assert.NotNull(GameObject.Find("Cube_201_0_15"));
		Play.Keys("RightArrow", "wait 30", "RightArrow", "wait 60");
		Assert.Null(GameObject.Find("Cube_201_0_15"));
		Assert.Null(Play.Tile(201, 15).InstalledObject);
		Assert.Equal(1, Prefs.GetInt("Blue_Cube"));
		Assert.Equal(0, Prefs.GetInt("Yellow_Cube"));
	}

	[Fact]
	public void XOffersTheCollectedColoursSTurnsThemAnArrowPlacesOneXTakesThemBack()
	{
		Game(new[] { "Blue", "Yellow" });
		// Taken back before they reach their tiles, they still go back in.
		Play.Keys("X", "X", "wait 30");
		Assert.Null(GameObject.Find("Blue"));
		Play.Keys("X", "wait 30");
		Assert.Equal(new Vector3(199, .5f, 16), GameObject.Find("Blue").transform.position);
		Assert.Equal(new Vector3(200, .5f, 15), GameObject.Find("Yellow").transform.position);
		Play.Keys("X", "wait 30");
		Assert.Null(GameObject.Find("Blue"));
		Assert.False(CubeActivation.Instance.CubesOut);
		Play.Keys("X", "wait 30", "S", "wait 30", "RightArrow", "wait 60");
		Assert.Equal(2, CubeController.Instance.Cubes.Count);
		At(Of(CubeType.Blue), 200, 15);
		Assert.Null(GameObject.Find("Yellow"));
		Play.Keys("X", "wait 30");
		Assert.Null(GameObject.Find("Blue"));
		Assert.Equal(new Vector3(199, .5f, 16), GameObject.Find("Yellow").transform.position);
	}

	// Green placed east; then Yellow, flying out to the higher slot on top of it, is placed before it gets there.
	[Fact]
	public void AHelperPlacedBeforeItReachesItsSlotLeavesNoErrors()
	{
		Game(new[] { "Blue", "Green", "Yellow" }, "RightArrow");
		Assert.Equal("", Play.Errors("X", "wait 5", "RightArrow", "wait 60"));
		Assert.Equal(3, CubeController.Instance.Cubes.Count);
		Assert.Null(GameObject.Find("Blue"));
	}

	// The white cube goes to (202,16): (203,16) east of it is a hole (Empty), (203,15) south-east is Hidden.
	static void ToTheEdge(string colour)
	{
		Game(new[] { colour });
		Play.Keys("UpArrow", "wait 20", "RightArrow", "wait 20", "RightArrow", "wait 20", "RightArrow", "wait 20");
	}

	[Fact]
	public void ACubePlacedOnAHoleOrAHiddenTileItCannotStandOnDropsAway()
	{
		ToTheEdge("Yellow");
		Play.Keys("X", "wait 30", "S", "wait 30", "RightArrow", "wait 120");
		Assert.Single(CubeController.Instance.Cubes);
		Play.Keys("DownArrow", "wait 30", "X", "wait 30", "S", "wait 30", "RightArrow", "wait 120");
		Assert.Single(CubeController.Instance.Cubes);
		Play.Keys("X", "wait 30");
		Assert.NotNull(GameObject.Find("Yellow"));
	}

	[Fact]
	public void SpacePassesControlToTheNextCubeAndBackRound()
	{
		Game(new[] { "Blue", "Yellow" }, "RightArrow", "UpArrow");
		Play.Keys("Space", "wait 20");
		Assert.Equal(CubeType.Yellow, Play.Cube.CubeType);
		Play.Keys("Space", "wait 20", "UpArrow", "wait 30");
		At(Of(CubeType.Blue), 199, 17);
		Play.Keys("Space", "wait 20");
		Assert.Equal(CubeType.White, Play.Cube.CubeType);
	}

	[Fact]
	public void AYellowCubeSwapsPlacesAndBorrowsTheColourUntilTheCountdownEnds()
	{
		FourCubes();
		Play.Keys("Space", "wait 20", "X", "wait 5", "X", "wait 20", "Return", "wait 60");
		At(Play.Cube, 200, 15);
		Play.Keys("X", "wait 5", "S", "wait 5", "Return", "wait 60");
		At(Play.Cube, 199, 14);
		Assert.Equal(CubeType.Pink, Play.Cube.CubeType);
		Assert.Equal(1, Play.Stat("CubeSwaps"));
		Assert.Equal(2, CubeController.Instance.Cubes.Count(c => c.CubeType == CubeType.Pink));
		At(Of(CubeType.Blue), 199, 16);
		Play.Keys("wait 900");
		Assert.Equal(CubeType.Yellow, Play.Cube.CubeType);
		At(Of(CubeType.Pink), 200, 15);
	}

	// X while the two cubes still teleport waits for the countdown, which a later X cancels.
	[Fact]
	public void XWhileTheSwapTeleportsIsIgnoredAndXInTheCountdownCancelsIt()
	{
		FourCubes();
		Play.Keys("Space", "wait 20", "X", "wait 5", "Return", "wait 5");
		Assert.Equal("", Play.Errors("X", "wait 60"));
		At(Play.Cube, 199, 16);
		Assert.Equal(CubeType.Blue, Play.Cube.CubeType);
		Play.Keys("X", "wait 5");
		Assert.Equal(CubeType.Yellow, Play.Cube.CubeType);
	}

	// F while the two cubes still teleport waits too: a later F leaves the white cube alone, in place and whole.
	[Fact]
	public void FWhileTheSwapTeleportsIsIgnored()
	{
		FourCubes();
		Play.Keys("Space", "wait 20", "X", "wait 5", "Return", "wait 5");
		Assert.Equal("", Play.Errors("F", "wait 60", "F", "wait 60"));
		At(Assert.Single(CubeController.Instance.Cubes), 199, 15);
		Assert.Equal(Vector3.one, CubeVisualsController.Instance.cubeMap[Play.Cube].transform.localScale);
	}

	// F while a swap target is being chosen gives control to white and ends the choice, so X offers white's helpers.
	[Fact]
	public void FWhileChoosingASwapTargetEndsTheChoice()
	{
		FourCubes();
		Play.Keys("Space", "wait 20", "X", "wait 5");
		Assert.Equal("", Play.Errors("F", "wait 60", "X", "wait 30"));
		Assert.False(CameraController.Instance.SwapActive);
		Assert.True(CubeActivation.Instance.CubesOut);
	}

	[Fact]
	public void WithOnlyTheWhiteAndYellowCubesOutXSAndEnterSwapThem()
	{
		Game(new[] { "Yellow" }, "UpArrow");
		Play.Keys("Space", "wait 20", "X", "wait 5", "S", "wait 5", "Return", "wait 60");
		At(Play.Cube, 199, 15);
		Assert.Equal(CubeType.White, Play.Cube.CubeType);
		At(CubeController.Instance.Cubes.Single(c => c != Play.Cube), 199, 16);
	}

	[Fact]
	public void APinkCubeTeleportsOnTopOfTheChosenCube()
	{
		FourCubes();
		Play.Keys("Space", "wait 20", "Space", "wait 20", "Space", "wait 20", "X", "wait 5", "S", "wait 5", "Return", "wait 60");
		At(Of(CubeType.Pink), 200, 15, 1.5f);
		At(Of(CubeType.Yellow), 200, 15);
	}

	[Fact]
	public void AGreenCubeLaysUpToFivePathTilesOverHolesRefundsOneOnAStepBackAndOtherMovesClearIt()
	{
		ToTheEdge("Green");
		Play.Keys("X", "wait 30", "S", "wait 30", "RightArrow", "wait 60", "Space", "wait 20");
		At(Play.Cube, 203, 16);
		Assert.Equal(TileType.Normal, Play.Tile(203, 16).VisibleType);
		Play.Keys("UpArrow", "wait 30", "RightArrow", "wait 30");
		At(Play.Cube, 204, 17);
		Assert.Equal(2, CubeController.Instance.GreenPathCount);
		Play.Keys("LeftArrow", "wait 30");
		Assert.Equal(3, CubeController.Instance.GreenPathCount);
		Assert.Equal(TileType.Empty, Play.Tile(204, 17).VisibleType);
		Play.Keys("LeftArrow", "wait 30");
		At(Play.Cube, 202, 17);
		Assert.Equal(5, CubeController.Instance.GreenPathCount);
		Assert.Equal(TileType.Empty, Play.Tile(203, 17).VisibleType);
		Play.Keys("RightArrow", "wait 30", "RightArrow", "wait 30", "RightArrow", "wait 30", "RightArrow", "wait 30", "RightArrow", "wait 30");
		At(Play.Cube, 207, 17);
		Play.Keys("RightArrow", "wait 180");
		Assert.Single(CubeController.Instance.Cubes);
	}

	// Green, placed at (200,14), rides onto the elevator (198,14) that Blue was placed on: Blue is pushed up one unit, not more.
	[Fact]
	public void AGreenCubeRidingOntoAnElevatorPushesTheCubeOnItUpOneUnit()
	{
		Game(new[] { "Blue", "Green" });
		Play.Keys("DownArrow", "wait 30", "X", "wait 30", "RightArrow", "wait 60", "X", "wait 30", "S", "S", "S", "wait 30", "LeftArrow", "wait 60",
			"UpArrow", "wait 30", "Space", "wait 20", "LeftArrow", "wait 30", "LeftArrow");
		float top = 0;
		for (int i = 0; i < 40; i++)
		{
			Play.Keys("wait 1");
			top = System.Math.Max(top, CubeVisualsController.Instance.cubeMap[Of(CubeType.Blue)].transform.position.y);
		}
		Assert.Equal(2.5f, top);
		At(Of(CubeType.Green), 198, 14, 1.5f);
	}

	[Fact]
	public void FKillsEveryCubeButTheWhiteOneAndGivesControlToWhite()
	{
		FourCubes();
		Play.Keys("Space", "wait 20", "F", "wait 60");
		Assert.Equal(CubeType.White, Assert.Single(CubeController.Instance.Cubes).CubeType);
		Assert.Same(Play.Cube, CubeController.Instance.Cubes[0]);
		Play.Keys("X", "wait 30");
		Assert.NotNull(GameObject.Find("Pink"));
	}

	// After F the white cube keeps its range: a second F, and a helper walked off it into the hole east of (202,16).
	[Fact]
	public void AfterFASecondFAndAHelperThatDiesLeaveTheWhiteCubeItsTiles()
	{
		Game(new[] { "Blue", "Yellow" }, "RightArrow", "UpArrow");
		Assert.Equal("", Play.Errors("F", "wait 60", "F", "wait 60", "X", "wait 30", "RightArrow", "wait 60", "Space", "wait 20",
			"RightArrow", "wait 30", "RightArrow", "wait 30", "UpArrow", "wait 30", "RightArrow", "wait 180"));
		Assert.Same(Play.Cube, Assert.Single(CubeController.Instance.Cubes));
		Assert.Equal(TileType.Normal, Play.Tile(200, 15).VisibleType);
		Assert.Equal(TileType.Normal, Play.Tile(199, 16).VisibleType);
	}

	// F pressed while a helper falls into the hidden tile (203,15): the other helper goes too, and the fallen one is gone.
	[Fact]
	public void FWhileAHelperFallsTakesBothHelpersAway()
	{
		Game(new[] { "Blue", "Yellow" }, "RightArrow", "UpArrow");
		Assert.Equal("", Play.Errors("Space", "wait 20", "RightArrow", "wait 30", "RightArrow", "wait 30", "RightArrow", "wait 3", "F", "wait 120"));
		Assert.Same(Play.Cube, Assert.Single(CubeController.Instance.Cubes));
	}

	// A pulse hides its tiles while F is still taking Yellow away and Blue is placed.
	[Fact]
	public void APulseEndsCleanlyWhileFTakesAHelperAwayAndAnotherIsPlaced()
	{
		Game(new[] { "Blue", "Yellow" }, "RightArrow");
		Assert.Equal("", Play.Errors("E", "wait 200", "F", "X", "wait 5", "UpArrow", "wait 300"));
		Assert.Equal(2, CubeController.Instance.Cubes.Count);
	}
}
