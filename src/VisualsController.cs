/*
 * Builds and maintains the scene objects that show a level's tiles and installed objects, and
 * reacts to the level's events for them. Start loads tile meshes and per-color material arrays,
 * gathers pooled tile objects from a "Tile Pool" scene object, and fills tileGameObjectMap with
 * one null slot per tile. It then registers for tile changes and placements and runs the placement
 * handler once for every installed object already in the level. OnTileChanged claims a pooled
 * object for a tile the first time it fires, then hands TileVisuals a mesh and material chosen by
 * tile type, color and visible height. Each placed object gets a new GameObject plus changed,
 * deleted and collected callbacks, and collecting cubes and relics updates saved progress, cube
 * unlocks and relic listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class VisualsController : MonoBehaviour
{
	
	/// <summary>
	/// Maps the tile data --> visual representation of the tile
	/// </summary>
	Dictionary<TileType, MeshFilter> tileMeshFilters;

	// Specifically material(multi).
	Dictionary<TileType, Dictionary<CubeType, Material[]>> tileMaterials;

	/// <summary>
	/// Holds one key per level tile from Start onward; the value stays null until that tile's first
	/// change event claims a pooled object.
	/// </summary>
	public Dictionary<Tile, GameObject> tileGameObjectMap;
	/// <summary>
	/// Keys are installed objects and values the GameObject created for each in
	/// OnInstalledObjectPlaced; ZoneController also reads this map to show or hide objects by zone.
	/// </summary>
	public Dictionary<InstalledObject, GameObject> installedObjectMap;

    public static VisualsController Instance { get; protected set; }

	/// <summary>
	/// Filled in Start from the children of "Tile Pool"; OnTileChanged hands out the first one not
	/// active in the hierarchy, and activating it is what marks it as taken.
	/// </summary>
	public GameObject[] pooledTiles;

    /// <summary>
    /// The first enabled instance becomes Instance; any later one only logs an error and leaves
    /// Instance pointing at the first.
    /// </summary>
    private void OnEnable()
    {
        // a little self enforced rule doesn`t hurt
        if (Instance != null)
        {
            Debug.LogError("-- VisualsController -- You cannot have two of these");
            return;
        }

        Instance = this;
	}

	// get the installed objects, indexed by type
	public InstalledObject GreenCubeObject { get; protected set; }
	/// <summary>
	/// These five properties are set by OnInstalledObjectPlaced from a placed cube's color, a later
	/// cube of the same color replacing the earlier one, and OnInstalledObjectDeleted sets the
	/// matching one back to null.
	/// </summary>
	public InstalledObject BlueCubeObject { get; protected set; }
	public InstalledObject PinkCubeObject { get; protected set; }
	public InstalledObject YellowCubeObject { get; protected set; }
	public InstalledObject RedCubeObject { get; protected set; }

	/// <summary>
	/// Reaches the level through LevelController.Instance, so that controller and its level must
	/// still exist when this component is disabled.
	/// </summary>
	private void OnDisable()
	{
		// unregister all call backs using a loop foreach skim through all installed 
		// objects held by level
		foreach (InstalledObject i in LevelController.Instance.Level.installedObjects)
		{
			i.UnregisterInstalledObjectChangedCallback(OnInstalledObjectChanged);
		}
	}

	// Use this for initialization
	void Awake () {

		// only for testing the visuals on the Builder Scene
		if (SceneManager.GetActiveScene().name == "Builder Scene")
		{
			return;
		}
	}
	
	void Start()
    {
        // Must run before any tile or object event is handled, because OnTileChanged indexes
        // tileMeshFilters and tileMaterials directly.
        LoadResources();

        // GameObject.Find returns null when no active object has this name, so the scene needs an
        // active "Tile Pool" for the child loop below.
        GameObject TilePool = GameObject.Find("Tile Pool");
        List<GameObject> _pooledTiles = new List<GameObject>();

        int childCount = TilePool.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            _pooledTiles.Add(TilePool.transform.GetChild(i).gameObject);
        }

        pooledTiles = _pooledTiles.ToArray();

		// empty dictionary for the installed objects
		installedObjectMap = new Dictionary<InstalledObject, GameObject>();

		// empty dictionary for the current level
		tileGameObjectMap = new Dictionary<Tile, GameObject>();

		// Adds a key for every x from 0 to Width-1 and y from 0 to Depth-1, e.g. six keys for a 2
		// by 3 level; OnTileChanged ignores tiles outside this set.
		for (int y = 0; y < LevelController.Instance.Level.Depth; y++)
		{
			for (int x = 0; x < LevelController.Instance.Level.Width; x++)
			{
				Tile tile_data = LevelController.Instance.Level.GetTileAt (x, y);
				tileGameObjectMap.Add(tile_data, null);
			}
		}

        // Registration comes after the map is filled so that a tile event always finds its key.
        LevelController.Instance.Level.RegisterTileChanged(OnTileChanged);
        LevelController.Instance.Level.RegisterInstalledObjectPlaced(OnInstalledObjectPlaced);

        // Objects placed before the registration above raised no event, so each one is passed to
        // the placement handler here.
        foreach (var obj in LevelController.Instance.Level.installedObjects)
        {
            OnInstalledObjectPlaced(obj);
        }
    }

	void OnTileChanged( Tile tile_data )
	{
		if (tileGameObjectMap.ContainsKey( tile_data ) == false) return;

		// First change for this tile: the first inactive pooled object is claimed, activated,
		// moved to the tile and has its renderer switched off before TileVisuals receives it.
		if (tileGameObjectMap[ tile_data ] == null)
		{

			for (int i = 0; i < pooledTiles.Length; i++)
			{
				if (pooledTiles[i].activeInHierarchy == true)
				{
					continue;
				}
				else
				{
					tileGameObjectMap[tile_data] = pooledTiles[i];
					break;
				}
			}

			tileGameObjectMap[tile_data].SetActive(true);
			
			MeshFilter meshFilter = tileGameObjectMap[ tile_data ].GetComponent<MeshFilter>();
			MeshRenderer meshRender = tileGameObjectMap[tile_data].GetComponent<MeshRenderer>();
			// Tile X, VisibleY and Z map straight to world x, y and z, one unit per tile step.
			tileGameObjectMap[tile_data].transform.position = new Vector3(tile_data.X, tile_data.VisibleY, tile_data.Z);
			meshRender.enabled = false;

			// A tile with a Button on any of its four sides gets an AudioSource with spatialBlend
			// 0.3, a mix weighted toward 2D sound.
			if (tile_data.NorthType == TileType.Button || tile_data.EastType == TileType.Button ||
				tile_data.SouthType == TileType.Button || tile_data.WestType == TileType.Button)
			{
                tileGameObjectMap[tile_data].AddComponent<AudioSource>();
                tileGameObjectMap[tile_data].GetComponent<AudioSource>().spatialBlend = 0.3f;
			}
		}

		// Empty tiles pass a null mesh and material, and the early return keeps the lookups below
		// from running, since tileMaterials has no Empty entry.
		if (tile_data.VisibleType == TileType.Empty)
		{
			TileVisuals.Instance.TileChanged(
				tile_data, tileGameObjectMap[tile_data],
				null, null, tile_data.VisibleY);

			return;
		}

		// color standards
		if (tile_data.VisibleType == TileType.Button ||
			tile_data.VisibleType == TileType.Teleport ||
			tile_data.VisibleType == TileType.Elevator)
		{
			if (tile_data.TileColor == CubeType.Orange || tile_data.TileColor == CubeType.White)
			{
				TileVisuals.Instance.TileChanged(
				tile_data, tileGameObjectMap[tile_data],
				tileMeshFilters[tile_data.VisibleType].sharedMesh,
				tileMaterials[tile_data.VisibleType][tile_data.TileColor][tile_data.VisibleY],
				tile_data.VisibleY);
            }
			else
			{
				TileVisuals.Instance.TileChanged(
				tile_data, tileGameObjectMap[tile_data],
				tileMeshFilters[tile_data.VisibleType].sharedMesh,
				tileMaterials[tile_data.VisibleType][tile_data.TileColor][tile_data.VisibleY],
				tile_data.VisibleY);
			}
		}
		// other cube colors
		else
		{
			// The material array is indexed by visible height: a tile with VisibleY 2 gets the
			// third material loaded from its folder, so each folder needs at least VisibleY + 1
			// materials.
			TileVisuals.Instance.TileChanged(
				tile_data, tileGameObjectMap[tile_data],
				tileMeshFilters[tile_data.VisibleType].sharedMesh,
				tileMaterials[tile_data.VisibleType][tile_data.TileColor][tile_data.VisibleY],
				tile_data.VisibleY);
		}
	}

	// unregister oneself from the tile object(called before changing levels)
	public void DestroyAllTileGameObjects()
	{
		// Takes the first key and removes it on each pass instead of using foreach, because
		// removing from a Dictionary while enumerating it throws.
		while(tileGameObjectMap.Count > 0)
		{
			Tile tile = tileGameObjectMap.Keys.First();
			GameObject tileGO = tileGameObjectMap[tile];

			tileGameObjectMap.Remove(tile);

			tile.UnregisterTileChangedCallback(OnTileChanged);

			Destroy(tileGO);
		}

		// Ends by loading the Builder Scene, so calling this also leaves the current level.
		SceneManager.LoadScene("Builder Scene");
	}

	public void OnInstalledObjectPlaced( InstalledObject obj )
	{
		// Each placed object gets its own new GameObject rather than a pooled one; Dictionary.Add
		// throws if the same object is placed twice.
		GameObject go = new GameObject();

		installedObjectMap.Add(obj, go);

		// Name is type plus tile coordinates, e.g. a Cube on tile X 3, VisibleY 1, Z 7 is named
		// "Cube_3_1_7".
		go.name = obj.ObjectType + "_" + obj.ParentTile.X + "_" + obj.ParentTile.VisibleY + "_" + obj.ParentTile.Z;
		// Placed half a unit above the tile's maximum height; OnInstalledObjectChanged later
		// positions by VisibleY + 0.5 instead.
		go.transform.position = new Vector3(
			obj.ParentTile.X, obj.ParentTile.GetTileMaxHeight()  + 0.5f, obj.ParentTile.Z);

		// Every type except Start and Relic is drawn at half size.
		if (obj.ObjectType != "Start" && obj.ObjectType != "Relic")
		{
			go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}

		MeshFilter meshFilter = go.AddComponent<MeshFilter>();

		MeshRenderer meshRender = go.AddComponent<MeshRenderer>();

		if(obj.ObjectType == "Relic")
        {
			meshRender.material = Resources.Load<Material>("Materials/" + obj.ObjectType + "/Material_" + obj.ObjectType);

		}
        else
        {

            // Resources.Load returns null when no asset matches, and a null UnityEngine.Object
            // tests false, so e.g. a missing "Materials/Cube/Material_Cube_Red" falls back to
            // "Materials/Cube/Material_Cube_White".
            if (Resources.Load<Material>("Materials/" + obj.ObjectType + "/Material_" + obj.ObjectType + "_" + obj.ObjectColor))         

                meshRender.material = Resources.Load<Material>("Materials/" + obj.ObjectType + "/Material_" + obj.ObjectType + "_" + obj.ObjectColor);
    
            else
                meshRender.material = Resources.Load<Material>("Materials/" + obj.ObjectType + "/Material_" + obj.ObjectType + "_" + "White");

        }



        // The mesh comes from the MeshFilter on the prefab at Prefabs/<type>, so every placed type
        // needs such a prefab.
        meshFilter.mesh = Resources.Load<MeshFilter>("Prefabs/" + obj.ObjectType).sharedMesh;

		go.GetComponent<MeshRenderer>().enabled = true;
		if (obj.ObjectType == "Relic")
		{
			go.layer = 8;

            // A Normal relic is shown only by a particle system of its color at its center; its
            // own mesh renderer is turned off.
            if (obj.relicType == RelicType.Normal)
			{
				// Resources.Load() Returns an Object value
				GameObject relicPartcileSystem = Instantiate(Resources.Load("Prefabs/Particle Systems/Relic_Particle_System_" + obj.ObjectColor)) as GameObject;
				relicPartcileSystem.transform.SetParent(go.transform);
				relicPartcileSystem.transform.localPosition = Vector3.zero;
				go.GetComponent<MeshRenderer>().enabled = false;
			}

            // relic already saved as completed: raise it and animate
			if (Prefs.GetInt("Relic_" + obj.ZoneIndex.ToString() + "_" + obj.ObjectColor) == 1)
            {
				// A relic whose Prefs key for its zone and color is 1 counts as completed earlier:
				// it gets a particle system, is raised 3 units and starts the cube animation.
				GameObject relicPartcileSystem = Instantiate(Resources.Load("Prefabs/Particle Systems/Relic_Particle_System_" + obj.ObjectColor)) as GameObject;
				relicPartcileSystem.transform.SetParent(go.transform, true);
				relicPartcileSystem.transform.localPosition = Vector3.zero;
				Vector3 relicPos = installedObjectMap[obj].transform.position;
				relicPos.y += 3;
				installedObjectMap[obj].transform.position = relicPos;
                InstalledCubeController.Instance.StartCubeAnim(go, obj.ZoneIndex);
				// The relic and its cage share the key, so only the cage counts the saved relic.
				if (obj.relicType == RelicType.Cage)
					ZoneController.Instance.SavedRelicProgress(obj.ZoneIndex);
			}
			
		}

		if (obj.ObjectType == "Cube")
		{
            // Cubes animate and play a particle system named after their color, placed at their
            // center.
            InstalledCubeController.Instance.StartCubeAnim(go, obj.ZoneIndex);

			GameObject cubeParticleSystem = Instantiate(Resources.Load("Prefabs/Particle Systems/New_Cube_Particles_" + obj.ObjectColor)) as GameObject;
			cubeParticleSystem.transform.SetParent(go.transform);
			cubeParticleSystem.transform.localPosition = Vector3.zero;
			cubeParticleSystem.GetComponentInChildren<ParticleSystem>().Play();
		}

        //Hide anim info from builder scene
        if (SceneManager.GetActiveScene().name != "Builder Scene")
        {
            // Outside the Builder Scene, cages animate and collection is also forwarded to the
            // enemy controller and, when one exists, the introduction; in the Builder Scene none
            // of this is registered.
            if (obj.relicType == RelicType.Cage)
            {
                InstalledCubeController.Instance.StartCubeAnim(go, obj.ZoneIndex);
            }

            //intro controller
            if (Introduction.Instance != null)
                obj.RegisterInstalledObjectCollectedCallback(Introduction.Instance.OnCubeCollected);

            obj.RegisterInstalledObjectCollectedCallback(EnemyController.Instance.OnInstalledObjectCollected);
	}

		// These three callbacks are registered in every scene; OnDisable removes only the changed
		// callback.
		obj.RegisterInstalledObjectChangedCallback(OnInstalledObjectChanged);
		obj.RegisterInstalledObjectDeletedCallback(OnInstalledObjectDeleted);
        obj.RegisterInstalledObjectCollectedCallback(OnInstalledObjectCollected);

        // adding to Cube controller's skin
        if (obj.ObjectType == "Cube")
        {
			// set the game's cube current skin
			switch (obj.ObjectColor)
			{
                case "Green":
                    GreenCubeObject = obj;
						break;
                case "Blue":
                    BlueCubeObject = obj;
						break;
                case "Pink":
                    PinkCubeObject = obj;
						break;
                case "Yellow":
                    YellowCubeObject = obj;
						break;
                case "Red":
                    RedCubeObject = obj;
						break;

				// assume default with green cube skin
				default:
                    GreenCubeObject = obj;
					break;
			}
        }
    }

    // update name and position when the object changes
    void OnInstalledObjectChanged(InstalledObject obj )
    {
        // Keeps the name and position in step with the object's current tile, using the same name
        // format as placement.
        installedObjectMap[obj].name = obj.ObjectType + "_" + obj.ParentTile.X + "_" + obj.ParentTile.VisibleY + "_" + obj.ParentTile.Z;
        installedObjectMap[obj].transform.position = new Vector3(obj.ParentTile.X, obj.ParentTile.VisibleY + 0.5f, obj.ParentTile.Z);
	}

	void OnInstalledObjectDeleted(InstalledObject obj)
	{
		// clear the cube reference that points at the deleted object
		if (GreenCubeObject == obj)
		{
			GreenCubeObject = null;
		}
		if (BlueCubeObject == obj)
		{
			BlueCubeObject = null;
		}
		if (PinkCubeObject == obj)
		{
			PinkCubeObject = null;
		}
		if (YellowCubeObject == obj)
		{
			YellowCubeObject = null;
		}
		if (RedCubeObject == obj)
		{
			RedCubeObject = null;
		}

		// Also removes the object from the level's list, so later loops over installedObjects,
		// such as OnDisable and ZoneController.ActivateNextRelics, no longer reach it.
		LevelController.Instance.Level.installedObjects.Remove(obj);

		Destroy(installedObjectMap[obj]);
	}

    void OnInstalledObjectCollected(InstalledObject obj)
    {
        if (obj.ObjectType == "Cube")
        {
            PersoClient.Instance.OnInstalledObjectCollected(obj);
            AudioController.Instance.OnCubePickup();
            InstalledCubeController.Instance.ScaleDown(installedObjectMap[obj]);

            // Saves the pickup under "<color>_Cube", e.g. "Blue_Cube" = 1, then unlocks the
            // color's slot in CanUseCubeType: Blue 0, Green 1, Yellow 2, Pink 3, Red 4. Red also
            // sets CanUseRedCube, and any other color is saved but unlocks no slot.
            Prefs.SetInt(obj.ObjectColor + "_Cube", 1);
            switch (obj.ObjectColor)
            {
                case ("Blue"):
                    CubeController.Instance.CanUseCubeType[0] = true;
                    break;
                case ("Green"):
                    CubeController.Instance.CanUseCubeType[1] = true;
                    break;
                case ("Yellow"):
                    CubeController.Instance.CanUseCubeType[2] = true;
                    break;
                case ("Pink"):
                    CubeController.Instance.CanUseCubeType[3] = true;
                    break;
                case ("Red"):
                    CubeController.Instance.CanUseCubeType[4] = true;
                    CubeController.Instance.CanUseRedCube = true;
                    break;
            }
        }
        if (obj.ObjectType == "Relic")
        {
            if (cbRelicCollected != null)
            {
                // Listeners get the relic's zone and its color as a CubeType; Enum.Parse throws if
                // ObjectColor is not a CubeType name.
                cbRelicCollected(obj.ZoneIndex, (CubeType)System.Enum.Parse(typeof(CubeType), obj.ObjectColor));
            }
            // The relic starts following the current cube only when that cube's type name equals
            // the relic's color, e.g. a Pink relic while the Pink cube is active.
            if (CubeController.Instance.CurrentCube.CubeType.ToString() == obj.ObjectColor)
            {
                installedObjectMap[obj].AddComponent<RelicController>().StartFollow(obj, CubeController.Instance.CurrentCube);
            }
        }

    }
    /// <summary>
    /// Multicast delegate that stays null until the first registration, hence the null check before
    /// it is invoked.
    /// </summary>
    System.Action<int, CubeType> cbRelicCollected;
    MeshRenderer[] relicRendererArray = new MeshRenderer[6];
    /// <summary>
    /// Relic collected callback on every collect
    /// int - Relic zone(relic level)
    /// </summary>
    /// <param name="callback"></param>
    public void RegisterRelicCollectedCallback(System.Action<int, CubeType> callback)
    {
        cbRelicCollected += callback;
    }
    public void UnregisterRelicCollectedCallback(System.Action<int, CubeType> callback)
    {
        cbRelicCollected -= callback;
    }

    void LoadResources()
	{
		// create a new dictionary of tile assets
		tileMeshFilters = new Dictionary<TileType, MeshFilter>();

		// Each MeshFilter's name must match a TileType name exactly, since Enum.Parse throws on
		// anything else; a later duplicate name overwrites the earlier entry.
		MeshFilter[] tileMeshArray = Resources.LoadAll<MeshFilter>("Prefabs/Tiles/");

		foreach (MeshFilter meshFilter in tileMeshArray)
		{
			TileType type = (TileType)System.Enum.Parse(typeof(TileType), meshFilter.name);
			tileMeshFilters[type] = meshFilter;
		}

		// Normal and Hidden load the same folder for every color, while Elevator, Button and
		// Teleport use their base folder for White and Orange and a color-named folder for the
		// other colors.
		tileMaterials = new Dictionary<TileType, Dictionary<CubeType, Material[]>>();

		// Normal tiles
		tileMaterials.Add(TileType.Normal, new Dictionary<CubeType, Material[]>());
		tileMaterials[TileType.Normal].Add(CubeType.White, Resources.LoadAll<Material>("Materials/Normal/"));
		tileMaterials[TileType.Normal].Add(CubeType.Orange, Resources.LoadAll<Material>("Materials/Normal/"));
		tileMaterials[TileType.Normal].Add(CubeType.Blue, Resources.LoadAll<Material>("Materials/Normal/"));
		tileMaterials[TileType.Normal].Add(CubeType.Green, Resources.LoadAll<Material>("Materials/Normal/"));
		tileMaterials[TileType.Normal].Add(CubeType.Pink, Resources.LoadAll<Material>("Materials/Normal/"));
		tileMaterials[TileType.Normal].Add(CubeType.Yellow, Resources.LoadAll<Material>("Materials/Normal/"));
		tileMaterials[TileType.Normal].Add(CubeType.Red, Resources.LoadAll<Material>("Materials/Normal/"));

		// Hidden tiles
		tileMaterials.Add(TileType.Hidden, new Dictionary<CubeType, Material[]>());
		tileMaterials[TileType.Hidden].Add(CubeType.White, Resources.LoadAll<Material>("Materials/Hidden/"));
		tileMaterials[TileType.Hidden].Add(CubeType.Orange, Resources.LoadAll<Material>("Materials/Hidden/"));
		tileMaterials[TileType.Hidden].Add(CubeType.Blue, Resources.LoadAll<Material>("Materials/Hidden/"));
		tileMaterials[TileType.Hidden].Add(CubeType.Green, Resources.LoadAll<Material>("Materials/Hidden/"));
		tileMaterials[TileType.Hidden].Add(CubeType.Pink, Resources.LoadAll<Material>("Materials/Hidden/"));
		tileMaterials[TileType.Hidden].Add(CubeType.Yellow, Resources.LoadAll<Material>("Materials/Hidden/"));
		tileMaterials[TileType.Hidden].Add(CubeType.Red, Resources.LoadAll<Material>("Materials/Hidden/"));

		// Elevator tiles
		tileMaterials.Add(TileType.Elevator, new Dictionary<CubeType, Material[]>());
		tileMaterials[TileType.Elevator].Add(CubeType.White, Resources.LoadAll<Material>("Materials/Elevator/"));
		tileMaterials[TileType.Elevator].Add(CubeType.Orange, Resources.LoadAll<Material>("Materials/Elevator/"));
		tileMaterials[TileType.Elevator].Add(CubeType.Blue, Resources.LoadAll<Material>("Materials/ElevatorBlue/"));
		tileMaterials[TileType.Elevator].Add(CubeType.Green, Resources.LoadAll<Material>("Materials/ElevatorGreen/"));
		tileMaterials[TileType.Elevator].Add(CubeType.Pink, Resources.LoadAll<Material>("Materials/ElevatorPink/"));
		tileMaterials[TileType.Elevator].Add(CubeType.Yellow, Resources.LoadAll<Material>("Materials/ElevatorYellow/"));
		tileMaterials[TileType.Elevator].Add(CubeType.Red, Resources.LoadAll<Material>("Materials/ElevatorRed/"));

		// Button tiles
		tileMaterials.Add(TileType.Button, new Dictionary<CubeType, Material[]>());
		tileMaterials[TileType.Button].Add(CubeType.White, Resources.LoadAll<Material>("Materials/Button/"));
		tileMaterials[TileType.Button].Add(CubeType.Orange, Resources.LoadAll<Material>("Materials/Button/"));
		tileMaterials[TileType.Button].Add(CubeType.Blue, Resources.LoadAll<Material>("Materials/ButtonBlue/"));
		tileMaterials[TileType.Button].Add(CubeType.Green, Resources.LoadAll<Material>("Materials/ButtonGreen/"));
		tileMaterials[TileType.Button].Add(CubeType.Pink, Resources.LoadAll<Material>("Materials/ButtonPink/"));
		tileMaterials[TileType.Button].Add(CubeType.Yellow, Resources.LoadAll<Material>("Materials/ButtonYellow/"));
		tileMaterials[TileType.Button].Add(CubeType.Red, Resources.LoadAll<Material>("Materials/ButtonRed/"));

		// Teleport tiles on a level
		tileMaterials.Add(TileType.Teleport, new Dictionary<CubeType, Material[]>());
		tileMaterials[TileType.Teleport].Add(CubeType.White, Resources.LoadAll<Material>("Materials/Teleport/"));
		tileMaterials[TileType.Teleport].Add(CubeType.Orange, Resources.LoadAll<Material>("Materials/Teleport/"));
		tileMaterials[TileType.Teleport].Add(CubeType.Blue, Resources.LoadAll<Material>("Materials/TeleportBlue/"));
		tileMaterials[TileType.Teleport].Add(CubeType.Green, Resources.LoadAll<Material>("Materials/TeleportGreen/"));
		tileMaterials[TileType.Teleport].Add(CubeType.Pink, Resources.LoadAll<Material>("Materials/TeleportPink/"));
		tileMaterials[TileType.Teleport].Add(CubeType.Yellow, Resources.LoadAll<Material>("Materials/TeleportYellow/"));
		tileMaterials[TileType.Teleport].Add(CubeType.Red, Resources.LoadAll<Material>("Materials/TeleportRed/"));
	}
}
