/*
 * Animates a cube's visual height up or down by a whole step when the tile under it changes
 * height, then gives control back. TileHeightChanged picks MoveUp when the cube's visual y is
 * below the tile's VisibleY and MoveDown otherwise, while DropCube goes straight to MoveDown. Both
 * coroutines read the cube's current visual y from CubeVisualsController.cubeMap and step it with
 * MoveTowards. They then set DestTile and clear the cube's movement flags after a 0.2 s pause. The
 * cube's PerformingSeperateAction flag marks a running move, and MoveDown does nothing while it is
 * set.
 */
using System.Collections;
using UnityEngine;

public class CubeHeight : MonoBehaviour
{
    #region Variables
    [SerializeField] LayerMask cubeLayerMask;
    #endregion

    #region Public Properties
    /// <summary> Gives the ability to call this script from any other without needing a direct reference. </summary>
    public static CubeHeight Instance { get; protected set; }
    #endregion

    #region Private Properties
    /// <summary>
    /// Looked up through the singleton on every access, so it is null until CubeVisualsController
    /// has been enabled.
    /// </summary>
    CubeVisualsController cubeVisualsController { get { return CubeVisualsController.Instance; } }
    #endregion

    #region Partial Methods
    /// <summary> Called when the script is enabled. </summary>
    private void OnEnable()
    {
        // The first enabled instance wins; a later one logs an error and leaves Instance pointing
        // at the first.
        if (Instance != null)
        {
            Debug.LogError("-- CubeHeight -- You cannot have two of these");
            return;
        }

        Instance = this;
    }
    #endregion

    #region Public Methods
    /// <summary> Called when the cubes height has been changed. </summary>
    public void TileHeightChanged(Cube cube, Tile tile, int diff, GameObject tileGO)
    {
        // Destroyed cubes and green-path tiles are ignored, so no coroutine starts for them.
        if (cube.Destroyed || tile.IsGreenPath) return;

        if (cubeVisualsController.cubeMap[cube].transform.position.y < tile.VisibleY)
        {
            StartCoroutine(MoveUp(cube, tile, diff));
        }
        else
        {
            StartCoroutine(MoveDown(cube, tile, diff, tileGO));
        }
    }

    /// <summary> Drops the cube. </summary>
    public void DropCube(Cube cube, Tile tile, int diff, GameObject tileGO)
    {
        Debug.Log("Drop cube");
        StartCoroutine(MoveDown(cube, tile, diff, tileGO));
    }
    #endregion

    #region Co-Routines
    /// <summary> Moves the cube up from its current position. </summary>
    IEnumerator MoveUp(Cube cube, Tile tile, int diff)
    {
        cube.usePulse = false;
        // Locks the currently controlled cube, which may not be the cube being lifted, until the
        // end of the coroutine.
        CubeController.Instance.CurrentCube.CanMove = false;

        cube.PerformingSeperateAction = true;

        Vector3 pos = new Vector3(cube.X, cubeVisualsController.cubeMap[cube].transform.position.y, cube.Z);
        float yPos = pos.y + diff;

        // MoveTowards lands exactly on the target, so the exact float comparison ends; for
        // example, diff 2 at 10 units/s takes 0.2 s.
        while (pos.y != yPos)
        {
            pos = Vector3.MoveTowards(pos, new Vector3(pos.x, yPos, pos.z), 10.0f * Time.deltaTime);
            cubeVisualsController.SetCubeVisualPosition(cube, pos);
            yield return null;
        }
        cube.DestTile = tile;
        yield return new WaitForSeconds(0.2f);

        cube.PerformingSeperateAction = false;
        cube.Moving = false;
        cube.CanMove = true;
        CubeController.Instance.CurrentCube.CanMove = true;
        cube.Moving = false;
    }

    /// <summary> Moves the cube down from its current position. </summary>
    IEnumerator MoveDown(Cube cube, Tile tile, int diff, GameObject tileGO)
    {
        // A cube already in a separate action, such as a running MoveUp, skips the whole drop, and
        // nothing is queued.
        if (!cube.PerformingSeperateAction)
        {
            CubeController.Instance.CurrentCube.CanMove = false;
            cube.PerformingSeperateAction = true;

            yield return new WaitForSeconds(Timing.Instance.GetDelayForCubeDrop(cube, tileGO));

            Vector3 pos = new Vector3(cube.X, cubeVisualsController.cubeMap[cube].transform.position.y, cube.Z);
            float yPos = pos.y - diff;

            while (pos.y != yPos)
            {
                pos = Vector3.MoveTowards(pos, new Vector3(pos.x, yPos, pos.z), 10.0f * Time.deltaTime);
                cubeVisualsController.SetCubeVisualPosition(cube, pos);
                yield return null;
            }

            cube.DestTile = tile;
            yield return new WaitForSeconds(0.2f);

            cube.PerformingSeperateAction = false;
            CubeController.Instance.CurrentCube.CanMove = true;
            cube.Moving = false;
            cube.CanMove = true;
        }
    }
    #endregion
}
