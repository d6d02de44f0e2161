using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps, for each cube, the list of tiles in its range. A tile stays shown while any cube's list
/// holds it, and is set to Empty at height 0 once no cube's list does.
/// </summary>
public class TileDistanceController : MonoBehaviour
{
    public static TileDistanceController Instance { get; protected set; }

    CubeController cubeController { get { return CubeController.Instance; } }

    public Dictionary<Cube, List<Tile>> cubeTileDistMap;

    // booleans
    public bool CheckingTiles { get; set; }

    List<Tile> fallingTiles;

    private Level level { get { return LevelController.Instance.Level; }}

    Action cbPlayerMoved;

    private void OnEnable()
    {
        // A second instance logs and returns, so Instance keeps pointing at the first one and this
        // copy's map and falling list stay null.
        if (Instance != null)
        {
            Debug.LogError("--TileDistanceController-- You cannot have two of these");
            return;
        }
        Instance = this;

        // init map
        cubeTileDistMap = new Dictionary<Cube, List<Tile>>();

        fallingTiles = new List<Tile>();
    }

    void Start()
    {            
        // listen for when camera changes directions so we can update tiles. A second copy, whose
        // map is null, does not listen.
        if (Instance == this)
            CameraController.Instance.RegisterCamDirectionChanged(OnCameraChangedDirection);
    }

    // if a cube has reached destination calculate the tiles within distance
    public void OnCubeReachedDestination(Cube cube, List<Tile> nTiles)
    {
        // Listeners fire before any tile or button state below is updated.
        if (cbPlayerMoved != null)
            cbPlayerMoved();

        if (cube.CurrTile.VisibleType == TileType.Button)
        {
            // A button goes active when its colour matches the cube, or when the button is None or
            // Orange, which any cube can press.
            if (cube.CurrTile.TileColor == cube.CubeType || cube.CurrTile.TileColor == CubeType.None || cube.CurrTile.TileColor == CubeType.Orange)
            {
                cube.CurrTile.ButtonActive = true;
            }
        }

        CheckingTiles = true;
        
        // Moving is cleared 0.08 seconds later, not here.
        StartCoroutine(ResetCubeMoving(cube));

        if (cubeTileDistMap.ContainsKey(cube))
        {
            // cube already has tile dist, check what tiles changed
            bool tileInOtherCube = false;

            // first determine if any of the old tiles are no longer in range
            foreach (Tile t in cubeTileDistMap[cube])
            {
                tileInOtherCube = false;
                
                // if old tile no longer exists in new tile check if the tile belongs to another cube as well
                if (!nTiles.Contains(t))
                {                    
                    // A tile that has left this cube's range is hidden only when no other cube's
                    // list still holds it.
                    for (int i = 0; i < cubeController.Cubes.Count; i++)
                    {
                        if (cubeTileDistMap.ContainsKey(cubeController.Cubes[i]) && cubeTileDistMap[cubeController.Cubes[i]].Contains(t) && cube != cubeController.Cubes[i])
                        {
                            tileInOtherCube = true;
                            break;
                        }
                    }                   
                    
                    // if no update the tile accordingly
                    if (!tileInOtherCube)
                    {
                        if (t.ButtonActive)
                            t.ButtonActive = false;

                        t.ChangeTileTypeOrHeight(TileType.Empty, 0);
                    }
                }
            }

            // update new tiles, we want to do this second in case the cube has moved away but the
            // tile change wasn't updated
            for (int i = 0; i < nTiles.Count; i++)
            {
                if (nTiles[i].IsGreenPath)
                {                    
                    // the requirement for something to stop being green is if anything touches a tile.
                    // This includes a parent button, or the camera angle changing, if there is no parent button
                    // then we need to make sure the parent button hasn't been pressed

                    if (nTiles[i].ParentButtonActive && nTiles[i].ParentButtonType != TileType.Empty)
                    {
                        nTiles[i].IsGreenPath = false;
                        nTiles[i].ChangeTileTypeOrHeight(nTiles[i].ParentButtonType, nTiles[i].ParentButtonY);

                        // remove all tiles
                        for (int j = 0; j < CubeController.Instance.GreenPathTiles.Count; j++)
                        {
                            CubeController.Instance.GreenPathTiles[j].IsGreenPath = false;
                        }
                        CubeController.Instance.GreenPathTiles.Clear();
                        CubeController.Instance.GreenPathCount = 5;
                    }
                    else if (!nTiles[i].ParentButtonActive && nTiles[i].TileDirectionTypes[(int)CameraController.Instance.CamDirection] != TileType.Empty &&
                        nTiles[i].TileDirectionTypes[(int)CameraController.Instance.CamDirection] != TileType.Hidden)
                    {
                        SetTileValues(nTiles[i], (int)CameraController.Instance.CamDirection);

                        // remove all tiles
                        for (int j = 0; j < CubeController.Instance.GreenPathTiles.Count; j++)
                        {
                            CubeController.Instance.GreenPathTiles[j].IsGreenPath = false;
                        }
                        CubeController.Instance.GreenPathTiles.Clear();
                        CubeController.Instance.GreenPathCount = 5;
                    } 

                }
                else if (nTiles[i].ParentButtonActive)
                {                   
                    nTiles[i].ChangeTileTypeOrHeight(nTiles[i].ParentButtonType, nTiles[i].ParentButtonY);
                }
                else
                {
                    SetTileValues(nTiles[i], (int)CameraController.Instance.CamDirection);
                }
            }
            
            // The caller's list is stored by reference, so later changes to nTiles change this
            // cube's entry.
            cubeTileDistMap[cube] = nTiles;
            CheckingTiles = false;
        }
        else
        {
            // cube hasn't differed, first instance (ie, cube was just spawned)
            cubeTileDistMap.Add(cube, nTiles);

            for (int i = 0; i < nTiles.Count; i++)
            {
                if (nTiles[i].ParentButtonActive)
                {                    
                    nTiles[i].ChangeTileTypeOrHeight(nTiles[i].ParentButtonType, nTiles[i].ParentButtonY);
                }
                else if (cube.CubeType != CubeType.Green && !nTiles[i].IsGreenPath)
                {
                    SetTileValues(nTiles[i], (int)CameraController.Instance.CamDirection);
                }                    
            }

            CheckingTiles = false;
        }
    }

   

