/*
 * Builds and animates the scene objects for cubes, keeping cubeMap as the link from each Cube
 * model to its GameObject that other controllers read. Start hooks OnCubePlaced onto the level,
 * replays cubes already listed, and outside the builder scene centres the camera rig on the white
 * start cube. Each placed cube gets a mesh, material, trigger collider and audio source. A
 * coroutine grows it and drops it into place, then enables its movement and following. Other paths
 * animate fake or dying cubes falling away, which frees their colour, and a three-stage bounce
 * after a drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/*      CubeVisualController manages the game objects of the cubes - 
        a) Creates the visual object for each placed cube and keeps track of the start piece.
        b) Sets the cube to its correct starting position, and moves it to within the tile.
        c) Animates fake cubes falling away, and bounces cubes after a drop.
 */
public class CubeVisualsController : MonoBehaviour
{
    public static CubeVisualsController Instance { get; protected set; }
    /// <summary>
    /// Created in Start, so the methods that read it need Start to have run first.
    /// </summary>
    public Dictionary<Cube, GameObject> cubeMap;
    /// <summary>
    /// The White cube most recently handled by OnCubePlaced; OnCubeDeleted clears it when that cube
    /// is deleted.
    /// </summary>
    public Cube StartObject { get; protected set; }
    public GameObject CubeGameObject { get; protected set; }
    /// <summary>
    /// Shared by every cube: while any bounce runs, OnCubeMoved places each moved cube at bounceY,
    /// the height the bouncing cube reached in its latest frame.
    /// </summary>
    private bool bounce;
    private float bounceY;

    private Level level { get { return LevelController.Instance.Level; } }

