/*
 * Tracks which of the stage's cubes the player controls and which cube colours are unlocked or
 * active. OnEnable reads the unlock flags from Prefs into CanUseCubeType, and the CurrentCube
 * setter relies on CubeVisualsController's cube map to find each cube's object. Switching control
 * either cycles through Cubes or jumps to the white cube. Both paths cancel any pending swap
 * countdown on the cube being left, fire the camera's tile-check callbacks and point the audio
 * source at the new cube. SwitchCubeControl also notifies the registered swap and control-change
 * listeners.
 */
using System.Collections.Generic;
using UnityEngine;

/*      The job of CubeController is to manage the cubes in the stage - 
        which of the cubes is the current cube, handling all of the camera update related
        things when the players switches cube controls, and controls the visual aspect of the 
        cubes. 
 */
public class CubeController : MonoBehaviour
{
    public static CubeController Instance { get; protected set; }
    /// <summary>
    /// Unlock flags per colour, with five slots filled in OnEnable in the order Blue, Green,
    /// Yellow, Pink, Red; KillFakeCube sets a slot back to true when a cube of that colour falls
    /// away.
    /// </summary>
    public bool[] CanUseCubeType { get; set; }
    public bool CanUseRedCube { get; set; }
    /// <summary>
    /// Five slots in the same colour order, set true when a cube of that colour is placed or faked
    /// in and false when it falls away; CubeVisualsController indexes it by the CubeType value
    /// minus one.
    /// </summary>
    public bool[] CubeActive { get; set; }
    private Cube currentCube;
    private GameObject[] cubeGOs;
    public List<Cube> Cubes;
    /// <summary>
    /// Defaults to 5; nothing in this class reads it.
    /// </summary>
    private int greenPathCount = 5;
    public int GreenPathCount
    {
        get { return greenPathCount; }
        set { greenPathCount = value; }
    }

    [SerializeField]
    private Color[] offEmissionColors;

    private Level level { get { return LevelController.Instance.Level; } }
    public List<Tile> GreenPathTiles { get; set; }
    public Cube CurrentCube
    {
        get
        {
            return currentCube;
        }
        set
        {
            // Before control moves, the outgoing cube's emission is set to its type's off colour.
            // Unity's renderer.material gives this renderer its own material instance, so other
            // cubes sharing the material are untouched. Assigning the same cube again still turns
            // its emission off. The new value must be mapped in cubeMap, since
            // SetCurrentCubeGameObject looks it up and a null or unmapped cube throws.
            if (currentCube != null)
            {
                Material m = CubeVisualsController.Instance.cubeMap[currentCube].GetComponent<Renderer>().material;
                m.EnableKeyword("_EMISSION");
                m.SetColor("_EmissionColor", offEmissionColors[(int)currentCube.CubeType]);
            }
            currentCube = value;
            CubeVisualsController.Instance.SetCurrentCubeGameObject(CurrentCube);
        }
    }

    private System.Action<bool> cbSwap;
    private System.Action<int, CubeType> cbControlChange;

