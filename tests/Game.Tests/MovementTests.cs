using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Zone 9 of "Level 0", saved as the current zone: past 8 the tutorial locks no key. Its mechanics are those of zone 0.
public class MovementTests
{
	public MovementTests()
	{
		Driver.Boot("Start");
		Prefs.SetInt("Current_Zone", 9);
		Prefs.SetInt("Blue_Cube", 1);
		Play.Keys("wait 120", "Return", "wait 300");
	}

	// Each key is pressed for a frame and given time to finish.
	static void Go(params string[] keys)
	{
		foreach (string k in keys) Play.Keys(k, "wait 30");
	}

	// The cube's tile, and where it is drawn.
	static void At(int x, int z, float y)
	{
		Assert.Same(Play.Tile(x, z), Play.Cube.CurrTile);
		Assert.Equal(new Vector3(x, y, z), CubeVisualsController.Instance.cubeMap[Play.Cube].transform.position);
	}

	static void Shows(int x, int z, TileType type, int y = 0)
	{
		Assert.Equal(type, Play.Tile(x, z).VisibleType);
		Assert.Equal(y, Play.Tile(x, z).VisibleY);
	}

	[Fact]
	public void ArrowsMoveTheCubeOneTileInTheCameraDirections()
	{
		Go("UpArrow", "RightArrow");
		At(203, 275, 0.5f);
		Go("DownArrow", "LeftArrow");
		At(202, 274, 0.5f);
		// Facing East, Up is x+1 and Right is z-1.
		Go("A", "UpArrow", "RightArrow");
		At(203, 273, 0.5f);
		// Six moves and the resumed game's landing, counted once as in a new game; placing Blue stores the stats.
		Go("X", "LeftArrow");
		Assert.Equal(7, Play.Stat("TilesTraveled"));
	}

	[Fact]
	public void TurningTheCameraGivesTilesInRangeThatDirectionsTypeAndHeight()
	{
		Go("A");
		Shows(205, 278, TileType.Normal, 1);
		Go("A");
		Shows(205, 278, TileType.Normal, 2);
		Go("D", "D", "D");
		Shows(205, 278, TileType.Empty);
	}

	[Fact]
	public void QRaisesTheViewAndBringsItBack()
	{
		Transform cam = CameraController.Instance.transform;
		Play.Keys("Q", "wait 300");
		Assert.True(cam.position.y > 90);
		Play.Keys("Q", "wait 600");
		Assert.True(cam.position.y < 5);
	}

	[Fact]
	public void CameraAndOrbFollowTheCube()
	{
		Go("UpArrow", "UpArrow", "UpArrow");
		Play.Keys("wait 60");
		Assert.Equal(new Vector3(202, 0.5f, 277), GameObject.Find("Orb").transform.position);
		Assert.True(Vector3.Distance(new Vector3(202, 0.5f, 277), CameraController.Instance.transform.position) < 0.1f);
	}

	[Fact]
	public void PulseShowsTheTilesAroundTheCubeThenHidesThem()
	{
		// R makes the cube's zone the saved one; the pulse only reaches the saved zone and the next.
		Play.Keys("R", "wait 120", "E", "wait 60");
		Shows(202, 281, TileType.Normal);
		Shows(202, 265, TileType.Teleport);
		Play.Keys("wait 240");
		Shows(202, 281, TileType.Empty);
		Shows(202, 265, TileType.Empty);
	}

	[Fact]
	public void ArrivalShowsTilesInRangeAndHidesTilesOutOfRange()
	{
		Shows(202, 270, TileType.Teleport);
		Shows(202, 280, TileType.Empty);
		Go("UpArrow", "UpArrow");
		Shows(202, 270, TileType.Empty);
		Shows(202, 281, TileType.Normal);
	}

	[Fact]
	public void TheCubeRidesATileWhoseHeightChanges()
	{
		Go("UpArrow", "UpArrow", "UpArrow", "RightArrow", "RightArrow", "RightArrow", "UpArrow");
		At(205, 278, 0.5f);
		Go("A");
		At(205, 278, 1.5f);
	}

	[Fact]
	public void ElevatorsLiftCubesTheirColourAllows()
	{
		Go("LeftArrow", "LeftArrow", "LeftArrow", "LeftArrow");
		At(198, 274, 2.5f);
		Go("RightArrow", "RightArrow", "RightArrow", "RightArrow", "DownArrow", "DownArrow", "DownArrow", "RightArrow", "RightArrow", "RightArrow");
		At(205, 271, 0.5f);
		// The Yellow elevator refuses the white cube: it shakes back and can move on.
		Go("RightArrow");
		At(205, 271, 0.5f);
		Go("LeftArrow");
		At(204, 271, 0.5f);
	}

	[Fact]
	public void ACubeRidingOntoAnElevatorPushesTheCubeOnItUpOnTop()
	{
		// The Orange elevator (201,273), one high, west of (202,273): Blue is offered there after three turns.
		Go("DownArrow", "X", "S", "S", "S", "LeftArrow", "LeftArrow");
		At(201, 273, 1.5f);
		Assert.Equal(2.5f, CubeController.Instance.Cubes.Single(c => c.CubeType == CubeType.Blue).Y);
	}

	[Fact]
	public void AButtonShowsItsChildTilesUntilItIsReleased()
	{
		Go("UpArrow", "UpArrow", "LeftArrow", "LeftArrow", "LeftArrow");
		Assert.True(Play.Tile(199, 276).ButtonActive);
		Shows(198, 276, TileType.Normal);
		Go("LeftArrow", "LeftArrow", "LeftArrow", "LeftArrow");
		At(195, 276, 0.5f);
		// Six tiles east the button leaves every range and is released.
		Play.Keys("R", "wait 120");
		Go("UpArrow", "UpArrow", "RightArrow", "RightArrow", "RightArrow", "LeftArrow", "LeftArrow", "LeftArrow");
		Assert.False(Play.Tile(199, 276).ButtonActive);
		Shows(198, 276, TileType.Empty);
	}

