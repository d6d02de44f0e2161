using UnityEngine;

/// <summary> 
/// <para> Script is responsible for accessing a cubes neighbour. </para>
/// </summary>
public class CubeNeighbours : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Used by every raycast below, so only cube colliders are hit.
    /// </summary>
    [SerializeField] LayerMask cubeLayerMask;
    #endregion

    #region Public Properties
    /// <summary> Gives the ability to call this script from any other without needing a direct reference. </summary>
    public static CubeNeighbours Instance { get; protected set; }
    #endregion

    #region Private Properties
    // Other controllers.
    CubeController cubeController { get { return CubeController.Instance; } }
    #endregion

    #region Partial Methods
    /// <summary> Called when the script is enabled. </summary>
    private void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- CubeNeighbours -- you cannot have two of these");
            return;
        }

        Instance = this;
    }
    #endregion

    #region Public Methods
    /// <summary> Gets the amount of cubes on a certain tile. </summary>
    public int GetCubeStackOnTile(Tile tile)
    {
        // Counts cubes by X and Z alone, whatever their height. Returns 0 when none stand there.
        int count = 0;
        for (int i = 0; i < cubeController.Cubes.Count; i++)
        {
            if (cubeController.Cubes[i].X == tile.X && cubeController.Cubes[i].Z == tile.Z)
            {
                count += 1;
            }
        }
        return count;
    }

    /// <summary> Gets the height of the cube below. </summary>
    public float GetCubeBelowHeight(Tile tile, float y)
    {
        float height = 0.0f;
        Ray ray = new Ray(new Vector3(tile.X, y, tile.Z), Vector3.down);
        RaycastHit rayHit;
        if (Physics.Raycast(ray, out rayHit, 5.0f, cubeLayerMask))
        {
            height = rayHit.collider.transform.position.y;
            // Gives the height above the tile's surface. A cube centred at y 2.5 on a tile with
            // VisibleY 1 gives 2. Returns 0 when no cube lies within 5 units below y.
            height = (height + 0.5f) - tile.VisibleY;
        }
        return height;
    }

    /// <summary> Gets the spawn height for the cube. </summary>
    public float GetAbsoluteSpawnHeight(Tile tile)
    {
        // Casts down from y 10 over 10 units, so only cubes above y 0 are found. The spawn goes
        // one unit above the hit cube's centre.
        Ray ray = new Ray(new Vector3(tile.X, 10.0f, tile.Z), Vector3.down);
        RaycastHit rayHit;
        if (Physics.Raycast(ray, out rayHit, 10.0f, cubeLayerMask))
        {
            return rayHit.collider.transform.position.y + 1.0f;
        }
        // With no cube on the tile, the centre sits half a unit above the tile's surface.
        return tile.VisibleY + 0.5f;
    }

    /// <summary> Checks if a tile is beside another tile. </summary>
    public bool GetCubeBeside(Tile currTile, Tile destTile, float y)
    {
        // Both ends share the same y, so the ray is horizontal. Its length of 1 reaches only a
        // cube on the next tile.
        Vector3 teleportDir = new Vector3(destTile.X, y, destTile.Z) - new Vector3(currTile.X, y, currTile.Z);
        Ray ray = new Ray(new Vector3(currTile.X, y, currTile.Z), teleportDir.normalized);

        if (Physics.Raycast(ray, 1.0f, cubeLayerMask))
        {
            return true;
        }
        return false;
    }

    /// <summary> Checks for a cube above the tile. </summary>
    public bool GetCubeAbove(Tile currTile, float y)
    {
        Ray ray = new Ray(new Vector3(currTile.X, y, currTile.Z), Vector3.up);
        if (Physics.Raycast(ray, 1.0f, cubeLayerMask))
        {
            return true;
        }
        return false;
    }
    #endregion
}