    private void SetTileValues(Tile tile, int directionIndex)
    {
        tile.ChangeTileTypeOrHeight(tile.TileDirectionTypes[directionIndex], tile.TileDirectionY[directionIndex]);
    }


    // called when cube is killed
    public void OnCubeKilled(Cube cube)
    {
        // when the cube is killed update the tiles accordingly
        if (cubeTileDistMap.ContainsKey(cube))
        {
            List<Tile> ts = cubeTileDistMap[cube];

            bool tileInOtherCube = false;

            // for each tiles this cube was touching, check if it belong to another cube
            // if not, we need to remove these tiles as the level will no-longer be reached.
            // also undo any button things that may have been done from stepping on them.
            foreach (Tile t in ts)
            {
                tileInOtherCube = false;

                // if old tile no longer exists in new tile check if the tile belongs to another cube as well
                for (int i = 0; i < cubeController.Cubes.Count; i++)
                {
                    // A cube with no entry (not yet arrived, or already taken away) holds no tiles.
                    if (cubeTileDistMap.ContainsKey(cubeController.Cubes[i]) && cubeTileDistMap[cubeController.Cubes[i]].Contains(t) && cube != cubeController.Cubes[i])
                    {
                        tileInOtherCube = true;
                        break;
                    }
                }
                // if no update the tile accordingly
                if (!tileInOtherCube)
                {
                    t.ChangeTileTypeOrHeight(TileType.Empty, 0);
                }
                else if (t.IsGreenPath)
                {
                    // know that we know this tile belongs to another cube we need to check if this tile is a green path, if so we 
                    // want to remove it

                    t.IsGreenPath = false;
                    // The tile is still in another cube's range, so it returns to its camera-view
                    // type instead of being hidden.
                    CubeController.Instance.GreenPathTiles.Remove(t);
                    SetTileValues(t, (int)CameraController.Instance.CamDirection);
                }
            }        
        }

        // remove cube from map
        cubeTileDistMap.Remove(cube);
    }