	[Fact]
	public void ATeleportPadSendsTheCubeToItsLinkedPad()
	{
		Go("DownArrow", "DownArrow", "DownArrow", "DownArrow");
		Play.Keys("wait 120");
		At(202, 265, 0.5f);
	}

	[Fact]
	public void TheWhiteCubeDropsBackInAndAColouredCubeIsGone()
	{
		Go("RightArrow", "RightArrow", "RightArrow", "RightArrow");
		Play.Keys("wait 300");
		At(202, 274, 0.5f);
		// The Blue cube, collected before, is placed to the right and walked off the edge.
		Go("X", "S", "RightArrow", "Space");
		Assert.Equal(2, CubeController.Instance.Cubes.Count);
		Assert.Equal(CubeType.Blue, Play.Cube.CubeType);
		Go("DownArrow", "DownArrow", "DownArrow", "DownArrow");
		Play.Keys("wait 120");
		Assert.Single(CubeController.Instance.Cubes);
		Assert.Equal(CubeType.White, Play.Cube.CubeType);
	}

	[Fact]
	public void RReturnsTheCubeToItsZonesReturnTile()
	{
		Go("LeftArrow", "LeftArrow", "LeftArrow", "LeftArrow");
		At(198, 274, 2.5f);
		Play.Keys("R", "wait 120");
		At(202, 274, 0.5f);
		// The Blue cube, placed to the right and moved up, is returned onto the white cube and stands on it.
		Go("X", "S", "RightArrow", "Space", "UpArrow");
		Play.Keys("R", "wait 120");
		At(202, 274, 1.5f);
	}

	// Nothing in the game spawns an enemy yet (EnemyController.SpawnEnemy has no caller), so this does what it does,
	// with the pool's next enemy, onto the given tile.
	static Enemy SpawnEnemy(int x, int z)
	{
		GameObject g = ((List<GameObject>)typeof(EnemyController).GetField("enemyPool", BindingFlags.NonPublic | BindingFlags.Instance)
			.GetValue(EnemyController.Instance)).First(o => !o.activeInHierarchy);
		EnemyController.Instance.activeEnemy = g;
		g.SetActive(true);
		g.GetComponent<Enemy>().SpawnTile = Play.Tile(x, z);
		return g.GetComponent<Enemy>();
	}

	// Steps up to the given frames while the enemy is in play, counting its drops below the tiles.
	static int Falls(Enemy e, int frames)
	{
		int falls = 0;
		for (int i = 0; i < frames && e.gameObject.activeSelf; i++)
		{
			bool above = e.transform.position.y >= 0;
			Driver.Step(1);
			if (above && e.transform.position.y < 0) falls++;
		}
		return falls;
	}

	[Fact]
	public void AnEnemyWalledInByPickupsWaitsWhereItLanded()
	{
		foreach (int[] xz in new[] { new[] { 200, 273 }, new[] { 201, 272 }, new[] { 200, 271 }, new[] { 199, 272 } })
			LevelController.Instance.Level.PlaceInstalledObject("Cube", Play.Tile(xz[0], xz[1]), "Green", 9, null);
		Enemy e = SpawnEnemy(200, 272);
		Assert.Equal(0, Falls(e, 600));
		Assert.Equal(new Vector3(200, 0.5f, 272), e.transform.position);
	}

	[Fact]
	public void AnEnemyThatCannotReachTheCubeWandersOverTheTiles()
	{
		foreach (Tile t in Play.Cube.CurrTile.GetNeighbours())
			t.ChangeTileTypeOrHeight(TileType.Hidden, 0);
		Enemy e = SpawnEnemy(200, 272);
		Assert.Equal(0, Falls(e, 600));
		Assert.Equal(TileType.Normal, Play.Tile(Mathf.RoundToInt(e.transform.position.x), Mathf.RoundToInt(e.transform.position.z)).VisibleType);
	}

	[Fact]
	public void AnEnemyLandingWhereNoPathLeadsRunsOffTheLevelsEdgeAndFalls()
	{
		// Beside the corner, out of every range, with teleport pads north and east: it can only run south or west.
		Play.Tile(1, 2).ChangeTileTypeOrHeight(TileType.Teleport, 0);
		Play.Tile(2, 1).ChangeTileTypeOrHeight(TileType.Teleport, 0);
		Assert.Equal(1, Falls(SpawnEnemy(1, 1), 600));
	}

	[Fact]
	public void AnEnemyLandingOnHiddenTilesLeavesPlayAfterThreeFallsAndComesBackFollowingMovesAndTurns()
	{
		foreach (Tile t in TileDistanceController.Instance.GetAllTiles().Where(t => t != Play.Cube.CurrTile))
			t.ChangeTileTypeOrHeight(TileType.Hidden, 0);
		Enemy e = SpawnEnemy(200, 272);
		Assert.Equal(3, Falls(e, 3000));
		Assert.Null(EnemyController.Instance.activeEnemy);

		// Back from the pool onto a shown tile (the turn shows the tiles again), it searches a new path, with a new
		// tile graph, when the cube moves and when the view turns.
		Go("A");
		e = SpawnEnemy(200, 273);
		while (e.transform.position.y > 0.5f) Driver.Step(1);
		Play.Keys("wait 1");
		Path_TileGraph graph = e.TileGraph;
		Play.Keys("UpArrow", "wait 20");
		Assert.NotSame(graph, e.TileGraph);
		graph = e.TileGraph;
		Play.Keys("D");
		Assert.NotSame(graph, e.TileGraph);
	}
}
