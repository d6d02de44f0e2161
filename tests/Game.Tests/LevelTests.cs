using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class LevelTests
{
	public LevelTests()
	{
		// Each test gets its own persistent data folder, so saves from one test are never read by
		// another.
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
		Engine.Reset();
		// Level.WriteXml and PlaceCube go through the scene's cube list.
		new GameObject("Cubes").AddComponent<CubeController>();
	}

	// As LevelController saves and loads; the read-back level starts from an empty cube list, as in a new scene.
	static Level SaveAndLoad(Level level)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(Level));
		StringWriter writer = new StringWriter();
		serializer.Serialize(writer, level);
		// Without this the saved level's own cube would stay listed beside the read one, and
		// Assert.Single below would fail.
		CubeController.Instance.Cubes.Clear();
		return (Level)serializer.Deserialize(new StringReader(writer.ToString()));
	}

	/// <summary>
	/// Every saved tile field in a fixed order, so Assert.Equal compares two tiles field by field.
	/// </summary>
	static object[] Fields(Tile t)
	{
		return new object[] { t.X, t.Z, t.TempType, t.TempHeight, t.NorthType, t.EastType, t.SouthType, t.WestType,
			t.NorthY, t.EastY, t.SouthY, t.WestY, t.TileColor, t.ZoneIndex, t.DoorIndex, t.ParentButtonActive, t.ParentButtonType, t.ParentButtonY };
	}

	[Fact]
	public void SavedLevelKeepsEveryTileField()
	{
		Level level = new Level(6, 4);
		Tile t = level.GetTileAt(4, 2);
		// Each field gets a distinct non-default value, so a dropped or swapped field makes the
		// compare fail.
		t.TempType = TileType.Elevator;
		t.TempHeight = 2;
		t.NorthType = TileType.Normal;
		t.EastType = TileType.Button;
		t.SouthType = TileType.Hidden;
		t.WestType = TileType.Hole;
		t.NorthY = 1;
		t.EastY = 2;
		t.SouthY = 3;
		t.WestY = 4;
		t.TileColor = CubeType.Pink;
		t.ZoneIndex = 5;
		t.DoorIndex = 6;
		t.ParentButtonActive = true;
		t.ParentButtonType = TileType.Floor;
		t.ParentButtonY = 7;
		// A second tile checks that fields are kept for tiles other than the first one changed.
		level.GetTileAt(1, 3).WestType = TileType.Normal;

		Level read = SaveAndLoad(level);

		Assert.Equal(new[] { 6, 4 }, new[] { read.Width, read.Depth });
		Assert.Equal(Fields(t), Fields(read.GetTileAt(4, 2)));
		Assert.Equal(TileType.Normal, read.GetTileAt(1, 3).WestType);
	}

	[Fact]
	public void SavedLevelKeepsLinksCubesAndObjects()
	{
		Level level = new Level(5, 5);
		foreach (int[] xz in new[] { new[] { 0, 0 }, new[] { 4, 4 }, new[] { 1, 0 }, new[] { 2, 0 }, new[] { 3, 0 }, new[] { 0, 3 } })
		{
			level.GetTileAt(xz[0], xz[1]).TempType = TileType.Normal;
		}
		level.GetTileAt(0, 0).LinkedTeleportTile = level.GetTileAt(4, 4);
		level.GetTileAt(4, 4).LinkedTeleportTile = level.GetTileAt(0, 0);
		level.GetTileAt(1, 0).LinkedDoorTile = level.GetTileAt(2, 0);
		level.GetTileAt(0, 3).ParentButton = level.GetTileAt(3, 0);
		level.GetTileAt(0, 3).ParentButtonType = TileType.Normal;
		level.PlaceCube(CubeType.White, level.GetTileAt(2, 2));
		level.PlaceInstalledObject("Relic", level.GetTileAt(3, 3), "Blue", 3, "Cage");
		level.PlaceInstalledObject("Cube", level.GetTileAt(1, 4), "Green", 0, string.Empty);

		Level read = SaveAndLoad(level);

		Assert.Same(read.GetTileAt(4, 4), read.GetTileAt(0, 0).LinkedTeleportTile);
		Assert.Same(read.GetTileAt(0, 0), read.GetTileAt(4, 4).LinkedTeleportTile);
		Assert.Same(read.GetTileAt(2, 0), read.GetTileAt(1, 0).LinkedDoorTile);
		Assert.Same(read.GetTileAt(3, 0), read.GetTileAt(0, 3).ParentButton);

		Cube cube = Assert.Single(CubeController.Instance.Cubes);
		Assert.Equal(CubeType.White, cube.CubeType);
		Assert.Same(read.GetTileAt(2, 2), cube.CurrTile);
		Assert.Same(cube, Assert.Single(read.GetTileAt(2, 2).InstalledCubes));

		Assert.Equal(2, read.installedObjects.Count);
		InstalledObject relic = read.GetTileAt(3, 3).InstalledObject;
		Assert.Equal(new object[] { "Relic", "Blue", 3, RelicType.Cage }, new object[] { relic.ObjectType, relic.ObjectColor, relic.ZoneIndex, relic.relicType });
		InstalledObject pickup = read.GetTileAt(1, 4).InstalledObject;
		Assert.Equal(new object[] { "Cube", "Green", read.GetTileAt(1, 4) }, new object[] { pickup.ObjectType, pickup.ObjectColor, pickup.ParentTile });

		// The child was re-registered with its read-back button: pressing raises it, releasing lowers it,
		// with a ButtonCancel listening to the button too.
		Tile child = read.GetTileAt(0, 3);
		ButtonCancel cancel = new GameObject("Button Cancel").AddComponent<ButtonCancel>();
		Driver.Step(1);
		cancel.AddButtonListener(read.GetTileAt(3, 0));
		read.GetTileAt(3, 0).ButtonActive = true;
		Assert.True(child.ParentButtonActive);
		read.GetTileAt(3, 0).ButtonActive = false;
		Assert.False(child.ParentButtonActive);
	}

	[Fact]
	public void NeighboursAreNorthEastSouthWestAndNullOffTheMap()
	{
		Level level = new Level(3, 2);
		// North is +z and east is +x: from (0,0) they are (0,1) and (1,0), and south and west are
		// off the map, so null.
		Assert.Equal(new[] { level.GetTileAt(0, 1), level.GetTileAt(1, 0), null, null }, level.GetTileAt(0, 0).GetNeighbours());
		Assert.Equal(new[] { null, null, level.GetTileAt(2, 0), level.GetTileAt(1, 1) }, level.GetTileAt(2, 1).GetNeighbours());
	}

	// A 3x3 grid of normal tiles at height 0 around an empty centre.
	static Path_AStar FindPath(Level level, Tile start, Tile end)
	{
		Enemy enemy = new GameObject("Enemy").AddComponent<Enemy>();
		// Index i is tile (i % 3, i / 3); for example 5 is (2,1).
		enemy.TileGraph = new Path_TileGraph(Enumerable.Range(0, 9).Select(i => level.GetTileAt(i % 3, i / 3)).ToArray());
		return new Path_AStar(enemy, level, start, end);
	}

	[Fact]
	public void AStarGoesRoundABlockedTileAndFailsForAWalledOffOne()
	{
		Level level = new Level(3, 3);
		for (int i = 0; i < 9; i++)
		{
			level.GetTileAt(i % 3, i / 3).ChangeTileTypeOrHeight(i == 4 ? TileType.Empty : TileType.Normal, 0);
		}

		Path_AStar aStar = FindPath(level, level.GetTileAt(0, 1), level.GetTileAt(2, 1));
		Tile[] path = aStar.path.ToArray();
		// The empty centre (1,1) forces a detour through one side row, for example (0,1), (0,2),
		// (1,2), (2,2), (2,1), which is five tiles.
		Assert.Equal(5, path.Length);
		Assert.Same(level.GetTileAt(0, 1), path[0]);
		Assert.Same(level.GetTileAt(2, 1), path[4]);
		for (int i = 1; i < path.Length; i++)
		{
			Assert.True(path[i].IsNeighbour(path[i - 1]) && path[i].VisibleType == TileType.Normal);
		}
		// The first tile handed out is the start tile.
		Assert.Same(level.GetTileAt(0, 1), aStar.GetNextTile());

		// Wall in the corner (2,2): its neighbours (1,2) and (2,1) become empty.
		level.GetTileAt(1, 2).ChangeTileTypeOrHeight(TileType.Empty, 0);
		level.GetTileAt(2, 1).ChangeTileTypeOrHeight(TileType.Empty, 0);
		aStar = FindPath(level, level.GetTileAt(0, 0), level.GetTileAt(2, 2));
		// With no route there is no path, and GetNextTile gives null rather than throwing.
		Assert.Null(aStar.path);
		Assert.Null(aStar.GetNextTile());
	}
}
