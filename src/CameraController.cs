/*
 * Drives the camera rig every frame. It eases the rig toward the orb, or during a swap or teleport
 * toward a proxy object that chases the focused cube. It widens or narrows the field of view with
 * travel speed and turns toward one of the stored rotation transforms chosen by CamDirection. Key
 * presses step CamDirection around four directions, and each change to it, like the two trigger
 * methods, invokes the registered callbacks with the full cube list and the current direction. A
 * coroutine switches between two view presets by raising or lowering a height offset that is added
 * to every follow target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* This script handles the main camera's movement, rotation, and positioning.  
 */
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Backing field for CamDirection; writes that go through the property notify listeners, while
    /// direct writes to this field would not.
    /// </summary>
    private Direction camDirection;
    
    [SerializeField]
    private Camera uiCamera;

    /// <summary>
    /// Built by RegisterCamDirectionChanged and UnregisterCamDirectionChanged; it is null when
    /// nobody is registered, hence the null checks before each call.
    /// </summary>
    private System.Action<List<Cube>, Direction> cbCamDirectionChanged;

    /// <summary>
    /// Keeps ChangeCameraView from starting a second MoveCameraView while one is still running; the
    /// coroutine clears it when it finishes.
    /// </summary>
    private bool changingCameraView;
    /// <summary>
    /// Last speed stored by GetFollowSpeed; it is raised whenever the distance-based value exceeds
    /// it, and this class never lowers it.
    /// </summary>
    private float followSpeed;
    /// <summary>
    /// Set true just before the trigger methods invoke the direction callbacks and false on each
    /// key rotation, so code reading it during a callback can tell a forced check from a turn.
    /// </summary>
    public bool falseTrigger;
    public bool canRotate = true;
    private bool end { get { return EndController.Instance.end; } }
    private bool cameraCanFollow = true;
    [SerializeField]
    private Transform[] rotationTransforms;
    /// <summary>
    /// Resting field of view; ZoomLevel eases back to it when nothing is travelling and uses it as
    /// the lower clamp bound otherwise.
    /// </summary>
    public int fovSetting = 45;
    private Transform orbTrans;
    /// <summary>
    /// Height added to every follow target; MoveCameraView eases it toward 100 for one view preset
    /// and toward 0 for the other.
    /// </summary>
    private float yMultiplier;
    /// <summary>
    /// Proxy that moves at GetFollowSpeed toward the focused swap or teleport cube while the rig
    /// lerps toward it; Start creates it at the world origin.
    /// </summary>
    public GameObject swapFollowObj;
    public bool invertRotation;

    public Direction CamDirection
    {
        get { return camDirection; }
        // Compound assignments such as CamDirection -= 1 also pass through this setter, so each
        // key rotation raises the callback once.
        protected set
        {
            camDirection = value;
            if (cbCamDirectionChanged != null)
            {
                cbCamDirectionChanged(CubeController.Instance.Cubes, CamDirection);
            }
        }
    }

    public static CameraController Instance
    {
        get;
        protected set;
    }

    /// <summary>
    /// Reads the current cube's FollowCube flag, which CubeVisualsController keeps false from a
    /// cube's placement until its drop animation ends.
    /// </summary>
    public bool CameraCanFollow
    {
        get
        {
            return CubeController.Instance.CurrentCube.FollowCube;
        }
    }

    public bool SwapActive
    {
        get;
        set;
    }
    public bool TeleportActive
    {
        get;
        set;
    }

    /// <summary>
    /// These three lookups need the focused cube to have an entry in cubeMap; a missing key makes
    /// the dictionary indexer throw.
    /// </summary>
    private GameObject currentCube
    {
        get
        {
            return CubeVisualsController.Instance.cubeMap[CubeController.Instance.CurrentCube];
        }
    }

    private GameObject swapCube
    {
        get
        {
            return CubeVisualsController.Instance.cubeMap[CubeSwap.Instance.swapCubeInFocus];
        }
    }

    private GameObject teleportCube
    {
        get
        {
            return CubeVisualsController.Instance.cubeMap[Teleport.Instance.teleportCubeInFocus];
        }
    }

    private void OnEnable()
    {
        // A second instance logs an error and leaves the first one as Instance.
        if (Instance != null)
        {
            Debug.LogError("--CameraController-- You cannot have two of these");
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // GameObject.Find returns null when no object has this name, and the transform access then
        // throws.
        orbTrans = GameObject.Find("Orb").transform;
        // The orb and the rig both start on the return tile of the zone saved under Current_Zone,
        // so the first follow frame has no gap to close.
        orbTrans.position = ZoneController.Instance.returnTilePositions[Prefs.GetInt("Current_Zone")];
        this.transform.position = orbTrans.position;

        swapFollowObj = new GameObject();
    }

    private void Update()
    {
        // Once the end flag is set the camera freezes entirely: no following, zoom, rotation or
        // key input.
        if (end)
        {
            return;
        }
        Follow(); //Manages the camera's position
        ZoomLevel(); //Manages the camera's field of view.

        // Rotation is eased every frame, so a key press only changes the target and the rig turns
        // toward it over the following frames.
        RotateCamera();

        //The camera's rotation values are managed in this method.
        if (!CubeController.Instance.CurrentCube.Moving) {
            CheckKeysDown();
        }
   
        // Copied last so the UI camera matches the field of view ZoomLevel set this frame.
        uiCamera.fieldOfView = Camera.main.fieldOfView;
    }

    //Rotates the camera when the A or D keys are pressed down.
    private void CheckKeysDown()
    {
        if (!canRotate)
        {
            return;
        }

        // With invertRotation, A steps backward and D forward through Direction. Without it the
        // keys swap roles, and rotation is also blocked while the current cube cannot move.
        // Stepping back from North wraps to West and forward from West wraps to North, so the four
        // directions form a cycle. Pressing both keys in one frame applies both steps: the
        // direction ends where it began, but the callback and sound fire twice.
        if (invertRotation)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                AudioController.Instance.OnCameraRotate();
                falseTrigger = false;
                if (CamDirection == Direction.North)
                {
                    CamDirection = Direction.West;
                }
                else
                {
                    CamDirection -= 1;
                }
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                AudioController.Instance.OnCameraRotate();
                falseTrigger = false;
                if (CamDirection == Direction.West)
                {
                    CamDirection = Direction.North;
                }
                else
                {
                    CamDirection += 1;
                }
            }
        }
        else
        {
            if (!CubeController.Instance.CurrentCube.CanMove)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                AudioController.Instance.OnCameraRotate();
                falseTrigger = false;
                if (CamDirection == Direction.North)
                {
                    CamDirection = Direction.West;
                }
                else
                {
                    CamDirection -= 1;
                }
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                AudioController.Instance.OnCameraRotate();
                falseTrigger = false;
                if (CamDirection == Direction.West)
                {
                    CamDirection = Direction.North;
                }
                else
                {
                    CamDirection += 1;
                }
            }
        }
    }

    private void Follow()
    {
        // The proxy moves at the capped follow speed toward the swap cube. The rig follows the
        // proxy plus the yMultiplier height with a lerp factor of 5 * deltaTime, about 8% of the
        // remaining gap per frame at 60 fps.
        if (SwapActive)
        {
            swapFollowObj.transform.position = Vector3.MoveTowards(swapFollowObj.transform.position, 
                new Vector3(swapCube.transform.position.x, swapCube.transform.position.y, swapCube.transform.position.z), 
                GetFollowSpeed() * Time.deltaTime);
            this.transform.position = Vector3.Lerp(this.transform.position, 
                new Vector3(swapFollowObj.transform.position.x, swapFollowObj.transform.position.y + yMultiplier, swapFollowObj.transform.position.z), 
                5 * Time.deltaTime);
        }
        else if(TeleportActive)
        {
            swapFollowObj.transform.position = Vector3.MoveTowards(swapFollowObj.transform.position,
                new Vector3(teleportCube.transform.position.x, teleportCube.transform.position.y, teleportCube.transform.position.z),
                GetFollowSpeed() * Time.deltaTime);
            this.transform.position = Vector3.Lerp(this.transform.position, 
                new Vector3(swapFollowObj.transform.position.x, swapFollowObj.transform.position.y + yMultiplier, swapFollowObj.transform.position.z),
                5 * Time.deltaTime);
        }

        // The orb is followed only when the current cube allows it and neither a swap nor a
        // teleport is active; when none of the three cases applies, the rig stays where it is.
        if (CameraCanFollow && !SwapActive && !TeleportActive)
        {
            this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(orbTrans.position.x, orbTrans.position.y + yMultiplier, orbTrans.position.z), 5 * Time.deltaTime);
        }
    }

    private void ZoomLevel()
    {
        // Each travel branch eases the field of view toward a speed clamped between fovSetting and
        // 100, so faster travel widens the view. With fovSetting 45, a speed of 60 targets 60 and
        // a speed of 20 targets 45. GetFollowSpeed never returns more than 90, while twice the orb
        // speed can reach the 100 cap.
        if (SwapActive)
        {
            float swapSpeed = GetFollowSpeed();
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, Mathf.Clamp(swapSpeed, fovSetting, 100), .5f * Time.deltaTime);
            return;
        }

        if (TeleportActive)
        {
            float teleportSpeed = GetFollowSpeed();
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, Mathf.Clamp(teleportSpeed, fovSetting, 100), .5f * Time.deltaTime);
            return;
        }

        if (OrbController.Instance.ChangingCube)
        {
            // The orb's speed is doubled before clamping and eased at the slower rate of .3 *
            // deltaTime.
            float orbSpeed = OrbController.Instance.GetOrbSpeed() * 2;
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, Mathf.Clamp(orbSpeed, fovSetting, 100), .3f * Time.deltaTime);
            return;
        }

        // With no travel, the view settles back to fovSetting.
        Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, fovSetting, .5f * Time.deltaTime);
    }

    /// <summary>
    /// Measures 1.5 times the distance from the rig to the focused cube: the swap cube when
    /// SwapActive, otherwise the teleport cube. It keeps the larger of that and the stored
    /// followSpeed and returns it clamped to 10 through 90. Example: a distance of 20 stores and
    /// returns 30; if the gap then shrinks to 10, 15 is below 30 so 30 is still returned. A
    /// distance of 4 gives 6, returned as 10; a distance of 100 stores 150 but returns 90.
    /// </summary>
    private float GetFollowSpeed()
    {
        if (SwapActive)
        {
            if (Vector3.Distance(this.transform.position, CubeVisualsController.Instance.cubeMap[CubeSwap.Instance.swapCubeInFocus].transform.position) * 1.5f < followSpeed)
            {
                return Mathf.Clamp(followSpeed, 10, 90);
            }
            followSpeed = Vector3.Distance(this.transform.position, CubeVisualsController.Instance.cubeMap[CubeSwap.Instance.swapCubeInFocus].transform.position) * 1.5f;
            return Mathf.Clamp(followSpeed, 10, 90);
        }

        if (Vector3.Distance(this.transform.position, CubeVisualsController.Instance.cubeMap[Teleport.Instance.teleportCubeInFocus].transform.position) * 1.5f < followSpeed)
        {
            return Mathf.Clamp(followSpeed, 10, 90);
        }
        followSpeed = Vector3.Distance(this.transform.position, CubeVisualsController.Instance.cubeMap[Teleport.Instance.teleportCubeInFocus].transform.position) * 1.5f;
        return Mathf.Clamp(followSpeed, 10, 90);
    }

    //This method takes the current CamDirection value and rotates the camera
    //to the correct transform.
    private void RotateCamera()
    {
        // The enum value is used directly as the index, so rotationTransforms needs an entry for
        // each Direction value; indices 4 and 5 are used separately by MoveCameraView for the two
        // view presets.
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation,
            rotationTransforms[(int)CamDirection].rotation, 4 * Time.deltaTime);
    }

    //Manages the camera's perspective from top down to isometric.
    public void ChangeCameraView()
    {
        // A rig height above 90 is read as being in the raised preset, so the call moves to preset
        // 4, which lowers yMultiplier toward 0; otherwise it moves to preset 5, which raises
        // yMultiplier toward 100.
        if (!changingCameraView)
        {
            changingCameraView = true;
            if (this.transform.position.y > 90)
            {
                StartCoroutine(MoveCameraView(4));
            }
            else
            {
                StartCoroutine(MoveCameraView(5));
            }
        }
    }

    private IEnumerator MoveCameraView(int index)
    {
        Transform camTrans = Camera.main.transform;

        // Runs once per frame until the main camera's local rotation matches the preset's, using
        // Unity's approximate quaternion equality. Preset 5 turns at 4 * deltaTime and preset 4 at
        // 2 * deltaTime. Local position always eases at 5 * deltaTime and may still be short of
        // the preset when the loop stops.
        while (camTrans.localRotation != rotationTransforms[index].localRotation)
        {
            if (index == 5)
            {
                yMultiplier = Mathf.Lerp(yMultiplier, 100, 4 * Time.deltaTime);
                camTrans.localRotation = Quaternion.Slerp(camTrans.localRotation, rotationTransforms[index].localRotation, 4 * Time.deltaTime);
            } else
            {
                yMultiplier = Mathf.Lerp(yMultiplier, 0, 4 * Time.deltaTime);
                camTrans.localRotation = Quaternion.Slerp(camTrans.localRotation, rotationTransforms[index].localRotation, 2 * Time.deltaTime);
            }
            camTrans.localPosition = Vector3.Lerp(camTrans.localPosition, rotationTransforms[index].localPosition, 5 * Time.deltaTime);
            yield return null;
        }
        // Clearing the guard lets the next ChangeCameraView call start a new transition.
        changingCameraView = false;
    }

    public void MoveCameraForTeleport(Vector3 pos)
    {
        // Snaps the rig with no easing; the next Follow call resumes lerping from this position.
        this.transform.position = pos;
    }

    public void TriggerTileCheckWithCameraCB()
    {
        // Raises the direction callbacks without changing CamDirection, so listeners receive the
        // unchanged direction again.
        falseTrigger = true;
        if (cbCamDirectionChanged != null)
        {
            cbCamDirectionChanged(CubeController.Instance.Cubes, CamDirection);
        }
    }

    public void TriggerTileCheckAfterButtonDepress()
    {
        StartCoroutine(TriggerTileCheck());
    }

    private IEnumerator TriggerTileCheck()
    {
        // Polls CheckingTiles once per frame and raises the callbacks only after it reads false.
        while (TileDistanceController.Instance.CheckingTiles)
        {
            yield return null;
        }
        falseTrigger = true;
        if (cbCamDirectionChanged != null)
        {
            cbCamDirectionChanged(CubeController.Instance.Cubes, CamDirection);
        }
    }

    public void RegisterCamDirectionChanged(System.Action<List<Cube>, Direction> callback)
    {
        // Delegates combine with +=, so registering the same callback twice makes it run twice per
        // change, and each unregister removes one copy.
        cbCamDirectionChanged += callback;
    }

    public void UnregisterCamDirectionChanged(System.Action<List<Cube>, Direction> callback)
    {
        cbCamDirectionChanged -= callback;
    }
}
