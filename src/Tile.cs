using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

// One grid cell. The per-direction arrays and the cube list are made on first use: a level holds 400,000 tiles.
public class Tile
{
	Level level;
	TileType[] directionTypes;
	int[] directionY;
	List<Cube> installedCubes;
	bool buttonActive;
	Action<Tile> cbTileChanged;
	Action<bool> cbParentButtonPressed;

	public Tile(Level level, int x, int z)
	{
		this.level = level;
		X = x;
		Z = z;
	}

	public int X { get; protected set; }
	public int Z { get; protected set; }
	public TileType VisibleType { get; protected set; }
	public int VisibleY { get; protected set; }
	public TileType TempType { get; set; }
	public int TempHeight { get; set; }

	// Indexed by Direction; the North/East/South/West properties read and write these.
	public TileType[] TileDirectionTypes
	{
		get { return directionTypes ?? (directionTypes = new TileType[4]); }
	}
	public int[] TileDirectionY
	{
		get { return directionY ?? (directionY = new int[4]); }
	}

	public TileType NorthType { get { return GetDirectionType(0); } set { TileDirectionTypes[0] = value; } }
	public TileType EastType { get { return GetDirectionType(1); } set { TileDirectionTypes[1] = value; } }
	public TileType SouthType { get { return GetDirectionType(2); } set { TileDirectionTypes[2] = value; } }
	public TileType WestType { get { return GetDirectionType(3); } set { TileDirectionTypes[3] = value; } }
	public int NorthY { get { return GetDirectionY(0); } set { TileDirectionY[0] = value; } }
	public int EastY { get { return GetDirectionY(1); } set { TileDirectionY[1] = value; } }
	public int SouthY { get { return GetDirectionY(2); } set { TileDirectionY[2] = value; } }
	public int WestY { get { return GetDirectionY(3); } set { TileDirectionY[3] = value; } }

	public CubeType TileColor { get; set; }
	public int ZoneIndex { get; set; }
	public int DoorIndex { get; set; }
	public bool DoorActive { get; set; }
	public Tile LinkedTeleportTile { get; set; }
	public Tile LinkedDoorTile { get; set; }
	public Tile ParentButton { get; set; }
	public bool ParentButtonActive { get; set; }
	public TileType ParentButtonType { get; set; }
	public int ParentButtonY { get; set; }
	public bool IsGreenPath { get; set; }
	public bool InPulsePhase { get; set; }
	public InstalledObject InstalledObject { get; set; }

	public List<Cube> InstalledCubes
	{
		get { return installedCubes ?? (installedCubes = new List<Cube>()); }
	}

	// A change tells the child tiles and sounds or flashes the button; a release makes the camera re-check the tiles.
	public bool ButtonActive
	{
		get { return buttonActive; }
		set
		{
			if (buttonActive == value) return;
			buttonActive = value;
			if (cbParentButtonPressed != null) cbParentButtonPressed(value);

			// The builder scene has no sound or play camera; its highlight is the flash.
			bool play = SceneManager.GetActiveScene().name != "Builder Scene";
			if (value)
			{
				if (play && AudioController.Instance != null) AudioController.Instance.OnButtonPressed(this);
				if (TileVisuals.Instance != null) TileVisuals.Instance.OnButtonPressed(this);
			}
			else
			{
				if (play && AudioController.Instance != null) AudioController.Instance.OnButtonReleased(this);
				if (play && CameraController.Instance != null) CameraController.Instance.TriggerTileCheckAfterButtonDepress();
			}
		}
	}

	public TileType GetDirectionType(int d)
	{
		return directionTypes == null ? TileType.Empty : directionTypes[d];
	}

	public int GetDirectionY(int d)
	{
		return directionY == null ? 0 : directionY[d];
	}

	// Notifies only on a change: tiles re-applied unchanged keep their object, animation and button state.
	public void ChangeTileTypeOrHeight(TileType type, int height)
	{
		if (VisibleType == type && VisibleY == height) return;
		VisibleType = type;
		VisibleY = height;
		if (cbTileChanged != null) cbTileChanged(this);
	}

	public void AssignCube(Cube cube)
	{
		if (!InstalledCubes.Contains(cube)) InstalledCubes.Add(cube);
	}

	public void UnAssignCube(Cube cube)
	{
		if (installedCubes != null) installedCubes.Remove(cube);
	}

	public bool AssignInstalledObject(InstalledObject obj)
	{
		if (InstalledObject != null && InstalledObject != obj) return false;
		InstalledObject = obj;
		return true;
	}

	// North, East, South, West: (x, z+1), (x+1, z), (x, z-1), (x-1, z); null off the map.
	public Tile[] GetNeighbours()
	{
		return new Tile[] { level.GetTileAt(X, Z + 1), level.GetTileAt(X + 1, Z), level.GetTileAt(X, Z - 1), level.GetTileAt(X - 1, Z) };
	}

	public bool IsNeighbour(Tile tile)
	{
		return Math.Abs(tile.X - X) + Math.Abs(tile.Z - Z) == 1;
	}

	public int GetTileMaxHeight()
	{
		return Math.Max(Math.Max(NorthY, EastY), Math.Max(SouthY, WestY));
	}

	public void OnParentButtonPressed(bool pressed)
	{
		ParentButtonActive = pressed;
	}

	public void RegisterTileChangedCallback(Action<Tile> callback)
	{
		cbTileChanged += callback;
	}

	public void UnregisterTileChangedCallback(Action<Tile> callback)
	{
		cbTileChanged -= callback;
	}

	public void RegisterParentButtonPressed(Action<bool> callback)
	{
		cbParentButtonPressed += callback;
	}

	public void UnregisterParentButtonPressed(Action<bool> callback)
	{
		cbParentButtonPressed -= callback;
	}
}
