/*
 * Runs the cube swap: the player highlights another cube, both cubes teleport to each other's
 * spots, and the current cube takes the target's type for a flashing countdown before turning back
 * to Yellow. StartCubeSelectForSwap opens selection, FocusNextCube cycles the highlighted target,
 * AbortCubeSwap backs out, and CommitSwap exchanges zone indices and neighbours, then starts two
 * teleport coroutines. MoveCurrentCube starts Countdown when it finishes, and either the end of
 * Countdown or CancelCountdown restores the Yellow state. swapCubeInFocus and cubeIsYellow are the
 * shared state: the first holds the target from selection until the countdown ends or is
 * cancelled, and the second is true from commit until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CubeSwap : MonoBehaviour {

    /// <summary>
    /// Target of the swap; it stays set after the commit because MoveCurrentCube and Countdown
    /// still read its position and type, and it is cleared only when the countdown ends or is
    /// cancelled.
    /// </summary>
    public Cube swapCubeInFocus;
    [SerializeField] Image fadePanel;
    [SerializeField] Color[] orbColors;
    [SerializeField] Color[] onEmissionColors;
    /// <summary>
    /// Holds one saved color for all cubes: every TurnOnEmission call overwrites it, so
    /// TurnOffEmission writes back whatever the latest TurnOnEmission saved, whichever cube that
    /// was.
    /// </summary>
    Color offEmissionColor;
    [SerializeField] Canvas ringCanvas;
    [SerializeField] Image ringImage;
    /// <summary>
    /// Indexed by the camera direction cast to int, so its order must match that enum.
    /// </summary>
    [SerializeField] Transform[] rotationTransforms;
    /// <summary>
    /// True from CommitSwap until the countdown ends or is cancelled; while true, the swap button
    /// cancels the countdown instead of opening a new selection.
    /// </summary>
    public bool cubeIsYellow;

    /// <summary>
    /// Invoked only when Countdown runs to its end, not when CancelCountdown stops it.
    /// </summary>
    System.Action cbOnSwapCountdownEnded;

    #region Getters/Setters
    public static CubeSwap Instance {
        get;
        protected set;
    }
    List<Cube> activeCubes {
        get { return CubeController.Instance.Cubes; }
    }
    Cube currentCube {
        get { return CubeController.Instance.CurrentCube; }
    }
    #endregion

    void OnEnable() {
        // A second instance logs an error and leaves the first one registered.
        if (Instance != null) {
            Debug.LogError("-- CubeSwap -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    void Update() {
        // The 4 * deltaTime factor eases the ring toward the camera-facing rotation each frame
        // instead of snapping it.
        if (ringCanvas.gameObject.activeInHierarchy) {
            ringCanvas.transform.rotation = Quaternion.Slerp(ringCanvas.transform.rotation, rotationTransforms[
                (int)CameraController.Instance.CamDirection].rotation, 4f * Time.deltaTime);
        }
    }

    // CALLED FROM -> 
    //      - UIButtons.OnClick()
    public void StartCubeSelectForSwap() {
        if (cubeIsYellow) {
            // While the two cubes are still teleporting there is no countdown to cancel yet.
            if (!currentCube.Teleporting) {
                CancelCountdown(currentCube);
            }
            return;
        }

        // Yellow and None cubes cannot be swap targets, so the start is refused when no other cube is out.
        if (activeCubes.Count < 2 || activeCubes.TrueForAll(c => c.CubeType == CubeType.Yellow || c.CubeType == CubeType.None)) {
            return;
        }
        // Starting the focus on the current cube makes FocusNextCube move to the cube after it in
        // the list.
        swapCubeInFocus = currentCube;
        currentCube.Moving = true;
        CameraController.Instance.SwapActive = true;
        CameraController.Instance.swapFollowObj.transform.position = CubeVisualsController.Instance.cubeMap[swapCubeInFocus].transform.position;

        FocusNextCube();
    }

    // CALLED FROM -> 
    //      - UIButtons.OnClick()
    //      - CubeController.Deselect()
    public void AbortCubeSwap() {
        // Null when no selection was started, so the target may have nothing to switch off.
        if (swapCubeInFocus != null) {
            TurnOffEmission(swapCubeInFocus);
        }
        // Restores the highlight on the current cube, which the selection leaves in focus.
        TurnOnEmission(currentCube);
        CameraController.Instance.SwapActive = false;

        currentCube.Moving = false;
        if (swapCubeInFocus != null) {
            swapCubeInFocus.Moving = false;
        }
        swapCubeInFocus = null;
    }

    // CALLED FROM ->
    //      - UIButtons.OnClick()
    public void CommitSwap() {
        // The intro can block swaps; with no intro present, swaps are always allowed.
        if (Introduction.Instance != null) {
            if (!Introduction.Instance.AllowCubeMovement) {
                return;
            }
        }
        PersoClient.Instance.OnCubeSwap();

        currentCube.usePulse = false;
        // Set before the teleport so a press during the teleport reaches the cancel branch, which
        // ignores it until Teleporting clears.
        cubeIsYellow = true;
        // The zone indices are exchanged with a temporary, so each cube ends up with the other's
        // zone.
        int swapZoneIndex = currentCube.ZoneIndex;
        currentCube.ZoneIndex = swapCubeInFocus.ZoneIndex;
        swapCubeInFocus.ZoneIndex = swapZoneIndex;

        TileDistanceController.Instance.ExchangeNeighboursForSwap(currentCube, swapCubeInFocus);

        TurnOffEmission(swapCubeInFocus);

        CameraController.Instance.SwapActive = false;

        // Both coroutines start in the same frame, and each reads the other cube's X and Z before
        // its first yield, so neither sees the other's new position.
        StartCoroutine(MoveCurrentCube());
        StartCoroutine(MoveSwapCube(swapCubeInFocus));
    }

    #region Cube Switching
    // CALLED FROM -> 
    //      - CubeController.Update()
    public void FocusNextCube() {
        if (swapCubeInFocus != null) {
            if (swapCubeInFocus.CubeType != CubeType.Yellow) {
                TurnOffEmission(swapCubeInFocus);
            }
        }

        // If the focus is not in the list, no match is found and the focus stays unchanged.
        for (int i = 0; i < activeCubes.Count; i++) {
            if (activeCubes[i] == swapCubeInFocus) {                                // We found the current swap cube;
                if (i == activeCubes.Count - 1) {                                   // If it is the last cube in the list,
                    swapCubeInFocus = activeCubes[0];                                   // Set active to the first cube
                    TurnOnEmission(swapCubeInFocus);                                    // Set it's emission on and,
                    // The recursion skips Yellow and None cubes; it ends only because
                    // StartCubeSelectForSwap requires at least one cube of another type.
                    if (swapCubeInFocus.CubeType == CubeType.Yellow
                        || swapCubeInFocus.CubeType == CubeType.None) {             // If it is yellow or 'none',
                        FocusNextCube();                                                // Recursively select the next cube
                    }
                }
                else {                                                              // If it is not the last cube,
                    swapCubeInFocus = activeCubes[i + 1];                               // Set active it's next element
                    TurnOnEmission(swapCubeInFocus);                                    // Set it's emission on and,
                    if (swapCubeInFocus.CubeType == CubeType.Yellow
                        || swapCubeInFocus.CubeType == CubeType.None) {             // If it is yellow or 'none',
                        FocusNextCube();                                                // Recursively select the next cube
                    }
                }
                break;                                                              
            }
        }
    }

    // CALLED FROM ->
    //      - FocusNextCube()
    //      - CommitSwap()
    //      - AbortCubeSwap()
    private void TurnOffEmission(Cube cube) {
        // Renderer.material returns this renderer's own material instance, so the change affects
        // only this cube.
        Material mat = CubeVisualsController.Instance.cubeMap[cube].GetComponent<Renderer>().material;
        mat.EnableKeyword("_EMISSION");
        mat.SetColor("_EmissionColor", offEmissionColor);
    }

    // CALLED FROM ->
    //      - FocusNextCube()
    //      - AbortCubeSwap()
    //      - CancelCountdown()
    //      - Countdown()
    private void TurnOnEmission(Cube cube) {
        Material mat = CubeVisualsController.Instance.cubeMap[cube].GetComponent<Renderer>().material;
        mat.EnableKeyword("_EMISSION");
        // The color in place before the highlight is saved for TurnOffEmission to restore.
        offEmissionColor = mat.GetColor("_EmissionColor");
        // The color is chosen by casting CubeType to int, so the array needs one entry per enum
        // value.
        mat.SetColor("_EmissionColor", onEmissionColors[(int)cube.CubeType]);
    }
    #endregion

    #region Movement
    // CALLED FROM -> 
    //      - CubeSwap.CommitSwap()
    private IEnumerator MoveCurrentCube() {
        currentCube.Teleporting = true;
        currentCube.usePulse = false;
        currentCube.PerformingSeperateAction = true;
        currentCube.FollowCube = false;
        Vector3 pos = new Vector3(swapCubeInFocus.X, swapCubeInFocus.GetCurrentY(), swapCubeInFocus.Z);
        Vector3 scale = Vector3.one;

        Tile destTile = LevelController.Instance.Level.GetTileAt((int)swapCubeInFocus.X, (int)swapCubeInFocus.Z);

        Color newColor = new Color(0.185f, 0.185f, 0.185f, 1f);
        AudioController.Instance.PlayInClip(currentCube);
        // MoveTowards at 10 units per second takes the scale from 1 to 0 in about 0.1 s and
        // returns exactly zero at the end, so the exact comparison ends the loop.
        while (scale.x != 0f) {
            scale = Vector3.MoveTowards(scale, Vector3.zero, 10f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(currentCube, scale);
            yield return null;
        }
        CubeVisualsController.Instance.SetCubeVisualPosition(currentCube, pos);
        scale = Vector3.zero;

        CameraController.Instance.MoveCameraForTeleport(pos);

        currentCube.DestTile = destTile;

        // The orb light takes the target's color while the cube is invisible, before it regrows.
        GameObject.Find("Orb").GetComponent<Light>().color = orbColors[(int)swapCubeInFocus.CubeType];
        newColor = new Color(0.185f, 0.185f, 0.185f, 0f);
        AudioController.Instance.PlayOutClip(currentCube);

        while (scale.x != 1f) {
            scale = Vector3.MoveTowards(scale, Vector3.one, 10f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(currentCube, scale);
            yield return null;
        }

        currentCube.Moving = false;
        currentCube.FollowCube = true;
        currentCube.PerformingSeperateAction = false;
        currentCube.Teleporting = false;
        currentCube.CanMove = true;
        // The type changes only after the regrowth, so the tile check that follows sees the new
        // type.
        currentCube.CubeType = swapCubeInFocus.CubeType;
        CameraController.Instance.TriggerTileCheckWithCameraCB();

        // Started by name because CancelCountdown stops it by the same name.
        StartCoroutine("Countdown");

    }

    // CALLED FROM -> 
    //      - CubeSwap.CommitSwap()
    private IEnumerator MoveSwapCube(Cube cube) {
        cube.Teleporting = true;
        cube.usePulse = false;
        cube.PerformingSeperateAction = true;
        cube.FollowCube = false;
        Vector3 pos = new Vector3(currentCube.X, currentCube.GetCurrentY(), currentCube.Z);
        Vector3 scale = Vector3.one;

        Tile destTile = LevelController.Instance.Level.GetTileAt((int)currentCube.X, (int)currentCube.Z);

        while (scale.x != 0f) {
            scale = Vector3.MoveTowards(scale, Vector3.zero, 10f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);
            yield return null;
        }
        CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
        scale = Vector3.zero;

        cube.DestTile = destTile;

        while (scale.x != 1f) {
            scale = Vector3.MoveTowards(scale, Vector3.one, 10f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);
            yield return null;
        }

        cube.Moving = false;
        cube.FollowCube = true;
        cube.PerformingSeperateAction = false;
        cube.Teleporting = false;
        cube.CanMove = true;
    }
    #endregion

    /// <summary>
    /// Restores the Yellow state like the end of Countdown, but skips the callback and the
    /// hidden-tile kill check.
    /// </summary>
    public void CancelCountdown(Cube cube) {
        cubeIsYellow = false;

        ringCanvas.gameObject.SetActive(false);
        ringCanvas.transform.SetParent(null);

        StopCoroutine("Countdown");
        // A selection still running ends with it, since no cube is left in focus.
        CameraController.Instance.SwapActive = false;
        cube.CubeType = CubeType.Yellow;
        // A fresh instance of the yellow material replaces whatever material the countdown was
        // flashing.
        CubeVisualsController.Instance.cubeMap[cube].GetComponent<MeshRenderer>().material = Resources.Load<Material>("Materials/Cube/Material_Cube_Yellow");
        GameObject.Find("Orb").GetComponent<Light>().color = orbColors[(int)CubeType.Yellow];
        TurnOnEmission(cube);
        swapCubeInFocus = null;
        CameraController.Instance.TriggerTileCheckWithCameraCB();
    }

    IEnumerator Countdown() {
        // The cube is captured here so the end of the countdown still acts on it even if the
        // current cube changes meanwhile.
        Cube cube = currentCube;
        float time = 5f;
        bool isYellow = true;
        Material yellowMat = Resources.Load<Material>("Materials/Cube/Material_Cube_Yellow");
        // The material is looked up by the CubeType name, so a material named after each type must
        // exist under Resources.
        Material otherMat = Resources.Load<Material>("Materials/Cube/Material_Cube_" + swapCubeInFocus.CubeType.ToString());
        Color yellowLight = orbColors[(int)CubeType.Yellow];
        Color otherLight = orbColors[(int)swapCubeInFocus.CubeType];
        GameObject cubeGO = CubeVisualsController.Instance.cubeMap[cube];
        Light orbLight = GameObject.Find("Orb").GetComponent<Light>();
        orbLight.color = otherLight;
        ringCanvas.transform.position = CubeVisualsController.Instance.cubeMap[currentCube].transform.position;
        // Parenting the ring keeps it on the cube as the cube moves, and the true flag keeps the
        // world position just set.
        ringCanvas.transform.SetParent(CubeVisualsController.Instance.cubeMap[currentCube].transform, true);
        ringImage.color = orbColors[(int)swapCubeInFocus.CubeType];
        ringImage.fillAmount = 1f;
        ringCanvas.gameObject.SetActive(true);

        // Each pass cuts time by a fifth, so 5 s shrinks to 0.01 s after 28 passes: 5, 4, 3.2,
        // 2.56 and so on.
        while (time > 0.01f) {
            if (isYellow) {
                StopCoroutine("MoveRing");
                // The ring target is time / 5 before the cut, for example 1.0 at time 5 and 0.64
                // at time 3.2, so the ring drains in steps that follow the countdown.
                StartCoroutine("MoveRing", time / 5f);
                cubeGO.GetComponent<MeshRenderer>().material = yellowMat;
                isYellow = false;
            }
            else {
                cubeGO.GetComponent<MeshRenderer>().material = otherMat;
                TurnOnEmission(cube);
                // Later steps reuse this renderer's own copy instead of cloning a new one each time.
                otherMat = cubeGO.GetComponent<MeshRenderer>().material;
                isYellow = true;
            }
            time -= time / 5f;
            // isYellow is already flipped here, so the target's material stays up for the
            // shrinking time (3.2 s, then 2.048 s) while each yellow flash lasts 0.3 s until time
            // drops below 0.3 s.
            if (isYellow || time <= 0.3f) {
                yield return new WaitForSeconds(time);
            }
            else {
                yield return new WaitForSeconds(0.3f);
            }
        }
        // Listeners run before the cube is reset to Yellow.
        if (cbOnSwapCountdownEnded != null) {
            cbOnSwapCountdownEnded();
        }

        ringCanvas.gameObject.SetActive(false);
        ringCanvas.transform.SetParent(null);
        cubeIsYellow = false;
        cube.CubeType = CubeType.Yellow;
        cubeGO.GetComponent<MeshRenderer>().material = yellowMat;
        TurnOnEmission(cube);
        orbLight.color = yellowLight;
        swapCubeInFocus = null;
        CameraController.Instance.TriggerTileCheckWithCameraCB();

        // The cube dies only when it stands on a hidden tile whose visible height is half a unit
        // below the cube.
        if (cube.CurrTile.VisibleType == TileType.Hidden && cube.CurrTile.VisibleY == cube.GetCurrentY() - 0.5f) {
            CubeDeath.Instance.KillListOfCubes(cube.CurrTile.InstalledCubes, cube.CurrTile);
        }
    }

    IEnumerator MoveRing(float t) {
        // MoveTowards reaches t exactly, so the loop ends; at 0.2 per second a full ring drains in
        // 5 s.
        while (ringImage.fillAmount != t) {
            ringImage.fillAmount = Mathf.MoveTowards(ringImage.fillAmount, t, 0.2f * Time.deltaTime);
            yield return null;
        }
    }

    public void RegisterSwapCountdownCallback(System.Action callback) {
        // Delegates are combined, so the same callback added twice runs twice.
        cbOnSwapCountdownEnded += callback;
    }

    public void UnregisterSwapCountdownCallback(System.Action callback) {
        cbOnSwapCountdownEnded -= callback;
    }
}
