/*
 * Sends an expanding square ring of tile changes outward from a point, one ring every 0.02 s, and
 * reverts each ring's tiles a few seconds later. Pulse builds x and z lists for the ring's border
 * cells. StartPulse changes the qualifying tiles and calls Pulse again with a ring one cell wider
 * on each side. RevertTiles later empties the changed tiles that are not in the map. The ringCount
 * field counts rings across these calls and ends the chain at 50.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubePulse : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Shared by every chain of pulses and reset to 0 only when it reaches 50.
    /// </summary>
    int ringCount;
    #endregion

    #region Public Properties
    /// <summary> Gives the ability to call this script from any other without needing a direct reference. </summary>
    public static CubePulse Instance { get; protected set; }
    #endregion

    #region Private Properties
    Level level { get { return LevelController.Instance.Level; } }
    #endregion

    #region Partial Methods
    /// <summary> Called when the script is enabled. </summary>
    private void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- CubePulse -- You cannot have two of these");
            return;
        }

        Instance = this;
    }
    #endregion

    #region Public Methods
    public void Pulse(int x, int z, int edge, int ring)
    {
        // Stops the chain after 50 rings, clearing the current cube's Moving flag and resetting
        // the counter for the next pulse.
        if (ringCount == 50)
        {
            CubeController.Instance.CurrentCube.Moving = false;
            ringCount = 0;
            return;
        }

        ringCount++;
        List<int> xValues = new List<int>();
        List<int> zValues = new List<int>();

        // These loops list the border of an edge-by-edge square with its corner at (x,z): two full
        // rows plus edge-2 cells on each side column, 4*edge-4 cells in all. Edge 3 gives 8 cells
        // and the next ring, edge 5, gives 16, matching ring+8.
        for (int i = 0; i < edge; i++)
        {
            xValues.Add(x + i);
            zValues.Add(z);
        }
        for (int i = 0; i < edge; i++)
        {
            xValues.Add(x + i);
            zValues.Add(z + edge - 1);
        }
        for (int i = 0; i < edge - 2; i++)
        {
            xValues.Add(x);
            zValues.Add(z + i + 1);

            xValues.Add(x + edge - 1);
            zValues.Add(z + i + 1);
        }

        StartCoroutine(StartPulse(xValues, zValues, edge, ring));
    }
    #endregion

    #region Co-Routines
    /// <summary> Starts the pulse in the specified location. </summary>
    IEnumerator StartPulse(List<int> xValues, List<int> zValues, int edge, int ring)
    {
        CubeController.Instance.CurrentCube.CanMove = false;
        List<Tile> tiles = new List<Tile>();

        // ring must not exceed the list length, 4*edge-4, or xValues[i] is read out of range.
        for (int i = 0; i < ring; i++)
        {
            // A tile is changed and added once, and only when no cube stands on it.
            if (!CubeController.Instance.Cubes.Exists(c => c.X == xValues[i] && c.Z == zValues[i]))
            {
                if (level.GetTileAt(xValues[i], zValues[i]) != null)
                {
                    Tile tile = level.GetTileAt(xValues[i], zValues[i]);
                    // Tiles with ZoneIndex 99 or 100, or outside the current zone and the one
                    // after it, are left unchanged.
                    if (tile.ZoneIndex == 99 || tile.ZoneIndex == 100 || tile.ZoneIndex > Prefs.GetInt("Current_Zone") + 1 || tile.ZoneIndex < Prefs.GetInt("Current_Zone")) continue;

                    if (tile.ParentButtonActive)
                    {
                        tile.ChangeTileTypeOrHeight(tile.ParentButtonType, tile.ParentButtonY);
                    }
                    else
                    {
                        tile.ChangeTileTypeOrHeight(tile.TileDirectionTypes[(int)CameraController.Instance.CamDirection], tile.TileDirectionY[(int)CameraController.Instance.CamDirection]);
                    }

                    tiles.Add(tile);
                }
            }
        }
        StartCoroutine(RevertTiles(tiles));

        yield return new WaitForSeconds(0.02f);
        // The first entry is the ring's corner (x,z), so the next ring starts one cell lower in
        // both x and z.
        Pulse(xValues[0] - 1, zValues[0] - 1, edge + 2, ring + 8);
    }

    /// <summary> Reverts back the tiles. </summary>
    IEnumerator RevertTiles(List<Tile> tiles)
    {
        yield return new WaitForSeconds(1.0f);
        CubeController.Instance.CurrentCube.CanMove = true;

        yield return new WaitForSeconds(2.0f);
        for (int i = 0; i < tiles.Count; i++)
        {
            if (!TileDistanceController.Instance.IsTileInMap(tiles[i]))
            {
                tiles[i].ChangeTileTypeOrHeight(TileType.Empty, tiles[i].VisibleY);
            }
        }
    }
    #endregion
}
