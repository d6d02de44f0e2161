/*
 * Shows up to four colored helper cubes around the current cube so the player can place one on a
 * neighbouring tile. CheckForValidCubes picks the colors that are unlocked and not in use.
 * FindObjectsToActivate computes one slot per neighbour and matches helpers to slots, and
 * ActivateCubes starts a MoveCube flight for each helper. RotateCubes shifts the slot targets that
 * Update follows. PlaceNewCube maps an input index through the camera direction and rotation
 * count, places that color, and recalls the rest through DeActivateCubes. All these steps share
 * the gos list, whose index matches the neighbour slot.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubeActivation : MonoBehaviour {

    public static CubeActivation Instance { get; protected set; }

    /// <summary>
    /// Helpers are matched to colors by a substring of their names, while PlaceNewCube later
    /// switches on the exact color name.
    /// </summary>
    [SerializeField] private GameObject[] cubesForActivating;

    /// <summary>
    /// Holds one target per neighbour tile, in the order of the tiles array passed to
    /// FindObjectsToActivate.
    /// </summary>
    private List<Vector3> cubeActivationPositions;
    /// <summary>
    /// After FindObjectsToActivate this refers to the same list as cubeActivationPositions, so
    /// RotateCubes reorders both.
    /// </summary>
    private List<Vector3> currentRotationPositions;
    /// <summary>
    /// Counts RotateCubes calls modulo 4. It is reset to 0 whenever helpers are shown and is read
    /// by SortCubeListForDirection.
    /// </summary>
    private int rotationValue = 0;

    private Level level { get { return LevelController.Instance.Level; } }
    private CubeController cubeController { get { return CubeController.Instance; } }

    // All cubes
    private List<GameObject> gos;

    /// <summary>
    /// True from the moment a helper is shown until 0.2 s after DeActivateCubes; CubeDeath checks
    /// it before recalling helpers.
    /// </summary>
    public bool CubesOut { get; set; }

    public Vector3 NewCubePosition { get; protected set; }

    public bool canActivate = true;
    public bool canPlace = true;

    public bool autoSwap;
    /// <summary>
    /// Turned on when a helper arrives and off on recall; while it is on, Update steers every
    /// helper toward its current slot.
    /// </summary>
    private bool updateRotation = false;

    /// <summary>
    /// Blocks PlaceNewCube while helpers are flying out or back.
    /// </summary>
    private bool cubesMoving;


    // Use this for initialization
    private void OnEnable() {
        if (Instance != null) {
            Debug.LogError("-- CubeActivation -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    void Update() {
        if (updateRotation) {
            // Helper i follows slot i at 10 units per second, so after RotateCubes each helper
            // glides to its new slot instead of jumping there.
            for (int i = 0; i < cubeActivationPositions.Count; i++) {
                if (gos[i] != null) {
                    gos[i].transform.position = Vector3.MoveTowards(gos[i].transform.position, currentRotationPositions[i], 10.0f * Time.deltaTime);
                }
            }
        }
    }

    public void CheckForValidCubes(Cube cube, Tile[] ns) {
        // Color order in CubeActive is Blue 0, Green 1, Yellow 2, Pink 3, Red 4.
        if (canActivate == false) { return; }

        List<string> names = new List<string>();

        // In zone 99 only Red may appear, and only when it is unlocked and not already active.
        if (cube.ZoneIndex == 99) {
            if (Prefs.GetInt("Red_Cube") == 1) {
                if (cubeController.CubeActive[4] == false) {
                    names.Add("Red"); // only cube required
                    FindObjectsToActivate(names, ns, cube);
                }
            }

            return;
        }

        if (Prefs.GetInt("Blue_Cube") == 1) {
            if (cubeController.CubeActive[0] == false) {
                names.Add("Blue");
            }
        }

        if (Prefs.GetInt("Green_Cube") == 1) {
            if (cubeController.CubeActive[1] == false) {
                names.Add("Green");
            }
        }

        if (Prefs.GetInt("Yellow_Cube") == 1) {
            if (cubeController.CubeActive[2] == false) {
                names.Add("Yellow");
            }
        }

        if (Prefs.GetInt("Pink_Cube") == 1) {
            if (cubeController.CubeActive[3] == false) {
                names.Add("Pink");
            }
        }

        // Red is offered only once the other four are all active, and then none of them is listed.
        // For example, with all five unlocked and only Blue and Pink active, names become Green
        // and Yellow.
        if (Prefs.GetInt("Red_Cube") == 1) {
            if (cubeController.CubeActive[4] == false) {
                // Check if all cubes used
                bool ableToActive = true;
                for (int i = 0; i < 4; i++) {
                    if (cubeController.CubeActive[i] == false) {
                        ableToActive = false;
                    }
                }

                if (ableToActive == true) {
                    names.Add("Red");
                }
            }
        }

        if (names.Count == 0) { return; }

        FindObjectsToActivate(names, ns, cube);
    }

    private void FindObjectsToActivate(List<string> names, Tile[] ns, Cube cube) {
        cubeActivationPositions = new List<Vector3>();

        // Get neighbours and set new cube positions
        for (int i = 0; i < 4; i++) {
            // A neighbour whose top (VisibleY + 0.5) lies outside cube.Y..cube.Y+1 gets a slot at
            // the cube's own height; otherwise the slot sits on that top plus its cube stack.
            // Example: with cube.Y 1, VisibleY 1 gives 1.5, which is inside the range, so y = 1.5
            // plus the stack; VisibleY 3 gives 3.5, which is outside, so y = 1.
            if ((ns[i].VisibleY + 0.5f < cube.Y) || (ns[i].VisibleY + 0.5f > cube.Y + 1)) {
                // No cube on tile, place cube in normal location
                cubeActivationPositions.Add(new Vector3(ns[i].X, cube.Y, ns[i].Z));
            } else {
                cubeActivationPositions.Add(new Vector3(ns[i].X, ns[i].VisibleY + 0.5f + CubeNeighbours.Instance.GetCubeStackOnTile(ns[i]), ns[i].Z));
            }
        }

        currentRotationPositions = cubeActivationPositions;

        // If neighbour height higher by more than one, disable
        for (int i = 0; i < cubeActivationPositions.Count; i++) {
            // Any slot more than one unit above the cube cancels the whole activation before a
            // helper is shown.
            if (cubeActivationPositions[i].y > cube.GetCurrentY() + 1) {
                return;
            }
        }

        gos = new List<GameObject>();

        // Add all cube gameobjects
        for (int i = 0; i < names.Count; i++) {
            for (int j = 0; j < cubesForActivating.Length; j++) {
                if (cubesForActivating[j].name.Contains(names[i])) {
                    gos.Add(cubesForActivating[j]);
                }
            }
        }

        // Add null objects so that rotations works correctly
        while (gos.Count < 4) {
            gos.Add(null);
        }

        ActivateCubes(gos, ns, cube);
    }

    private void ActivateCubes(List<GameObject> gos, Tile[] ns, Cube cube) {
        cubesMoving = true;
        AudioController.Instance.OnCubesActivated();
        rotationValue = 0;

        // The shared parent is moved to the cube first, so gos[0] must be a real helper here.
        gos[0].transform.parent.position = new Vector3(cube.X, cube.Y, cube.Z);

        for (int i = 0; i < gos.Count; i++) {
            if (gos[i] != null) {
                CubesOut = true;
                gos[i].transform.position = new Vector3(cube.X, cube.Y, cube.Z);
                // Each helper starts at the cube's position at zero scale and grows while it flies
                // to its slot.
                gos[i].transform.localScale = Vector3.zero;

                StartCoroutine(MoveCube(gos[i], cubeActivationPositions[i]));

                gos[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Flies a helper out while it grows to 0.75 scale. Each arrival turns on slot following and
    /// clears cubesMoving, which unblocks PlaceNewCube. A helper placed or recalled on the way has
    /// left gos, and its flight ends there.
    /// </summary>
    private IEnumerator MoveCube(GameObject go, Vector3 pos) {
        Vector3 newScale = new Vector3(0.75f, 0.75f, 0.75f);

        while (go.transform.position != pos) {
            if (!gos.Contains(go)) { yield break; }

            go.transform.position = Vector3.MoveTowards(go.transform.position, pos, 10.0f * Time.deltaTime);
            go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, newScale, 15.0f * Time.deltaTime);
            
            yield return null;
        }

        updateRotation = true;
        cubesMoving = false;
    }

    /// <summary>
    /// Reverses MoveCube: the helper flies to the cube while shrinking to zero, then it is hidden
    /// and cubesMoving is cleared.
    /// </summary>
    private IEnumerator MoveCubeBack(GameObject go, Vector3 pos) {
        while (go.transform.position != pos) {
            go.transform.position = Vector3.MoveTowards(go.transform.position, pos, 10.0f * Time.deltaTime);
            go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, Vector3.zero, 15.0f * Time.deltaTime);

            yield return null;
        }

        go.SetActive(false);
        cubesMoving = false;
    }

    public void DeActivateCubes(Cube cube) {
        updateRotation = false;

        AudioController.Instance.OnCubesDeactivated();

        for (int i = 0; i < gos.Count; i++) {
            if (gos[i] != null) {
                StartCoroutine(MoveCubeBack(gos[i], new Vector3(cube.X, cube.Y, cube.Z)));
            }
        }

        // Clearing gos makes any MoveCube still running for these helpers stop on its next frame.
        gos.Clear();

        StartCoroutine(DelayMovementAbility());
    }

    public void RotateCubes() {
        // Shifts the targets left by one: helper 0 takes slot 1's position and helper 3 takes slot
        // 0's, while rotationValue wraps from 3 back to 0.
        Vector3 val = currentRotationPositions[0];
        currentRotationPositions[0] = currentRotationPositions[1];
        currentRotationPositions[1] = currentRotationPositions[2];
        currentRotationPositions[2] = currentRotationPositions[3];
        currentRotationPositions[3] = val;
        if (rotationValue == 3) { rotationValue = 0; }
        else { rotationValue += 1; }
    }

    public void PlaceNewCube(int inputValue, Tile tile) {
        // MoveCube clears cubesMoving on arrival, so placing becomes possible once the first
        // helper is in place.
        if (cubesMoving || !canPlace) { return; }

        List<GameObject> sortedGos = SortCubeListForDirection(gos);

        GameObject go = GetCubeGO(sortedGos, inputValue);

        if (go == null) { return; }

        // Records the helper's current position, not its slot, for other classes to read.
        NewCubePosition = go.transform.position;

        bool dropCube = false;

        // If the tile surface is more than one unit above the helper, a fake cube is dropped
        // instead of a placement. For example, with the helper at y 1.5, VisibleY 3 drops and
        // VisibleY 2.5 places.
        if (tile.VisibleY > NewCubePosition.y + 1)
            dropCube = true;

        // A helper whose name matches none of these cases places nothing, but it is still removed
        // and the rest are recalled.
        switch (go.name) {
            case "Blue":
                if (dropCube) {
                    CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType.Blue);
                    break;
                }
                level.PlaceCube(CubeType.Blue, tile); break;
            case "Green":
                if (dropCube) {
                    CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType.Green);
                    break;
                }
                level.PlaceCube(CubeType.Green, tile); break;
            case "Yellow":
                if (dropCube) {
                    CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType.Yellow);
                    break;
                }
                level.PlaceCube(CubeType.Yellow, tile); break;
            case "Pink":
                if (dropCube) {
                    CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType.Pink);
                    break;
                }
                level.PlaceCube(CubeType.Pink, tile); break;
            case "Red":
                if (dropCube) {
                    CubeVisualsController.Instance.DropFakeCubeOnSpawn(CubeType.Red);
                    break;
                }
                level.PlaceCube(CubeType.Red, tile); break;
        }

        // Removing the chosen helper first keeps DeActivateCubes from flying it back, since it is
        // hidden here.
        gos.Remove(go);
        go.SetActive(false);

        DeActivateCubes(cubeController.CurrentCube);

        PersoClient.Instance.OnCubePlaced();
    }

    private void DropCube() {
    }

    // Sort list in order of camera
    private List<GameObject> SortCubeListForDirection(List<GameObject> gos) {
        List<GameObject> tempList = new List<GameObject>();

        // Starts at the gos index equal to the camera direction and wraps, so direction 2 yields
        // gos 2, 3, 0, 1.
        int directionIndex = (int)CameraController.Instance.CamDirection;
        for (int i = 0; i < 4; i++) {
            // add 0 and then fix rotation
            tempList.Add(gos[directionIndex]);

            if (directionIndex == 3) {
                directionIndex = 0;
            } else {
                directionIndex += 1;
            }
        }

        List<GameObject> finalList = new List<GameObject>();

        if (rotationValue > 0) {
            // Each rotation moves the starting point back by one: rotationValue 1 starts at 3,
            // giving temp 3, 0, 1, 2.
            int rotatedIndex = 4 - rotationValue;
            for (int i = 0; i < 4; i++) {
                finalList.Add(tempList[rotatedIndex]);

                if (rotatedIndex == 3) {
                    rotatedIndex = 0;
                } else {
                    rotatedIndex += 1;
                }
            }

            return finalList;
        }

        return tempList;
    }
        
    private GameObject GetCubeGO(List<GameObject> gos, int input) {
        // input must be 0 to 3; a padded null entry returns null, and PlaceNewCube then does
        // nothing.
        return gos[input];
    }

    IEnumerator DelayMovementAbility() {
        // CubesOut stays true for 0.2 s after the recall starts.
        yield return new WaitForSeconds(0.2f);
        CubesOut = false;
    }
}