    // Called when we need to kill all the cubes
    public void OnAllCubesKilled(List<Cube> cubes)
    {
        // Cubes of type None are skipped, here and in the removal below. ts can hold the same tile
        // more than once when ranges overlap.
        List<Tile> ts = new List<Tile>();

        for (int i = 0; i < cubes.Count; i++)
        {
            if (cubes[i].CubeType != CubeType.None)
            {
                ts.AddRange(cubeTileDistMap[cubes[i]]);
            }
        }

        foreach (Tile t in ts)
        {
            bool tileInOtherCube = false;

            // Only CurrentCube's range keeps tiles shown, so CurrentCube must have an entry in the
            // map.
            if (cubeTileDistMap[CubeController.Instance.CurrentCube].Contains(t))
            {
                tileInOtherCube = true;
            }

            // if no update the tile accordingly
            if (!tileInOtherCube)
            {
                t.ChangeTileTypeOrHeight(TileType.Empty, 0);
            }
            else if (t.IsGreenPath)
            {
                // know that we know this tile belongs to another cube we need to check if this tile is a green path, if so we 
                // want to remove it

                t.IsGreenPath = false;
                CubeController.Instance.GreenPathTiles.Remove(t);
                SetTileValues(t, (int)CameraController.Instance.CamDirection);
            }
        }

        // Entries are removed only after the loop above, because that loop still reads
        // CurrentCube's entry, and CurrentCube may be in cubes.
        for (int i = 0; i < cubes.Count; i++)
        {
            if (cubes[i].CubeType != CubeType.None)
            {
                cubeTileDistMap.Remove(cubes[i]);
            }
        }

        CubeController.Instance.GreenPathTiles.Clear();
        CubeController.Instance.GreenPathCount = 5;
    }

    // small fix to stop animator from looping between moving and idle. 
    IEnumerator ResetCubeMoving(Cube cube)
    {
        // If PerformingSeperateAction is still true after the wait, Moving is left set.
        yield return new WaitForSeconds(0.08f);

        if (!cube.PerformingSeperateAction)
        {
            cube.Moving = false;
        }
    }

    // Called when the camera changes directions, we use this to re-update tile types and heights
    public void OnCameraChangedDirection(List<Cube> cubes, Direction camDirection)
    {
        int direction = (int)camDirection;

        // as it stands the tile types and their correct heights are set per camera view.  if the camera view changes we need to update
        // these tiles accordingly.
        for (int i = 0; i < cubes.Count; i++)
        {
            if (cubeTileDistMap.ContainsKey(cubes[i]))
            {
                for (int j = 0; j < cubeTileDistMap[cubes[i]].Count; j++)
                {
                    if (cubeTileDistMap[cubes[i]][j].IsGreenPath)
                    {
                        // When falseTrigger is set, a camera turn keeps the green path and only
                        // refreshes the tile. Otherwise the turn ends the whole path.
                        if (CameraController.Instance.falseTrigger)
                        {
                            if (cubeTileDistMap[cubes[i]][j].ParentButtonActive && cubeTileDistMap[cubes[i]][j].ParentButtonType != TileType.Empty)
                            {
                                cubeTileDistMap[cubes[i]][j].ChangeTileTypeOrHeight(cubeTileDistMap[cubes[i]][j].ParentButtonType, cubeTileDistMap[cubes[i]][j].ParentButtonY);
                            }
                            else if (!cubeTileDistMap[cubes[i]][j].ParentButtonActive && cubeTileDistMap[cubes[i]][j].TileDirectionTypes[direction] != TileType.Empty &&
                                cubeTileDistMap[cubes[i]][j].TileDirectionTypes[direction] != TileType.Hidden)
                            {
                                SetTileValues(cubeTileDistMap[cubes[i]][j], direction);
                            }
                        }
                        else
                        {
                            cubeTileDistMap[cubes[i]][j].IsGreenPath = false;
                            CubeController.Instance.GreenPathTiles.Clear();
                            CubeController.Instance.GreenPathCount = 5;
                            SetTileValues(cubeTileDistMap[cubes[i]][j], direction);
                        }
                    }
                    else if (cubeTileDistMap[cubes[i]][j].ParentButtonActive)
                    {
                        cubeTileDistMap[cubes[i]][j].ChangeTileTypeOrHeight(cubeTileDistMap[cubes[i]][j].ParentButtonType, cubeTileDistMap[cubes[i]][j].ParentButtonY);
                    }
                    else
                    {
                        SetTileValues(cubeTileDistMap[cubes[i]][j], direction);
                    }                    
                }                
            }          
        }
    }

