/*
 * Drives the level editor. UI buttons and hotkeys set a mode, a height from 0 to 4 and a colour,
 * and DoBuild applies whichever mode is set to a clicked tile. DoBuild checks the bool flags in a
 * fixed order: select, then tile painting, then zone, teleport link, door link and finally object
 * placement, so a later flag only acts while the earlier ones are off. Tile painting records a
 * type and height per camera direction. ShowDirection, which Start registers with the camera
 * controller, redraws the level from those records whenever the direction changes or
 * SetMode_Cancel asks for it. Selecting a teleport, button or relic opens a follow-up mode that
 * later clicks or the index field act on.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BuildModeController_Builder : MonoBehaviour
{
	private bool selectMode;
	private bool zoneMode;
	private bool teleportLinkMode;
	private bool doorLinkMode;
	private bool relicLinkMode;
	/// <summary>
	/// Holds the line drawn for a teleport or door link, so that SetMode_Cancel and
	/// SetMode_LinkTeleport can destroy it.
	/// </summary>
	private GameObject teleportLinkGO;
	private bool buttonTilesMode;
	/// <summary>
	/// The button whose child tiles are being painted; it is set when a button is selected and is
	/// acted on only while buttonTilesMode is true.
	/// </summary>
	private Tile parentButton;
	/// <summary>
	/// Tile picked in select mode or as the first half of a link; the link methods, SaveDoorIndex
	/// and SetMode_Cancel all read it.
	/// </summary>
	private Tile selectedTile;
	private InstalledObject selectedObject;
	private bool tileBuildMode = true;
	/// <summary>
	/// Chooses what the placement branch of DoBuild puts down; only "Relic", "Start" and "Cube" are
	/// acted on, and any other value places nothing.
	/// </summary>
	private string installedObjectType;
	/// <summary>
	/// Sent with each relic placement; it stays null until SetRelicType is called.
	/// </summary>
	private string relicType;
	private TileType buildModeType = TileType.Normal;
	/// <summary>
	/// The hotkeys, RaiseTileHeight and LowerTileHeight keep it between 0 and 4; painting writes it
	/// as the tile's height.
	/// </summary>
	public int tileHeight = 0;

	/// <summary>
	/// Order matters: NextColor and PreviousColor step through these values with ++ and --, bounded
	/// by White and Red.
	/// </summary>
	public enum ObjectColor
	{
		White,
		Orange,
		Blue,
		Green,
		Pink,
		Yellow,
		Red
	}

	/// <summary>
	/// Searches the scene on every read.
	/// </summary>
	public CameraController_Builder CamController => FindObjectOfType<CameraController_Builder>();

	[SerializeField]
	private ObjectColor objectColor = ObjectColor.White;

	[SerializeField]
	private Text tileHeightValueText;

	[SerializeField]
	private Text objectColorValueText;

	[SerializeField]
	private Dropdown typeDropdown;

	[SerializeField]
	private Image doorIndexPanel;

	[SerializeField]
	private InputField doorIndexText;

	private void Start()
	{
		// CameraController_Builder.Instance is set in that controller's OnEnable, which Unity runs
		// before Start for objects loaded with the scene. Registering first means the trigger that
		// follows already draws the level for the starting direction.
		CameraController_Builder.Instance.RegisterCameraDirectionChanged(ShowDirection);
		CameraController_Builder.Instance.TriggerTileCheckWithCameraCB();
	}

	// Shows each tile as the builder camera's direction has it (All as North: All writes all four alike), a button's child as
	// the button makes it. TempType follows, as the cursor preview restores tiles from it.
	private void ShowDirection(CameraDirection dir)
	{
		Level level = LevelController.Instance.Level;
		// Both 0 and 1 as (int)dir give index 0, and each higher value gives one less; for example
		// 3 gives 2.
		int d = Math.Max(0, (int)dir - 1);
		for (int x = 0; x < level.Width; x++)
		{
			for (int z = 0; z < level.Depth; z++)
			{
				Tile t = level.GetTileAt(x, z);
				TileType type = t.ParentButton != null ? t.ParentButtonType : t.GetDirectionType(d);
				// A tile that is empty and already shown as empty is skipped, so only tiles with
				// something to draw, or that must be cleared, are redrawn.
				if (type == TileType.Empty && t.TempType == TileType.Empty)
					continue;
				t.TempType = type;
				t.TempHeight = t.ParentButton != null ? t.ParentButtonY : t.GetDirectionY(d);
				t.ChangeTileTypeOrHeight(t.TempType, t.TempHeight);
			}
		}
	}

	private void Update()
	{
		// The back-quote key and the keys 1 to 4 set the height directly, and each also refreshes
		// the height label.
		if (Input.GetKeyDown(KeyCode.BackQuote))
		{
			tileHeight = 0;
			tileHeightValueText.text = tileHeight.ToString();
		}

		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			tileHeight = 1;
			tileHeightValueText.text = tileHeight.ToString();
		}

		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			tileHeight = 2;
			tileHeightValueText.text = tileHeight.ToString();
		}

		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			tileHeight = 3;
			tileHeightValueText.text = tileHeight.ToString();
		}

		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			tileHeight = 4;
			tileHeightValueText.text = tileHeight.ToString();
		}
	}

	public void SetMode()
	{		
		tileBuildMode = true;
		teleportLinkMode = false;
		// The dropdown index is cast straight to TileType, so the dropdown's options must be
		// listed in TileType's order.
		buildModeType = (TileType)typeDropdown.value;
		// Of the link flags, only teleportLinkMode is cleared here. Because DoBuild checks
		// selectMode before tileBuildMode, a pending selection still takes the next click.
		MouseController_Builder.Instance.SetCursor();
		MouseController_Builder.Instance.SetDrag(true);
	}

	public void SetMode_Select()
	{
		selectMode = true;
	}

	public void SetMode_Cancel()
	{
		doorIndexPanel.gameObject.SetActive(false);
		selectMode = false;
		// A selected button is switched off before the reference to it is dropped below.
		if (selectedTile != null && selectedTile.TempType == TileType.Button)
		{
			selectedTile.ButtonActive = false;
		}
		buttonTilesMode = false;
		teleportLinkMode = false;
		relicLinkMode = false;
		doorLinkMode = false;
		zoneMode = false;
		selectedTile = null;
		selectedObject = null;
		// Runs after the flags are cleared, which puts the controller back into tile painting with
		// the dropdown's type.
		SetMode();
		if (teleportLinkGO != null)
		{
			Destroy(teleportLinkGO);
		}
		// Redraws every tile through ShowDirection for the current camera direction.
		CameraController_Builder.Instance.TriggerTileCheckWithCameraCB();
	}

	private void SetMode_LinkTeleport()
	{
		tileBuildMode = false;
		teleportLinkMode = true;
		if (teleportLinkGO != null)
		{
			Destroy(teleportLinkGO);
		}
		// A line at y = 1 is drawn from the selected teleport to its partner, but only if it has
		// one.
		if (selectedTile != null && selectedTile.LinkedTeleportTile != null)
		{
			teleportLinkGO = new GameObject();
			LineRenderer teleportLine = teleportLinkGO.AddComponent<LineRenderer>();
			teleportLine.SetPosition(0, new Vector3(selectedTile.X, 1, selectedTile.Z));
			teleportLine.SetPosition(1, new Vector3(selectedTile.LinkedTeleportTile.X, 1, selectedTile.LinkedTeleportTile.Z));
			teleportLine.startWidth = 0.2f;
			teleportLine.endWidth = 0.2f;
		}
	}

	private void SetMode_LinkRelic()
	{
		tileBuildMode = false;
		relicLinkMode = true;
	}

	private void SetMode_Door()
	{
		tileBuildMode = false;
		doorLinkMode = true;
		// The door line is also kept in teleportLinkGO, so SetMode_Cancel removes it.
		if (selectedTile != null && selectedTile.LinkedDoorTile != null)
		{
			teleportLinkGO = new GameObject();
			LineRenderer doorLine = teleportLinkGO.AddComponent<LineRenderer>();
			doorLine.SetPosition(0, new Vector3(selectedTile.X, 1, selectedTile.Z));
			doorLine.SetPosition(1, new Vector3(selectedTile.LinkedDoorTile.X, 1, selectedTile.LinkedDoorTile.Z));
			doorLine.startWidth = 0.2f;
			doorLine.endWidth = 0.2f;
		}
	}

	private void SetMode_SetButtonTiles()
	{
		// tileBuildMode is left as it was. While it is true, later clicks reach DoBuild's painting
		// branch, where this flag makes each painted tile a child of parentButton.
		buttonTilesMode = true;
		teleportLinkMode = false;
	}

	public void SetMode_Relic(string objectType)
	{
		// Turning off painting sends later clicks to the placement branch of DoBuild, as long as
		// no zone or link flag is set.
		tileBuildMode = false;
		installedObjectType = objectType;
		doorIndexPanel.gameObject.SetActive(true);
	}

	public void SetMode_Start(string objectType)
	{
		tileBuildMode = false;
		installedObjectType = objectType;
	}

	public void SetMode_Zone()
	{
		tileBuildMode = false;
		zoneMode = true;
		// Shares the index panel with door and relic indices; here the field holds the zone index
		// that each clicked tile receives.
		doorIndexPanel.gameObject.SetActive(true);
		doorIndexText.text = "0";
	}

	public void SetMode_Cube(string objectType)
	{
		tileBuildMode = false;
		installedObjectType = objectType;
	}

	public void LowerTileHeight()
	{
		// Stops at 0; together with RaiseTileHeight's stop at 4, this keeps the same range the
		// hotkeys use.
		if (tileHeight > 0)
		{
			tileHeight--;
			tileHeightValueText.text = tileHeight.ToString();
		}
	}

	public void RaiseTileHeight()
	{
		if (tileHeight < 4)
		{
			tileHeight++;
			tileHeightValueText.text = tileHeight.ToString();
		}
	}

	public void NextColor()
	{
		// Stops at Red; PreviousColor stops at White, so these buttons never step outside the
		// named colours.
		if(objectColor < ObjectColor.Red)
		{
			objectColor++;
			objectColorValueText.text = objectColor.ToString();
		}
	}

	public void PreviousColor()
	{
		if(objectColor > ObjectColor.White)
		{
			objectColor--;
			objectColorValueText.text = objectColor.ToString();
		}
	}

	public void DoBuild(Tile tile)
	{
		// Applies the current mode to one tile; selectMode is checked first, so a pending
		// selection wins over painting.
		if (selectMode)
		{
			// A relic takes priority over the tile under it. It is chosen for relic linking, and
			// its zone index is put in the field for editing through SaveDoorIndex.
			if (tile.InstalledObject != null && tile.InstalledObject.ObjectType == "Relic")
			{
				selectedObject = tile.InstalledObject;
				selectMode = false;
				SetMode_LinkRelic();
				doorIndexPanel.gameObject.SetActive(true);
				doorIndexText.text = tile.InstalledObject.ZoneIndex.ToString();
			}
			else
			{
				// Any other tile is kept as selectedTile. Teleports and buttons open their
				// follow-up mode, and other tiles only end select mode.
				selectedTile = tile;
				selectMode = false;

				if (tile.TempType == TileType.Teleport)
				{
					SetMode_LinkTeleport();
				}
				else if (tile.TempType == TileType.Button)
				{
					// The button is remembered so that tiles painted afterwards are registered as
					// its children.
					parentButton = tile;
					tile.ButtonActive = true;
					SetMode_SetButtonTiles();
				}
				else
				{
					selectMode = false;
				}
			}
		}
		else if (tileBuildMode)
		{
			// With Normal selected, one click removes an installed object, a later click removes
			// the tile's cubes, and only once both are gone does a click reset the tile itself.
			if (tile.InstalledObject != null && buildModeType == TileType.Normal)
			{
				//Sell/Remove the installed object and set it to null
				tile.InstalledObject.RemoveInstalledObject(tile.InstalledObject);
				tile.InstalledObject = null;
			}
			else if (tile.InstalledCubes.Count != 0 && buildModeType == TileType.Normal)
			{
				foreach (Cube c in tile.InstalledCubes) c.RemoveCube(c);
				tile.InstalledCubes.Clear();
			}
			else
			{
				//This is so if Temp-Type changes that you remove all the callbacks
				if (tile.TempType == TileType.Button && buildModeType == TileType.Normal)
				{
					RemoveCallbacksToButton(tile);
				}

				// Painting over a teleport with Normal unlinks both ends, so the former partner no
				// longer points at a plain tile.
				if(tile.TempType == TileType.Teleport && buildModeType == TileType.Normal)
				{
					if(tile.LinkedTeleportTile != null)
					{
						tile.LinkedTeleportTile.LinkedTeleportTile = null;
						tile.LinkedTeleportTile = null;
					}
				}

				// Written before drawing so that the tile's shown state matches what was just
				// painted.
				tile.TempType = buildModeType;
				tile.TempHeight = tileHeight;
				tile.ChangeTileTypeOrHeight(buildModeType, tileHeight);

				if (buttonTilesMode && parentButton != null)
				{
					// A button child takes its type, height and colour from its ParentButton
					// fields, which ShowDirection prefers; its per-direction values are not
					// written here.
					parentButton.RegisterParentButtonPressed(tile.OnParentButtonPressed);
					tile.ParentButton = parentButton;
					tile.ParentButtonActive = true;
					tile.ParentButtonY = tileHeight;
					tile.ParentButtonType = buildModeType;
					tile.ChangeTileTypeOrHeight(buildModeType, tileHeight);

					// White and Orange both map to CubeType.Orange; every other colour maps to the
					// CubeType of the same name.
					switch (objectColor)
					{
						case ObjectColor.White:
							{
								tile.TileColor = CubeType.Orange;
								break;
							}
						case ObjectColor.Orange:
							{
								tile.TileColor = CubeType.Orange;
								break;
							}
						case ObjectColor.Blue:
							{
								tile.TileColor = CubeType.Blue;
								break;
							}
						case ObjectColor.Green:
							{
								tile.TileColor = CubeType.Green;
								break;
							}
						case ObjectColor.Pink:
							{
								tile.TileColor = CubeType.Pink;
								break;
							}
						case ObjectColor.Yellow:
							{
								tile.TileColor = CubeType.Yellow;
								break;
							}

						case ObjectColor.Red:
							{
								tile.TileColor = CubeType.Red;
								break;
							}
					}
				}
				else 
				{
					// Only the current camera direction's values are written, except for All,
					// which writes all four. For example, painting height 2 while facing East sets
					// only EastY and EastType, so the other directions still show the old values.
					switch (CameraController_Builder.Instance.CamDirection)
					{
						case CameraDirection.All:
							{
								tile.NorthY = tileHeight;
								tile.NorthType = buildModeType;
								tile.EastY = tileHeight;
								tile.EastType = buildModeType;
								tile.SouthY = tileHeight;
								tile.SouthType = buildModeType;
								tile.WestY = tileHeight;
								tile.WestType = buildModeType;
								break;
							}

						case CameraDirection.North:
							{
								tile.NorthY = tileHeight;
								tile.NorthType = buildModeType;
								break;
							}

						case CameraDirection.East:
							{
								tile.EastY = tileHeight;
								tile.EastType = buildModeType;
								break;
							}

						case CameraDirection.South:
							{
								tile.SouthY = tileHeight;
								tile.SouthType = buildModeType;
								break;
							}

						case CameraDirection.West:
							{
								tile.WestY = tileHeight;
								tile.WestType = buildModeType;
								break;
							}
					}
						
					// Same colour mapping as for button children above.
					switch (objectColor)
					{
						case ObjectColor.White:
							{
								tile.TileColor = CubeType.Orange;
								break;
							}
						case ObjectColor.Orange:
							{
								tile.TileColor = CubeType.Orange;
								break;
							}
						case ObjectColor.Blue:
							{
								tile.TileColor = CubeType.Blue;
								break;
							}
						case ObjectColor.Green:
							{
								tile.TileColor = CubeType.Green;
								break;
							}
						case ObjectColor.Pink:
							{
								tile.TileColor = CubeType.Pink;
								break;
							}
						case ObjectColor.Yellow:
							{
								tile.TileColor = CubeType.Yellow;
								break;
							}

						case ObjectColor.Red:
							{
								tile.TileColor = CubeType.Red;
								break;
							}
					}
					tile.ChangeTileTypeOrHeight(buildModeType, tileHeight);
				}
			}
		}
		else
		{
			// With painting off, the first flag set in this order decides what the click does; if
			// none is set, installedObjectType chooses what is placed.
			if (zoneMode)
			{
				ZoneSelectedTiles(tile);
			}
			else if (teleportLinkMode)
			{
				LinkTeleport(tile);
			}
			else if (doorLinkMode)
			{
				LinkDoor(tile);
			}
			else
			{
				switch (installedObjectType)
				{
					case "Relic":
						// The relic carries objectColor's name and relicType, which is null if
						// SetRelicType has not been called.
						LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile, objectColor.ToString(), 0, relicType);						
						break;
					case "Start":
						//Move the existing one 
						if (FindObjectOfType<CubeVisualsController>().StartObject != null)
						{
							// The start cube is unassigned from its old tile before its current
							// and destination tiles are both set to the new one, so the old tile
							// stops holding it.
							FindObjectOfType<CubeVisualsController>().StartObject.CurrTile.UnAssignCube(FindObjectOfType<CubeVisualsController>().StartObject);
							FindObjectOfType<CubeVisualsController>().StartObject.CurrTile = tile;
							FindObjectOfType<CubeVisualsController>().StartObject.DestTile = tile;
							tile.AssignCube(FindObjectOfType<CubeVisualsController>().StartObject);
						}
						else
						{
							// When no start object is found, a white cube is placed on the tile.
							LevelController.Instance.Level.PlaceCube(CubeType.White, tile);
						}

						break;
					case "Cube":
						// Each colour has at most one cube. An existing cube is moved onto a free tile:
						// its old tile's InstalledObject is cleared before it is reassigned.
						switch (objectColor)
						{
							case ObjectColor.White:
								if (FindObjectOfType<VisualsController>().GreenCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().GreenCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().GreenCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().GreenCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile, "Green", 0, string.Empty);
								}
								break;
							case ObjectColor.Orange:
								if (FindObjectOfType<VisualsController>().GreenCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().GreenCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().GreenCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().GreenCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile, "Green", 0, string.Empty);
								}
								break;
							case ObjectColor.Blue:
								if (FindObjectOfType<VisualsController>().BlueCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().BlueCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().BlueCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().BlueCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile,"Blue", 0, string.Empty);
								}
								break;
							case ObjectColor.Green:
								// An existing cube is moved only onto a tile with no installed
								// object; otherwise the else branch places a new cube.
								if (FindObjectOfType<VisualsController>().GreenCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().GreenCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().GreenCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().GreenCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile,"Green", 0, string.Empty);
								}
								break;
							case ObjectColor.Pink:
								if (FindObjectOfType<VisualsController>().PinkCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().PinkCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().PinkCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().PinkCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile,"Pink", 0, string.Empty);
								}
								break;
							case ObjectColor.Yellow:
								if (FindObjectOfType<VisualsController>().YellowCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().YellowCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().YellowCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().YellowCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile,"Yellow", 0, string.Empty);
								}
								break;
							case ObjectColor.Red:
								if (FindObjectOfType<VisualsController>().RedCubeObject != null && tile.InstalledObject == null)
								{
									FindObjectOfType<VisualsController>().RedCubeObject.ParentTile.InstalledObject = null;
									FindObjectOfType<VisualsController>().RedCubeObject.ParentTile = tile;
									tile.AssignInstalledObject(FindObjectOfType<VisualsController>().RedCubeObject);
								}
								else
								{
									LevelController.Instance.Level.PlaceInstalledObject(installedObjectType, tile,"Red", 0, string.Empty);
								}
								break;
						}
						break;
				}
			}
		}
	}

	private void ZoneSelectedTiles(Tile tile)
	{
		// int.Parse throws on an empty or non-numeric field, which is why SetMode_Zone starts the
		// field at "0".
		tile.ZoneIndex = int.Parse(doorIndexText.text);

		if (tile.InstalledObject != null)
		{
			// An installed object on the tile gets the same zone as the tile.
			tile.InstalledObject.ZoneIndex = int.Parse(doorIndexText.text);
		}
	}

	private void LinkTeleport(Tile tile)
	{
		// The first click only records the tile, and the second click makes the link. After select
		// mode picks a teleport, selectedTile is already set, so the first click there completes
		// the link.
		if(selectedTile == null)
		{
			selectedTile = tile;
			return;
		}

		if(selectedTile == tile)
		{
			// Linking a tile to itself is refused and the selection is kept, so the next click can
			// still complete the pair.
			Debug.LogError("You cannot link the teleport tile to itself");
			return;
		}

		// A partner that either tile had is unlinked, so that no tile keeps a one-sided link.
		if(selectedTile.LinkedTeleportTile != null)
		{
			selectedTile.LinkedTeleportTile.LinkedTeleportTile = null;
		}
		if(tile.LinkedTeleportTile != null)
		{
			tile.LinkedTeleportTile.LinkedTeleportTile = null;
		}
		// For example, if A is linked to B and then A and C are linked, B's link is cleared, any
		// old partner of C is cleared, and A and C point at each other.
		selectedTile.LinkedTeleportTile = tile;
		tile.LinkedTeleportTile = selectedTile;
		// Clearing the selection makes the next click start a new pair.
		selectedTile = null;
	}

	private void LinkDoor(Tile tile)
	{
		if (selectedTile == null)
		{
			selectedTile = tile;
			return;
		}

		if (selectedTile == tile)
		{
			Debug.LogError("You cannot link the door to itself");
			return;
		}

		// Door links are one-way: only the first tile records the second, and the second tile's
		// own links stay unchanged.
		selectedTile.LinkedDoorTile = tile;
		selectedTile = null;
	}

	private void RemoveCallbacksToButton(Tile tile)
	{
		//Looks through every tile in the level, if the tile has this toggleTile as a parent remove the callback
		for (int hei = 0; hei < 1000; hei++)
		{
			for (int wid = 0; wid < 300; wid++)
			{
				// GetTileAt takes x first, so wid runs along x below 300 and hei runs along z
				// below 1000.
				if(LevelController.Instance.Level.GetTileAt(wid, hei).ParentButton == tile)
				{
					tile.UnregisterParentButtonPressed(LevelController.Instance.Level.GetTileAt(wid, hei).OnParentButtonPressed);
					// Clearing ParentButton makes ShowDirection draw the tile from its own
					// per-direction values again.
					LevelController.Instance.Level.GetTileAt(wid, hei).ParentButton = null;
				}
			}
		}
	}

	/// <summary>
	/// Empty text is skipped but other non-numeric text makes int.Parse throw. In relic-link mode
	/// the relic's zone is written, otherwise selectedTile's DoorIndex if a tile is selected.
	/// </summary>
	public void SaveDoorIndex()
	{
		if (relicLinkMode)
		{
			if (doorIndexText.text != string.Empty)
				selectedObject.ZoneIndex = int.Parse(doorIndexText.text);
		}
		else
		{
			if (doorIndexText.text != string.Empty && selectedTile != null)
				selectedTile.DoorIndex = int.Parse(doorIndexText.text);
		}
	}

	public void SetRelicType(bool cage)
	{
		// Only Cage or Particle can be chosen; the name is stored as text and sent with each later
		// relic placement.
		if (cage)
		{
			relicType = RelicType.Cage.ToString();
		}
		else
		{
			relicType = RelicType.Particle.ToString();
		}
		
	}
}
