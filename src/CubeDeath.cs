/*
 * Removes cubes from play in several ways and frees their color slots in CubeController's
 * CanUseCubeType and CubeActive arrays, indexed from Blue 0 to Red 4. Colored cubes either shrink
 * away in place through ScaleDownCube (KillAllSecondaryCubes, EnemyKilledCube) or slide onto the
 * killing tile and become a falling fake cube through KillOtherCube (KillCube, KillListOfCubes).
 * The white cube instead falls out of the world and respawns: FirstDrop chains into SecondDrop,
 * and coKillWhiteCube holds whichever of them is running, so only one white death runs at a time.
 * Cube.Destroyed keeps each path from handling the same cube twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CubeDeath : MonoBehaviour {

    public static CubeDeath Instance { get; protected set; }

    [SerializeField]
    private Image fadePanel;

    /// <summary>
    /// Starts as the saved zone's return tile. CubeDoor replaces it when the white cube passes a
    /// door, and FirstDrop recomputes it from the zone of the dying cube.
    /// </summary>
    public Tile RespawnTile { get; set; }
    /// <summary>
    /// True from the start of a white death until the cube lands again in SecondDrop.
    /// </summary>
    public bool whiteDeath = false;

    /// <summary>
    /// Non-null while FirstDrop or SecondDrop runs; KillCube and KillListOfCubes skip a new white
    /// death while it is set.
    /// </summary>
    private IEnumerator coKillWhiteCube;
    private System.Action cbColoredCubeDeath;

    // Use this for initialization
    private void OnEnable() {
        if (Instance != null) {
            Debug.LogError("-- CubeDeath -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    private void Start() {
        // Current_Zone indexes returnTilePositions, and x and z are truncated to ints to find the
        // tile.
        Vector3 respawnPosition = ZoneController.Instance.returnTilePositions[Prefs.GetInt("Current_Zone")];
        RespawnTile = LevelController.Instance.Level.GetTileAt((int)respawnPosition.x, (int)respawnPosition.z);
    }

    public void KillAllSecondaryCubes(Cube cube) {
        List<Cube> cubes = CubeController.Instance.Cubes;
        List<Cube> killed = new List<Cube>();

        // Control passes to the white cube before anything is destroyed, so the controlled cube is
        // not one of those removed.
        if (cube == CubeController.Instance.CurrentCube) {
            if (cube.CubeType != CubeType.White) {
                CubeController.Instance.SwitchToWhite();
            }
        }

        for (int i = 0; i < cubes.Count; i++) {
            if (cubes[i].CubeType != CubeType.White) {

                // Destroyed keeps a cube already dying by another path from being counted twice.
                if (!cubes[i].Destroyed) {
                    cubes[i].Destroyed = true;
                    killed.Add(cubes[i]);

                    StartCoroutine(ScaleDownCube(cubes[i]));

                    cubes[i].CurrTile.UnAssignCube(cubes[i]);

                    PersoClient.Instance.OnCubeDeath();

                    switch (cubes[i].CubeType) {
                        case CubeType.Blue: CubeController.Instance.CanUseCubeType[0] = true; CubeController.Instance.CubeActive[0] = false; break;
                        case CubeType.Green: CubeController.Instance.CanUseCubeType[1] = true; CubeController.Instance.CubeActive[1] = false; break;
                        case CubeType.Yellow: CubeController.Instance.CanUseCubeType[2] = true; CubeController.Instance.CubeActive[2] = false; break;
                        case CubeType.Pink: CubeController.Instance.CanUseCubeType[3] = true; CubeController.Instance.CubeActive[3] = false; break;
                        case CubeType.Red: CubeController.Instance.CanUseCubeType[4] = true; CubeController.Instance.CubeActive[4] = false; break;
                    }
                }
            }
        }

        // All cubes killed in this pass are reported in one notification, which may hold an empty
        // list.
        TileDistanceController.Instance.OnAllCubesKilled(killed);

        // Helpers that are out are recalled around the given cube.
        if (CubeActivation.Instance.CubesOut == true) {
            CubeActivation.Instance.DeActivateCubes(cube);
        }
    }

    public void EnemyKilledCube(Cube cube) {
        // Runs even when the cube was already destroyed, and so does the notification at the end.
        CubeController.Instance.SwitchToWhite();

        if (!cube.Destroyed) {
            cube.Destroyed = true;

            StartCoroutine(ScaleDownCube(cube));

            cube.CurrTile.UnAssignCube(cube);

            PersoClient.Instance.OnCubeDeath();

            switch (cube.CubeType) {
                case CubeType.Blue: CubeController.Instance.CanUseCubeType[0] = true; CubeController.Instance.CubeActive[0] = false; break;
                case CubeType.Green: CubeController.Instance.CanUseCubeType[1] = true; CubeController.Instance.CubeActive[1] = false; break;
                case CubeType.Yellow: CubeController.Instance.CanUseCubeType[2] = true; CubeController.Instance.CubeActive[2] = false; break;
                case CubeType.Pink: CubeController.Instance.CanUseCubeType[3] = true; CubeController.Instance.CubeActive[3] = false; break;
                case CubeType.Red: CubeController.Instance.CanUseCubeType[4] = true; CubeController.Instance.CubeActive[4] = false; break;
            }
        }

        List<Cube> cubes = new List<Cube>();
        cubes.Add(cube);
        TileDistanceController.Instance.OnAllCubesKilled(cubes);
    }

    private IEnumerator ScaleDownCube(Cube cube) {
        AudioController.Instance.PlayInClip(cube);

        // Vector3.one has a length of about 1.73, so at 6 per second the shrink takes about 0.29
        // s.
        Vector3 scale = Vector3.one;
        while (scale.x != 0) {
            scale = Vector3.MoveTowards(scale, Vector3.zero, 6.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

            yield return null;
        }

        // The cube leaves the cube list and loses its visual, map entry and callbacks only after
        // the shrink ends.
        CubeController.Instance.Cubes.Remove(cube);
        DestroyImmediate(CubeVisualsController.Instance.cubeMap[cube]);

        if (cube != null) {
            cube.CurrTile.UnAssignCube(cube);
            CubeVisualsController.Instance.cubeMap.Remove(cube);
            cube.UnregisterCubeDeletedCallback(CubeVisualsController.Instance.OnCubeDeleted);
            cube.UnregisterCubeMovedCallback(CubeVisualsController.Instance.OnCubeMoved);
            cube.UnregisterCubeAtDestCallback(TileDistanceController.Instance.OnCubeReachedDestination);
            cube.UnregisterCubeAtDestCallback(ZoneController.Instance.OnCubeReachedDestination);
            cube = null;
        }
    }

    public void KillCube(Cube cube, Tile tile) {

        // Sort white cube death err haha
        if (cube.CubeType == CubeType.White) { 
            // A second white kill during an ongoing white death is ignored.
            if (coKillWhiteCube == null) {
                PersoClient.Instance.OnWhiteCubeDeath();

                if (CubeActivation.Instance.CubesOut == true) {
                    CubeActivation.Instance.DeActivateCubes(cube);
                }

                whiteDeath = true;
                coKillWhiteCube = FirstDrop(cube, tile);
                StartCoroutine(coKillWhiteCube); 
            }
            return; 
        }

        PersoClient.Instance.OnCubeDeath();

        cube.CurrTile.UnAssignCube(cube);
        StartCoroutine(KillOtherCube(cube, tile));
    }

    public void KillListOfCubes(List<Cube> cubes, Tile tile) {
        if (EndController.Instance.end) { return; }

        // A white cube in the list starts its death if none is running and then returns, so cubes
        // after it in the list are not handled in this call.
        foreach(Cube cube in cubes) {
            if (cube.CubeType == CubeType.White) {
                if (coKillWhiteCube == null) {
                    PersoClient.Instance.OnWhiteCubeDeath();

                    if (CubeActivation.Instance.CubesOut == true) {
                        CubeActivation.Instance.DeActivateCubes(cube);
                    }

                    whiteDeath = true;
                    coKillWhiteCube = FirstDrop(cube, tile);
                    StartCoroutine(coKillWhiteCube);
                }

                return;
            }

            PersoClient.Instance.OnCubeDeath();
            StartCoroutine(KillOtherCube(cube, tile));
        }
    }

    private IEnumerator KillOtherCube(Cube cube, Tile tile) {
        if (!cube.Destroyed) {

            // Registered listeners hear about each colored cube as it starts dying here.
            if (cbColoredCubeDeath != null) {
                cbColoredCubeDeath();
            }

            cube.Destroyed = true;
            cube.PerformingSeperateAction = true;

            // With FollowCube off, the visual slides horizontally at the cube's current height to
            // the tile at 6 units per second.
            cube.FollowCube = false;

            Vector3 pos = new Vector3(cube.X, cube.GetCurrentY(), cube.Z);

            while (pos.x != tile.X || pos.z != tile.Z) {
                pos = Vector3.MoveTowards(pos, new Vector3(tile.X, pos.y, tile.Z), 6.0f * Time.deltaTime);
                CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);

                yield return null;
            }

            // If the dying cube is the controlled one, control moves away from it before its
            // visual becomes a falling fake.
            if (cube == CubeController.Instance.CurrentCube) {
                CubeController.Instance.SwitchCubeControl();
            }

            CubeVisualsController.Instance.DropFakeCubeOnDeath(cube);

            TileDistanceController.Instance.OnCubeKilled(cube);

            CubeController.Instance.Cubes.Remove(cube);
            cube.PerformingSeperateAction = false;
            cube.CanMove = true;

            // yield break ends the routine once the slot is freed; a white cube matches no case
            // and frees nothing.
            switch (cube.CubeType) {
                case CubeType.Blue: CubeController.Instance.CanUseCubeType[0] = true; CubeController.Instance.CubeActive[0] = false; yield break;
                case CubeType.Green: CubeController.Instance.CanUseCubeType[1] = true; CubeController.Instance.CubeActive[1] = false; yield break;
                case CubeType.Yellow: CubeController.Instance.CanUseCubeType[2] = true; CubeController.Instance.CubeActive[2] = false; yield break;
                case CubeType.Pink: CubeController.Instance.CanUseCubeType[3] = true; CubeController.Instance.CubeActive[3] = false; yield break;
                case CubeType.Red: CubeController.Instance.CanUseCubeType[4] = true; CubeController.Instance.CubeActive[4] = false; yield break;
            }
        }
    }

    // Move to tile and then drop
    private IEnumerator FirstDrop(Cube cube, Tile tile) {

        if (!cube.Destroyed) {
            cube.Destroyed = true;
            cube.PerformingSeperateAction = true;

            // The slide keeps the height of the current tile's top, and only x and z move.
            Vector3 pos = new Vector3(cube.X, cube.CurrTile.VisibleY + 0.5f, cube.Z);

            while (pos.x != tile.X || pos.z != tile.Z) {
                pos = Vector3.MoveTowards(pos, new Vector3(tile.X, pos.y, tile.Z), 6.0f * Time.deltaTime);
                CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);

                yield return null;
            }

            Color newColor = new Color(0.185f, 0.185f, 0.185f, 1);
            float fallSpeed = 15.0f;

            // White cube death sound
            AudioController.Instance.OnWhiteCubeDeath();

            // fallSpeed grows by 0.5 each frame, so the fall speeds up per frame, and the fade
            // panel darkens toward opaque grey.
            while (pos.y != -80.0f) {
                fallSpeed += 0.5f;
                fadePanel.color = Color.Lerp(fadePanel.color, newColor, fallSpeed / 20 * Time.deltaTime);
                pos.y = Mathf.MoveTowards(pos.y, -80.0f, fallSpeed * Time.deltaTime);
                CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);

                yield return null;
            }

            fadePanel.color = newColor;

            // Respawn cube at respawn tile location
            Vector3 respawnPosition = ZoneController.Instance.returnTilePositions[cube.CurrTile.ZoneIndex];
            RespawnTile = LevelController.Instance.Level.GetTileAt((int)respawnPosition.x, (int)respawnPosition.z);

            // The respawn tile is reset to Normal at the height that TileDirectionY lists for the
            // current camera direction.
            RespawnTile.ChangeTileTypeOrHeight(TileType.Normal, RespawnTile.TileDirectionY[(int)CameraController.Instance.CamDirection]);

            cube.DestTile = RespawnTile;

            // The speed reached in the fall carries on into the drop back in, and coKillWhiteCube
            // stays set through SecondDrop.
            coKillWhiteCube = SecondDrop(cube, cube.DestTile, fallSpeed);
            StartCoroutine(coKillWhiteCube);
        }
    }

    private IEnumerator SecondDrop(Cube cube, Tile tile, float fallSpeed) {
        // Just in case active cube died 
        if (CubeController.Instance.CurrentCube != cube) {
            // Control returns to the white cube, and the object named "Orb" is detached from its
            // parent before it is reset.
            CubeController.Instance.CurrentCube = cube;
            GameObject.Find("Orb").transform.parent = null;
            OrbController.Instance.ResetOrbToWhite();
        }

        yield return new WaitForSeconds(0.3f);

        // The cube appears 100 units up, and 0.5 s later the camera is placed at that point.
        Vector3 pos = new Vector3(cube.X, 100.0f, cube.Z);
        CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);

        // With alpha 0, the panel fades out as the cube falls back onto its tile.
        Color newColor = new Color(0.185f, 0.185f, 0.185f, 0);

        yield return new WaitForSeconds(0.5f);

        CameraController.Instance.transform.position = pos;

        while (pos.y != tile.VisibleY + 0.5f) {
            fallSpeed += 0.5f;
            fadePanel.color = Color.Lerp(fadePanel.color, newColor, fallSpeed / 20 * Time.deltaTime);
            pos.y = Mathf.MoveTowards(pos.y, tile.VisibleY + 0.5f, fallSpeed * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);

            yield return null;
        }

        AudioController.Instance.OnWhiteCubeRespawn();

        // On landing, a pulse spreads from the cube's position across its neighbour tiles.
        TilePulseController.Instance.ActivateTilePulse(cube.FindNeighbourTiles(false, 0), tile, new Vector3(cube.X, cube.GetCurrentY(), cube.Z), 20.0f, true);

        whiteDeath = false;
        cube.PerformingSeperateAction = false;
        cube.CanMove = true;
        cube.Moving = false;
        cube.Destroyed = false;

        // Clearing this lets the next white death start.
        coKillWhiteCube = null;
    }

    /// <summary>
    /// Listeners are combined, and each one is called at the start of every colored cube death in
    /// KillOtherCube.
    /// </summary>
    public void RegisterColoredCubeDeath(System.Action callback) {
        cbColoredCubeDeath += callback;
    }

    public void UnregisterColoredCubeDeath(System.Action callback) {
        cbColoredCubeDeath -= callback;
    }
}