    void CheckIfCubeNeedsToDie() // incase dest collapses but the cube isn't dead
    {
        for (int i = 0; i < cubeController.Cubes.Count; i++)
        {
            if (cubeController.Cubes[i].CurrTile.VisibleType == TileType.Empty)
            {
            }
        }
    }

    /// <summary>
    /// True when the range of any cube in Cubes holds the tile. A cube with no entry in the map
    /// holds no tiles.
    /// </summary>
    public bool IsTileInMap(Tile tile)
    {
        for (int i = 0; i < cubeController.Cubes.Count; i++)
        {
            if (cubeTileDistMap.ContainsKey(cubeController.Cubes[i]) && cubeTileDistMap[cubeController.Cubes[i]].Contains(tile))
                return true;
        }

        return false;
    }

    // don't need an unload here because the only cube to be unloaded will be the black cube which doesn't change the tile in anyway

    public void ExchangeNeighboursForSwap(Cube currCube, Cube swapCube)
    {
        // Only the range lists are exchanged. No tile's type or height changes.
        List<Tile> storedTile = cubeTileDistMap[currCube];
        cubeTileDistMap[currCube] = cubeTileDistMap[swapCube];
        cubeTileDistMap[swapCube] = storedTile;
        
    }

    // used to obtain a valid tile to spawn enemies on
    public Tile GetEnemySpawnTile(Cube cube)
    {
        Tile returnTile = null;
        int randomIndex = 0;
        // Draws until it finds a tile with no cubes on it, no installed object and a type other
        // than Empty. With no such tile in the range, or an empty range, it returns null.
        Predicate<Tile> isFree = t => t.InstalledCubes.Count == 0 && t.InstalledObject == null && t.VisibleType != TileType.Empty;
        if (!cubeTileDistMap[cube].Exists(isFree))
            return null;
        while (returnTile == null)
        {
            randomIndex = UnityEngine.Random.Range(0, cubeTileDistMap[cube].Count);
            if (isFree(cubeTileDistMap[cube][randomIndex]))
            {
                returnTile = cubeTileDistMap[cube][randomIndex];
            }
        }
        return returnTile;
    }

    /// <summary>
    /// Returns each tile once even when cube ranges overlap. Null cubes and null tiles are skipped,
    /// but a non-null cube must be a key in the map.
    /// </summary>
    public List<Tile> GetAllTiles()
    {       
        List<Tile> tiles = new List<Tile>();
        
        List<Cube> cubes = cubeController.Cubes;

        foreach (Cube cube in cubes)
        {
            if (cube == null)
                continue;

            foreach (Tile tile in cubeTileDistMap[cube])
            {
                if (tile == null)
                    continue;

                if (!tiles.Contains(tile))
                {
                    tiles.Add(tile);
                }
            }
        }

        return tiles;
    }

    // Observer
    public void RegisterPlayerMovedCallback(Action callback)
    {
        cbPlayerMoved += callback;
    }

    public void UnregisterPlayerMovedCallback(Action callback)
    {
        cbPlayerMoved -= callback;
    }
}