    private void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("--CubeVisualController-- You cannot have two of these");
            return;
        }

        Instance = this;
    }

    // Register for the event, GUARANTEEING that we haven't missed the initialization of any cube
    void Start()
    {
        cubeMap = new Dictionary<Cube, GameObject>();
        // Register for the callback that starts watching a cube 

        LevelController.Instance.Level.RegisterCubePlaced(OnCubePlaced);

        if(SceneManager.GetActiveScene().name != "Builder Scene")
        {
            // Outside the builder scene the portal also hears of each placed cube.
            LevelController.Instance.Level.RegisterCubePlaced(CubePortal.Instance.OnCubePlaced);
        }

        // Cubes already in the list are replayed so that each gets a visual object.
        // A saved game resumes on its zone's return tile, where the orb and respawn start; a new one where the level puts the cube.
        foreach (Cube c in CubeController.Instance.Cubes)
        {
            if (c.CubeType == CubeType.White && Prefs.GetInt("Current_Zone") != 0 && SceneManager.GetActiveScene().name != "Builder Scene")
            {
                Vector3 resume = ZoneController.Instance.returnTilePositions[Prefs.GetInt("Current_Zone")];
                // The cube leaves its old tile before its current and destination tiles are
                // replaced, and the resume position's x and z are truncated to whole tile
                // coordinates.
                c.CurrTile.UnAssignCube(c);
                c.DestTile = c.CurrTile = level.GetTileAt((int)resume.x, (int)resume.z);
                c.CurrTile.AssignCube(c);
            }
            OnCubePlaced(c);
        }

        if(SceneManager.GetActiveScene().name != "Builder Scene")
        {
            // Needs a White cube among the replayed cubes, since StartObject is null otherwise and
            // this line throws; the main camera then gets a fixed local offset and tilt under the
            // rig.
            GameObject.Find("Camera Parent").transform.position = new Vector3(StartObject.CurrTile.X, StartObject.CurrTile.VisibleY, StartObject.CurrTile.Z);
            Camera.main.transform.localPosition = new Vector3(0f, 26f, -8f);
            Camera.main.transform.localEulerAngles = new Vector3(73f, 0f, 0f);
        }
    }

    public void OnCubeDeleted(Cube cube)
    {
        if (!cubeMap.ContainsKey(cube))
        {
            return;
        }

        // Clear the start object.
        if (StartObject == cube)
        {
            StartObject = null;
        }
        // The cube is removed from the controller's list before its object is destroyed.
        CubeController.Instance.Cubes.Remove(cube);
        Destroy(cubeMap[cube]);
    }
    
    public void OnCubeMoved(Cube cube)
    {
        if (!cubeMap.ContainsKey(cube))
        {
            return;
        }

        // While a cube performs a separate action, such as its drop-in animation, model moves are
        // ignored and its object keeps the position that animation sets.
        if (!cube.PerformingSeperateAction)
        {
            if (bounce)
            {
                cubeMap[cube].transform.position = new Vector3(cube.X, bounceY, cube.Z);
            }
            else
            {
                cubeMap[cube].transform.position = new Vector3(cube.X, cube.Y, cube.Z);
            }
        }
    }

    public void SetCubeVisualPosition(Cube cube, Vector3 pos)
    {
        if (cubeMap.ContainsKey(cube))
        {
            cubeMap[cube].transform.position = pos;
        }
    }

    public void SetCubeVisualScale(Cube cube, Vector3 scale)
    {
        // Unlike SetCubeVisualPosition, this does not check the map first, so an unmapped cube
        // throws.
        cubeMap[cube].transform.localScale = scale;
    }

    private void OnCubePlaced(Cube cube)
    {
        // Holds the cube back from move updates and camera following until DropNewCube finishes;
        // Dictionary.Add throws if the same cube is placed twice.
        cube.PerformingSeperateAction = true;
        cube.FollowCube = false;
        GameObject cube_go = new GameObject();

        // Add a mapping entry.
        cubeMap.Add(cube, cube_go);
        cube_go.name = cube.CubeType.ToString() + "_Cube";

        // Coloured cubes start at .75 scale and DropNewCube grows them to 1 at 10 units per
        // second, which takes 0.025 s, about two frames at 60 fps; White cubes start at full size.
        if(cube.CubeType != CubeType.White)
        {
            cube_go.transform.localScale = new Vector3(.75f, .75f, .75f);
        }
        else
        {
            cube_go.transform.localScale = Vector3.one;
        }

        // Outside the builder, new cubes appear at CubeActivation's spawn height above their tile
        // and drop from there; in the builder they sit half a unit above the tile's visible
        // height.
        if (SceneManager.GetActiveScene().name != "Builder Scene")
        {
            cube_go.transform.position = new Vector3(cube.CurrTile.X, CubeActivation.Instance.NewCubePosition.y, cube.CurrTile.Z);
        }
        else
        {
            cube_go.transform.position = new Vector3(cube.CurrTile.X, cube.CurrTile.VisibleY + .5f, cube.CurrTile.Z);
        }

        // Add our cube mesh filter and renderer
        MeshFilter filter = cube_go.AddComponent<MeshFilter>();
        MeshRenderer renderer = cube_go.AddComponent<MeshRenderer>();

        // Falls back to the white start material when Resources.Load finds no material named for
        // this cube type.
        if(Resources.Load<Material>("Materials/Cube/Material_Cube_" + cube.CubeType.ToString()) != null)
        {
            renderer.material = Resources.Load<Material>("Materials/Cube/Material_Cube_" + cube.CubeType.ToString());
        } else
        {
            renderer.material = Resources.Load<Material>("Materials/Start/Material_Start_White");
        }
        // Only the mesh of the cube prefab's MeshFilter is borrowed; the prefab itself is not
        // instantiated.
        filter.mesh = Resources.Load<MeshFilter>("Prefabs/Cube").sharedMesh;
        cube_go.GetComponent<MeshRenderer>().enabled = true;

        BoxCollider colliderBox = cube_go.AddComponent<BoxCollider>();
        colliderBox.isTrigger = true;
        cube_go.AddComponent<AudioSource>();
        // A spatial blend of .4 mixes 2D and 3D sound, leaning toward 2D.
        cube_go.GetComponent<AudioSource>().spatialBlend = .4f;
        cube_go.layer = 8;

        StartCoroutine(DropNewCube(cube_go, new Vector3(cube.X, cube.GetCurrentY(), cube.Z), cube));

        // KillFakeCube later unregisters these two and the first two destination callbacks when a
        // real cube falls away.
        cube.RegisterCubeDeletedCallback(OnCubeDeleted);
        cube.RegisterCubeMovedCallback(OnCubeMoved);

        if (SceneManager.GetActiveScene().name != "Builder Scene")
        {
            cube.RegisterCubeDroppedCallback(AudioController.Instance.OnCubeDropped);
            cube.RegisterCubeAtDestCallback(TileDistanceController.Instance.OnCubeReachedDestination);
            cube.RegisterCubeAtDestCallback(ZoneController.Instance.OnCubeReachedDestination);
            cube.RegisterCubeAtDestCallback(PersoClient.Instance.OnCubeReachedDestination);
        }
        
        if (Introduction.Instance != null)
        {
            cube.RegisterCubeAtDestCallback(Introduction.Instance.OnCubeReachedDestination);
        }

        // Store a reference to the start piece in a separate manner, we need to watch it specially. 
        if (cube.CubeType == CubeType.White)
        {
            // Setting CurrentCube here turns the previous current cube's emission off and gives
            // control to the White cube; the Add above has already mapped it, as the setter
            // requires.
            StartObject = cube;
            CubeController.Instance.CurrentCube = cube;
            if(SceneManager.GetActiveScene().name != "Builder Scene")
            {
                AudioController.Instance.cubeSource = cube_go.GetComponent<AudioSource>();
            }
        } else
        {
            // Coloured cubes mark their slot active, indexed by type value minus one, the same
            // slots KillFakeCube clears.
            CubeController.Instance.CubeActive[(int)cube.CubeType - 1] = true;
        }
    }

    /// <summary>
    /// After placement the object grows to full scale, then, if it is above the cube's resting
    /// height, moves down at 15 units per second. From a spawn height of 20 to a resting height of
    /// 1, that takes about 1.27 s. An object at or below the resting height is left where it is.
    /// </summary>
    private IEnumerator DropNewCube(GameObject go, Vector3 pos, Cube cube)
    {

        while(go.transform.localScale.x != 1)
        {
            go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, Vector3.one, 10f * Time.deltaTime);
            yield return null;
        }

        if(go.transform.position.y > cube.GetCurrentY())
        {
            while (go.transform.position != pos)
            {
                go.transform.position = Vector3.MoveTowards(go.transform.position, pos, 15 * Time.deltaTime);
                yield return null;
            }
        }

        if (SceneManager.GetActiveScene().name != "Builder Scene")
        {
            // Outside the builder, with autoSwap set, control moves on through SwitchCubeControl
            // once the drop ends, unless a pink cube has landed on a teleport tile.
            if (CubeActivation.Instance.autoSwap && cube.CubeType == CubeType.Pink && level.GetTileAt((int)cube.X, (int)cube.Z).VisibleType == TileType.Teleport)
            {
                //A pink cube placed on a teleport does not take control.
            } else
            {
                if (CubeActivation.Instance.autoSwap)
                {
                    CubeController.Instance.SwitchCubeControl();
                }
            }
            
        }
        // Only from here can the cube move, receive normal move updates and be followed by the
        // camera.
        cube.PerformingSeperateAction = false;
        cube.CanMove = true;
        cube.FollowCube = true;
    }

    /// <summary>
    /// Builds an object that looks like a cube of the given colour at the spawn point but has no
    /// Cube model or map entry. It marks the colour active and lets KillFakeCube drop it away,
    /// which frees the colour again. The type must be a coloured one, since White would index
    /// CubeActive at -1.
    /// </summary>
    public void DropFakeCubeOnSpawn(CubeType type)
    {
        PersoClient.Instance.OnCubeDroppedOffEdge();
        GameObject go = new GameObject();

        go.transform.localScale = new Vector3(.75f, .75f, .75f);
        go.transform.position = CubeActivation.Instance.NewCubePosition;
        MeshFilter filter = go.AddComponent<MeshFilter>();
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();

        if (Resources.Load<Material>("Materials/Cube/Material_Cube_" + type.ToString()) != null)
        {
            renderer.material = Resources.Load<Material>("Materials/Cube/Material_Cube_" + type.ToString());
        }
        else
        {
            renderer.material = Resources.Load<Material>("Materials/Start/Material_Start_White");
        }
        filter.mesh = Resources.Load<MeshFilter>("Prefabs/Cube").sharedMesh;
        go.GetComponent<MeshRenderer>().enabled = true;
        go.layer = 8;

        CubeController.Instance.CubeActive[(int)type - 1] = true;
        StartCoroutine(KillFakeCube(go, type, null));
    }

    public void DropFakeCubeOnDeath(Cube cube)
    {
        // Sends a real cube's object falling; the cube must be in cubeMap.
        StartCoroutine(KillFakeCube(cubeMap[cube], cube.CubeType, cube));
    }

    private IEnumerator KillFakeCube(GameObject go, CubeType type, Cube cube)
    {
        // Fake cubes start at .75 and grow to full size first; an object already at scale 1 skips
        // this.
        while(go.transform.localScale.x != 1)
        {
            go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, Vector3.one, 10f * Time.deltaTime);
            yield return null;
        }

        // Falling away marks the colour usable again and no longer active; a White cube matches no
        // case and changes neither array.
        switch (type)
        {
            case CubeType.Blue:
                CubeController.Instance.CanUseCubeType[0] = true;
                CubeController.Instance.CubeActive[0] = false;
                break;
            case CubeType.Green:
                CubeController.Instance.CanUseCubeType[1] = true;
                CubeController.Instance.CubeActive[1] = false;
                break;
            case CubeType.Yellow:
                CubeController.Instance.CanUseCubeType[2] = true;
                CubeController.Instance.CubeActive[2] = false;
                break;
            case CubeType.Pink:
                CubeController.Instance.CanUseCubeType[3] = true;
                CubeController.Instance.CubeActive[3] = false;
                break;
            case CubeType.Red:
                CubeController.Instance.CanUseCubeType[4] = true;
                CubeController.Instance.CubeActive[4] = false;
                break;
        }

        // The object falls to y = -100, with speed starting at 15 and rising by .5 each frame
        // while it shrinks at .5 per second; at 60 fps the speed reaches about 45 after one
        // second.
        Vector3 pos = new Vector3(go.transform.position.x, -100, go.transform.position.z);
        float fallSpeed = 15f;
        while(go.transform.position != pos)
        {
            fallSpeed += .5f;
            go.transform.position = Vector3.MoveTowards(go.transform.position, pos, fallSpeed * Time.deltaTime);
            go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, Vector3.zero, .5f * Time.deltaTime);
            yield return null;
        }

        // For a real cube, its tile assignment, map entry and delete, move and two destination
        // listeners are detached before the object is destroyed; fake cubes skip this.
        if(cube != null)
        {
            cube.CurrTile.UnAssignCube(cube);
            cubeMap.Remove(cube);
            cube.UnregisterCubeDeletedCallback(OnCubeDeleted);
            cube.UnregisterCubeMovedCallback(OnCubeMoved);
            cube.UnregisterCubeAtDestCallback(TileDistanceController.Instance.OnCubeReachedDestination);
            cube.UnregisterCubeAtDestCallback(ZoneController.Instance.OnCubeReachedDestination);
            cube = null;
        }
        DestroyImmediate(go);
    }

    public void ResetCubeForFall(Cube cube, Tile tile)
    {
        // Lifts the cube's object to a height of 100.5 over the given tile's X and Z, ready for a
        // fall.
        cubeMap[cube].transform.position = new Vector3(tile.X, 100.5f, tile.Z);
    }

    public void SetCurrentCubeGameObject(Cube cube)
    {
        // Throws if the cube has no map entry.
        CubeGameObject = cubeMap[cube];
    }

    public void BounceCubeAfterDrop(Cube cube, float strength)
    {
        // Setting bounce before the coroutine starts makes OnCubeMoved use bounceY for the whole
        // animation.
        bounce = true;
        StartCoroutine(CubeBounce(cube, strength));
    }

    private IEnumerator CubeBounce(Cube cube, float strength)
    {
        // Three legs: down by strength at 4 units per second, up to half of strength above the
        // start at 6, then back to the start at 4, recording the height in bounceY each frame.
        // Example: strength 1 from y 2 goes to 1 in 0.25 s, up to 2.5 in 0.25 s, then back to 2 in
        // 0.125 s. The bounce flag is cleared only after all three legs, and a second bounce
        // running at the same time shares it.
        float originY = cube.Y;
        Vector3 pos = new Vector3(cube.X, cube.Y - strength, cube.Z);
        while(cubeMap[cube].transform.position.y != pos.y)
        {
            cubeMap[cube].transform.position = Vector3.MoveTowards(cubeMap[cube].transform.position, 
                new Vector3(cube.X, pos.y, cube.Z), 4 * Time.deltaTime);
            bounceY = cubeMap[cube].transform.position.y;
           yield return null; 
        }

        pos.y = originY + (strength / 2);
        while (cubeMap[cube].transform.position.y != pos.y)
        {
            cubeMap[cube].transform.position = Vector3.MoveTowards(cubeMap[cube].transform.position,
                new Vector3(cube.X, pos.y, cube.Z), 6 * Time.deltaTime);
            bounceY = cubeMap[cube].transform.position.y;
            yield return null;
        }

        pos.y = originY;
        while (cubeMap[cube].transform.position.y != pos.y)
        {
            cubeMap[cube].transform.position = Vector3.MoveTowards(cubeMap[cube].transform.position,
                new Vector3(cube.X, pos.y, cube.Z), 4 * Time.deltaTime);
            bounceY = cubeMap[cube].transform.position.y;
            yield return null;
        }
        bounce = false;
    }
}
