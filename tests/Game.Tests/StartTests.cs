using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void AKeyOnTheStartScreenLoadsTheLevelWithTheWhiteCubeOnItsReturnTile()
	{
		Driver.Boot("Start");
		Play.Keys("wait 120");
		Assert.Equal("Start", Play.Scene);
		Play.Keys("Return", "wait 300");
		// The level has loaded once the pool holds at least 3000 tiles.
		Assert.True(GameObject.Find("Tile Pool").transform.childCount >= 3000);
		Assert.Equal("Level 0", Play.Scene);
		Assert.Equal(CubeType.White, Play.Cube.CubeType);
		// The return tile is (199, 15), and the tile ahead of it must be walkable.
		Assert.Same(Play.Tile(199, 15), Play.Cube.CurrTile);
		Assert.Equal(TileType.Normal, Play.Tile(199, 16).VisibleType);
	}

	[Fact]
	public void EscapeOnTheStartScreenQuits()
	{
		Driver.Boot("Start");
		Play.Keys("wait 10", "Escape");
		Assert.True(Engine.QuitRequested);
	}
}
