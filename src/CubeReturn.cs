using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shrinks a cube away, regrows it on a spawn tile, and records the zone it lands in.
/// </summary>
public class CubeReturn : MonoBehaviour
{
    #region Variables
    [SerializeField] Image fadePanel;

    // Other variables.
    Vector3 pos;

    /// <summary>
    /// While false, ReturnCube calls are ignored.
    /// </summary>
    public bool canReturn = true;
    #endregion

    #region Public Properties
    /// <summary> Gives the ability to call this script from any other without needing a direct reference. </summary>
    public static CubeReturn Instance { get; protected set; }
    #endregion

    #region Partial Methods
    /// <summary> Called when the script is enabled. </summary>
    private void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- CubeReturn -- You cannot have two of these");
            return;
        }

        Instance = this;
    }
    #endregion

    #region Public Methods
    /// <summary> Calls on the cube being returned. </summary>
    public void ReturnCube(Cube cube, Vector3 newPos, bool destroyCubes)
    {
        if (!canReturn) return;
        // newPos is truncated to int to find the destination tile.
        StartCoroutine(FirstMove(cube, LevelController.Instance.Level.GetTileAt((int)newPos.x, (int)newPos.z), destroyCubes));
    }
    #endregion

    #region Co-Routines
    /// <summary> Moves the cube to a desired spot. </summary>
    IEnumerator FirstMove(Cube cube, Tile destTile, bool destroyCubes)
    {
        cube.Teleporting = true;
        cube.usePulse = false;
        cube.PerformingSeperateAction = true;

        Vector3 scale = Vector3.one;

        AudioController.Instance.PlayInClip(cube);
        // Shrinks at 10 per second across the diagonal of one, about 0.17 s.
        while (scale.x != 0.0f)
        {
            scale = Vector3.MoveTowards(scale, Vector3.zero, 10.0f * Time.deltaTime);

            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

            yield return null;
        }

        // If its the red cube set the respawn tile to the destTile
        if (cube.CubeType == CubeType.Red)
        {
            CubeDeath.Instance.RespawnTile = destTile;
        }

        // The cube is first placed above any cube already on the destination. The follow loop then
        // keeps it at that height over the tile object.
        CubeVisualsController.Instance.SetCubeVisualPosition(cube, new Vector3(destTile.X, CubeNeighbours.Instance.GetAbsoluteSpawnHeight(destTile), destTile.Z));
        scale = Vector3.zero;
        pos = new Vector3(destTile.X, CubeNeighbours.Instance.GetAbsoluteSpawnHeight(destTile) - destTile.VisibleY, destTile.Z);
        IEnumerator followTile = CubeVisualPosition(cube, pos);
        StartCoroutine(followTile);

        cube.DestTile = destTile;

        yield return new WaitForSeconds(1.0f);

        AudioController.Instance.PlayOutClip(cube);
        // Only scale grows here. The height is left to CubeVisualPosition until followTile is
        // stopped.
        while (scale.x != 1.0f)
        {
            scale = Vector3.MoveTowards(scale, Vector3.one, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);
            yield return null;
        }
        StopCoroutine(followTile);

        if (destroyCubes)
        {
            // Other cubes are removed half a second after the cube has fully reappeared.
            yield return new WaitForSeconds(0.5f);
            CubeDeath.Instance.KillAllSecondaryCubes(CubeController.Instance.CurrentCube);
        }

        cube.Moving = false;
        
        // CubePulse reads this key to limit which zones it ripples.
        Prefs.SetInt("Current_Zone", cube.CurrTile.ZoneIndex);
        cube.PerformingSeperateAction = false;
        cube.Teleporting = false;
        cube.CanMove = true;

        Introduction.Instance.AllowCubeMovement = true;
    }

    /// <summary> pos.y is the cube's height over the tile's surface; each return follows with its own. </summary>
    IEnumerator CubeVisualPosition(Cube cube, Vector3 pos)
    {
        float height = pos.y;
        while (true)
        {
            // A missing tile object puts the cube at -0.5.
            if (VisualsController.Instance.tileGameObjectMap[cube.DestTile] == null)
            {
                pos.y = -0.5f;
            }
            else
            {
                pos.y = VisualsController.Instance.tileGameObjectMap[cube.DestTile].transform.position.y + height;
            }

            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            yield return null;
        }
    }
    #endregion
}
