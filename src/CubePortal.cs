/*
 * Moves a cube through a teleport pair: it slides onto the pad, sinks while shrinking to nothing,
 * reappears under the linked tile and grows back to full size. OnCubePlaced starts the trip when
 * the tile colour allows it. FirstMove runs the entry, then starts CubeVisualPosition and
 * SecondMove together. The pos field and followTile flag are shared by these three coroutines: the
 * follower keeps the hidden cube at the exit tile's height until SecondMove clears followTile. The
 * cubePlacedOnPortal flag carries from OnCubePlaced to the end of SecondMove to decide an
 * automatic control swap, and PushCubeUp lifts any cube already stacked on the exit tile by one
 * unit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CubePortal : MonoBehaviour
{
    #region Variables
    [SerializeField] Image fadePanel;

    // Other variables.
    Vector3 pos;
    bool followTile;
    /// <summary>
    /// Only set by OnCubePlaced, so a teleport started directly through MoveIntoTeleport never
    /// triggers the auto swap.
    /// </summary>
    bool cubePlacedOnPortal;
    #endregion

    #region Public Properties
    /// <summary> Gives the ability to call this script from any other without needing a direct reference. </summary>
    public static CubePortal Instance { get; protected set; }
    #endregion

    #region Partial Methods
    /// <summary> Called when the script is enabled. </summary>
    private void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- CubeTeleport -- You cannot have two of these");
            return;
        }

        Instance = this;
    }
    #endregion

    #region Public Methods
    /// <summary> Called on the first move of the cube. </summary>
    public void MoveIntoTeleport(Cube cube, Tile destTile)
    {
        StartCoroutine(FirstMove(cube, destTile));
    }
    #endregion

    #region Co-Routines
    /// <summary> Moves the cube to the teleport pad. </summary>
    IEnumerator FirstMove(Cube cube, Tile destTile)
    {
        cube.usePulse = false;
        CubeController.Instance.CurrentCube.Moving = true;
        cube.PerformingSeperateAction = true;

        pos = new Vector3(cube.X, cube.GetCurrentY(), cube.Z);
        Vector3 scale = Vector3.one;

        // Horizontal slide at 6 units/s that keeps the starting height; for example, one tile away
        // takes about 0.17 s.
        while (pos.x != destTile.X || pos.z != destTile.Z)
        {
            pos = Vector3.MoveTowards(pos, new Vector3(destTile.X, pos.y, destTile.Z), 6.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            yield return null;
        }

        float yPos = destTile.VisibleY + 0.5f;

        AudioController.Instance.PlayInClip(cube);
        while (pos.y != yPos)
        {
            pos = Vector3.MoveTowards(pos, new Vector3(pos.x, yPos, pos.z), 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            yield return null;
        }

        // The sink from VisibleY+0.5 to VisibleY-0.5 and the shrink from 1 to 0 each cover one
        // unit at 10 units/s, so they finish together after 0.1 s.
        yPos = destTile.VisibleY - 0.5f;
        while (pos.y != yPos)
        {
            pos = Vector3.MoveTowards(pos, new Vector3(pos.x, yPos, pos.z), 10.0f * Time.deltaTime);
            scale = Vector3.MoveTowards(scale, Vector3.zero, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);
            yield return null;
        }

        followTile = true;
        // The follower runs up to its first yield before SecondMove starts; on later frames it
        // reads cube.DestTile, which SecondMove has set to the exit tile.
        StartCoroutine(CubeVisualPosition(cube));
        StartCoroutine(SecondMove(cube, destTile.LinkedTeleportTile));
    }

    /// <summary> Updates the cube visual height. </summary>
    IEnumerator CubeVisualPosition(Cube cube)
    {
        while (followTile)
        {
            if (VisualsController.Instance.tileGameObjectMap[cube.DestTile] == null)
            {
                pos.y = -0.5f;
            }
            else
            {
                pos.y = VisualsController.Instance.tileGameObjectMap[cube.DestTile].transform.position.y - 0.5f;
            }

            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            yield return null;
        }
    }

    /// <summary> Moves the cube to the destination tile. </summary>
    IEnumerator SecondMove(Cube cube, Tile destTile)
    {
        CubeVisualsController.Instance.SetCubeVisualPosition(cube, new Vector3(destTile.X, destTile.TileDirectionY[(int)CameraController.Instance.CamDirection] - 1.0f, destTile.Z));
        Vector3 scale = Vector3.zero;
        pos = new Vector3(destTile.X, -1.0f, destTile.Z);
        // Setting DestTile here makes the follower track the exit tile's object during the 1 s
        // wait.
        cube.DestTile = destTile;

        CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

        yield return new WaitForSeconds(1.0f);

        AudioController.Instance.PlayOutClip(cube);
        //  Pushes any cube on top of the teleported cube.
        if (CubeNeighbours.Instance.GetCubeAbove(destTile, destTile.VisibleY))
        {
            // Every other cube on the exit tile's X and Z is pushed, not just the one directly
            // above.
            for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
            {
                if (CubeController.Instance.Cubes[i].X == destTile.X && CubeController.Instance.Cubes[i].Z == destTile.Z && CubeController.Instance.Cubes[i] != cube)
                {
                    PushCubeUp(CubeController.Instance.Cubes[i], destTile);
                }
            }
        }

        followTile = false;
        // The loop ends when scale reaches 1, which at 8 units/s takes 0.125 s, so the height
        // moves at most 1.25 units toward its target.
        while (scale.x != 1.0f)
        {
            pos = Vector3.MoveTowards(pos, new Vector3(pos.x, destTile.TileDirectionY[(int)CameraController.Instance.CamDirection] + 0.5f, pos.z), 10.0f * Time.deltaTime);
            scale = Vector3.MoveTowards(scale, Vector3.one, 8.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);
            yield return null;
        }

        CubeController.Instance.CurrentCube.Moving = false;
        cube.Moving = false;
        cube.PerformingSeperateAction = false;
        cube.CanMove = true;

        // The swap happens only for trips started by a placement, and the flag is cleared either
        // way.
        if (CubeActivation.Instance.autoSwap && cubePlacedOnPortal)
        {
            CubeController.Instance.SwitchCubeControl();
        }
        cubePlacedOnPortal = false;
    }
    #endregion

    #region Teleporting
    /// <summary> Called when the cube is placed to check if its on a tele tile. </summary>
    public void OnCubePlaced(Cube cube)
    {
        Tile tile = LevelController.Instance.Level.GetTileAt((int)cube.X, (int)cube.Z);
        // Trips start only from a Teleport tile whose colour matches the cube, or from a Red or
        // Orange tile, which accepts any cube.
        if (tile.VisibleType == TileType.Teleport)
        {
            if (cube.CubeType == tile.TileColor || tile.TileColor == CubeType.Red || tile.TileColor == CubeType.Orange)
            {
                cube.usePulse = false;
                cubePlacedOnPortal = true;
                MoveIntoTeleport(cube, tile);
            }
        }
    }

    /// <summary> Pushes up any cube behind the tile. </summary>
    public void PushCubeUp(Cube cube, Tile tile)
    {
        cube.PerformingSeperateAction = true;
        cube.Moving = true;
        // FollowCube is turned off for the lift and turned back on at the end of PushUp.
        cube.FollowCube = false;
        StartCoroutine(PushUp(cube, tile));
    }
    #endregion

    // CO-ROUTINES //
    #region Co-Routines
    /// <summary> Moves the cube up. </summary>
    IEnumerator PushUp(Cube cube, Tile tile)
    {
        Vector3 pos = new Vector3(cube.X, CubeVisualsController.Instance.cubeMap[cube].transform.position.y, cube.Z);
        Vector3 newPos = pos;
        newPos.y += 1.0f;

        // One unit at 10 units/s takes about 0.1 s, and the 0.2 s pause then follows before the
        // cube can move.
        while (pos != newPos)
        {
            pos = Vector3.MoveTowards(pos, newPos, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
        cube.DestTile = tile;
        cube.PerformingSeperateAction = false;
        cube.CanMove = true;
        cube.Moving = false;
        cube.FollowCube = true;
    }
    #endregion
}
