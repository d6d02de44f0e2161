/*
 * Counts completed relics in each numbered zone and, once a zone reaches its required count, moves
 * play on to the next zone. OnRelicCompleted adds a completion and, when the count equals the
 * zone's requirement, shows the next zone's installed objects, hides those two or more zones back,
 * locks cube movement and starts PulseTimer to return the White cube to the next zone's entry
 * position. SavedRelicProgress counts relics restored from saved progress without running that
 * check. Zone 100 ends the game through EndController instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZoneController : MonoBehaviour {

    public static ZoneController Instance { get; protected set; }

    public Dictionary<int, Vector3> returnTilePositions;

    Dictionary<int, int> zoneCompletionMap;
	// number of relics required to advance to next level
    Dictionary<int, int> zoneRelicsRequired;
    ParticleController particleController;
    public bool LevelTransition { get; protected set; }

    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- ZoneController -- You cannot have two of these");
            return;
        }

        Instance = this;

        zoneCompletionMap = new Dictionary<int, int>();
        zoneRelicsRequired = new Dictionary<int, int>();

        // Relics needed per zone: zone 1 needs 1, zone 3 needs 2, zone 5 needs 3, and zones 7 to
        // 16 and 100 need 4. ZoneCompleted indexes this map directly, so a completion in an
        // unlisted zone throws KeyNotFoundException.
        zoneRelicsRequired.Add(1, 1);
        zoneRelicsRequired.Add(3, 2);
        zoneRelicsRequired.Add(5, 3);

        zoneRelicsRequired.Add(7, 4);
        zoneRelicsRequired.Add(8, 4);
        zoneRelicsRequired.Add(9, 4);
        zoneRelicsRequired.Add(10, 4);
        zoneRelicsRequired.Add(11, 4);
        zoneRelicsRequired.Add(12, 4);
        zoneRelicsRequired.Add(13, 4);
        zoneRelicsRequired.Add(14, 4);
        zoneRelicsRequired.Add(15, 4);
        zoneRelicsRequired.Add(16, 4);

        zoneRelicsRequired.Add(100, 4);

        // Entry position per zone; 99 and 100 share one position, and completing zone 16 sends the
        // cube to 99.
        returnTilePositions = new Dictionary<int, Vector3>();
        returnTilePositions.Add(0, new Vector3(199, 0, 15));
        returnTilePositions.Add(1, new Vector3(202, 0, 57));
        returnTilePositions.Add(2, new Vector3(202, 0, 79));
        returnTilePositions.Add(3, new Vector3(202, 0, 122));
        returnTilePositions.Add(4, new Vector3(202, 0, 132));
        returnTilePositions.Add(5, new Vector3(202, 0, 167));
        returnTilePositions.Add(6, new Vector3(202, 0, 201));
        returnTilePositions.Add(7, new Vector3(202, 0, 230));
        returnTilePositions.Add(8, new Vector3(202, 0, 247));
        returnTilePositions.Add(9, new Vector3(202, 0, 274));
        returnTilePositions.Add(10, new Vector3(202, 0, 295));
        returnTilePositions.Add(11, new Vector3(202, 0, 371));
        returnTilePositions.Add(12, new Vector3(202, 0, 395));
        returnTilePositions.Add(13, new Vector3(202, 0, 447));
        returnTilePositions.Add(14, new Vector3(202, 0, 556));
        returnTilePositions.Add(15, new Vector3(202, 0, 590));
        returnTilePositions.Add(16, new Vector3(202, 0, 659));
        returnTilePositions.Add(99, new Vector3(202, 0, 696));
        returnTilePositions.Add(100, new Vector3(202, 0, 696));


    }

    void Start()
    {
        particleController = FindObjectOfType<ParticleController>();
    }

    /// <summary>
    /// When a cube stops on a tile of another zone, its zone is updated and saved under
    /// "Current_Zone".
    /// </summary>
    public void OnCubeReachedDestination(Cube cube, List<Tile> tiles)
    {
        particleController.OnCubeReachedDestination(cube);

        if (cube.CurrTile.ZoneIndex != cube.ZoneIndex)
        {
            cube.ZoneIndex = cube.CurrTile.ZoneIndex;
            Prefs.SetInt("Current_Zone", cube.ZoneIndex);
        }
    }

    public void OnRelicCompleted(int relicZone)
    {
        if (zoneCompletionMap.ContainsKey(relicZone) == false)
        {
            zoneCompletionMap.Add(relicZone, 0);
        }

        // Example: zone 3 needs 2; the first completion leaves a count of 1, the second makes 2 ==
        // 2 and runs the transition toward zone 4 at (202, 0, 132). The check is equality, so
        // another completion in that zone does not run it again.
        zoneCompletionMap[relicZone]++;
        if (ZoneCompleted(relicZone))
        {

            if (relicZone == 100)
            {
                EndController.Instance.OnFinalLevelCompleted();
                return;
            }

            // Stays true until PulseTimer finishes.
            LevelTransition = true;

            //Activate next relic objects
            ActivateNextRelics(relicZone);

            PersoClient.Instance.OnLevelFinished();
            CubeController.Instance.CurrentCube.CanMove = false;

            // The cube sent back is the first White cube in CubeController.Instance.Cubes.
            Cube cube = null;

            // index for CubeController.Instance.Cubes
            for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
            {
                if (CubeController.Instance.Cubes[i].CubeType == CubeType.White)
                {
                    cube = CubeController.Instance.Cubes[i];
                    break;
                }
            }

            if (relicZone == 100)
            {
                return;
            }

            if (relicZone == 16)
            {
                Vector3 v = new Vector3(returnTilePositions[99].x, 0, returnTilePositions[99].z);
                StartCoroutine(PulseTimer(cube, 99, v));
            }
            else
            {
                Vector3 v = new Vector3(returnTilePositions[relicZone + 1].x, 0, returnTilePositions[relicZone + 1].z);
                StartCoroutine(PulseTimer(cube, relicZone + 1, v));
            }
        }
    }

    /// <summary>
    /// Only increments and never checks for completion, so saved relics count toward a zone's
    /// requirement without starting a transition.
    /// </summary>
    public void SavedRelicProgress(int relicZone)
    {
        if (zoneCompletionMap.ContainsKey(relicZone) == false)
        {
            zoneCompletionMap.Add(relicZone, 0);
        }

        zoneCompletionMap[relicZone]++;
    }

    IEnumerator PulseTimer(Cube cube, int nextZone, Vector3 newPos)
    {
        yield return new WaitForSeconds(1);
        CubeReturn.Instance.ReturnCube(cube, newPos, true);
        yield return null;
        // After one frame, keeps movement locked every frame until the returned cube's scale x is
        // back at 1 and only one cube remains.
        while (CubeVisualsController.Instance.cubeMap[cube].transform.localScale.x != 1 || CubeController.Instance.Cubes.Count > 1)
        {
            CubeController.Instance.CurrentCube.CanMove = false;
            yield return null;
        }
        CubeController.Instance.CurrentCube.CanMove = false;
        CubePulse.Instance.Pulse((int)cube.X - 1, (int)cube.Z, 3, 8);
        yield return new WaitForSeconds(1);
        LevelTransition = false;
    }

    bool ZoneCompleted(int relicZone)
    {
        return zoneRelicsRequired[relicZone] == zoneCompletionMap[relicZone];
    }

    /// <summary>
    /// Example for zone 5: zone 6 objects are activated, objects in zones 3 and below are
    /// deactivated, and zones 4 and 5 are left as they are.
    /// </summary>
    void ActivateNextRelics(int zone)
    {
        for (int i = 0; i < LevelController.Instance.Level.installedObjects.Count; i++)
        {
            if (LevelController.Instance.Level.installedObjects[i].ZoneIndex == zone + 1)
            {

                VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.installedObjects[i]].SetActive(true);

            }
            else if (LevelController.Instance.Level.installedObjects[i].ZoneIndex < (zone - 1))
            {
                // Unity's == treats a destroyed GameObject as null, so objects destroyed when
                // deleted are skipped here.
                if (VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.installedObjects[i]] == null)
                {
                    continue;
                }
                VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.installedObjects[i]].SetActive(false);
            }
        }
    }

}