    private void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("Trying to assign CubeController Instance when there already is one.");
            return;
        }
        Instance = this;
        CanUseCubeType = new bool[5];
        CubeActive = new bool[5];
        Cubes = new List<Cube>();
        GreenPathTiles = new List<Tile>();

        if (Prefs.GetInt("Blue_Cube") == 1)
        {
            CanUseCubeType[0] = true;
        }

        if (Prefs.GetInt("Green_Cube") == 1)
        {
            CanUseCubeType[1] = true;
        }

        if (Prefs.GetInt("Yellow_Cube") == 1)
        {
            CanUseCubeType[2] = true;
        }

        if (Prefs.GetInt("Pink_Cube") == 1)
        {
            CanUseCubeType[3] = true;
        }

        if (Prefs.GetInt("Red_Cube") == 1)
        {
            CanUseCubeType[4] = true;
        }
    }

    public void SwitchCubeControl()
    {
        PersoClient.Instance.OnCubeChanged();
        // OrbController is flagged as changing cube, which makes CameraController's ZoomLevel
        // widen the view for the orb's trip.
        OrbController.Instance.ChangingCube = true;
        // Finds the current cube in Cubes and hands control to the next one, wrapping from the
        // last to the first. Example: with three cubes and control on index 2, control passes to
        // index 0; on index 0 it passes to 1. If the current cube is not in the list, nothing
        // changes but the listeners below are still invoked.
        for(int i = 0; i < Cubes.Count; i++)
        {
            if(Cubes[i] == CurrentCube)
            {
                if(i == Cubes.Count - 1)
                {
                    if(CubeSwap.Instance.swapCubeInFocus != null)
                    {
                        // Any pending swap countdown is cancelled on the cube being left, before
                        // CurrentCube is reassigned.
                        CubeSwap.Instance.CancelCountdown(CurrentCube);
                    }
                    CurrentCube = Cubes[0];
                    CubeVisualsController.Instance.SetCurrentCubeGameObject(Cubes[0]);
                    // Raises the camera's direction callbacks for the new cube, then points the
                    // audio controller at that cube's AudioSource.
                    CameraController.Instance.TriggerTileCheckWithCameraCB();
                    AudioController.Instance.cubeSource = CubeVisualsController.Instance.cubeMap[CurrentCube].GetComponent<AudioSource>();
                    break;
                }
                else
                {
                    if (CubeSwap.Instance.swapCubeInFocus != null)
                    {
                        CubeSwap.Instance.CancelCountdown(CurrentCube);
                    }
                    CurrentCube = Cubes[i + 1];
                    CubeVisualsController.Instance.SetCurrentCubeGameObject(Cubes[i + 1]);
                    CameraController.Instance.TriggerTileCheckWithCameraCB();
                    AudioController.Instance.cubeSource = CubeVisualsController.Instance.cubeMap[CurrentCube].GetComponent<AudioSource>();
                    break;
                }
            } 
        }
        // cbSwap always receives true here; cbControlChange receives the new cube's zone index and
        // type.
        if(cbSwap != null)
        {
            cbSwap(true);
        }

        if (cbControlChange != null)
        {
            cbControlChange(CurrentCube.ZoneIndex, CurrentCube.CubeType);
        }
    }

    public void SwitchToWhite()
    {
        // Returns control to the first White cube in Cubes. When the current cube is already
        // White, or no White cube exists, CurrentCube stays as it is while the visual, camera and
        // audio refresh below still run. Unlike SwitchCubeControl, no swap or control-change
        // listeners are called.
        OrbController.Instance.ChangingCube = true;
        Cube whiteCube = null;

        if (CurrentCube.CubeType != CubeType.White)
        {
            //The start piece is found out here.
            for(int i = 0; i < Cubes.Count; i++)
            {
                if(Cubes[i].CubeType == CubeType.White)
                {
                    whiteCube = Cubes[i];
                    break;
                }
            }
        }

        if (CubeSwap.Instance.swapCubeInFocus != null)
        {
            CubeSwap.Instance.CancelCountdown(CurrentCube);
        }

        //If white is the current cube, this won't be hit. Its because current cube is already the start piece.
        if(whiteCube != null)
        {
            CurrentCube = whiteCube;
        }

        CubeVisualsController.Instance.SetCurrentCubeGameObject(CurrentCube);
        CameraController.Instance.TriggerTileCheckWithCameraCB();
        AudioController.Instance.cubeSource = CubeVisualsController.Instance.cubeMap[CurrentCube].GetComponent<AudioSource>();
    }

    public void RegisterControlSwappedCallback(System.Action<bool> callback)
    {
        // Callbacks combine with +=, so each registration adds one more invocation.
        cbSwap += callback;
    }

    public void UnregisterControlSwappedCallback(System.Action<bool> callback)
    {
        cbSwap -= callback;
    }

    public void RegisterControlChangedCallback(System.Action<int, CubeType> callback)
    {
        cbControlChange += callback;
    }

    public void UnregisterControlChangedCallback(System.Action<int, CubeType> callback)
    {
        cbControlChange -= callback;
    }
}
