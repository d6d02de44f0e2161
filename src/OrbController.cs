/*
 * Moves the orb into the current cube's visual whenever ChangingCube is set, then recolours the
 * orb and that cube by cube type. Setting ChangingCube also records the orb's position in oldPos.
 * While the flag is on, Update parents the orb to the cube's transform and slides its local
 * position to zero at the speed GetOrbSpeed eases toward. On arrival it sets particle, light and
 * emission colours, starts the light fade and the trail shrink, and lets the cube move again.
 * GetOrbSpeed is public, and each call also advances the stored speed. If the orb ever has no
 * parent, Update snaps it back onto the current cube.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;

public class OrbController : MonoBehaviour
{
    public static OrbController Instance { get; protected set; }
    private CubeVisualsController cubeVisuals { get { return CubeVisualsController.Instance; } }
    private bool lerpPosition;

    private Cube currentCube { get { return CubeController.Instance.CurrentCube; } }
    public bool ChangingCube { get { return changingCube; } set { changingCube = value; oldPos = this.transform.position; } }
    private bool changingCube;
    private Vector3 oldPos;
    [SerializeField]
    private Color[] orbColors;
    [SerializeField]
    private Color[] onEmissionColors;
    private GameObject childOrb;

    public List<InstalledObject> followingRelics;

    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- OrbController -- You cannot have two of these");
            return;
        }
        Instance = this;
        childOrb = transform.FindChild("Orb_2").gameObject;
    } 

    void Start()
    {
    }

    private float speed = 9f;

    bool havePath;

    void CreatePath()
    {
        havePath = true;
        // Tweens the orb along the points from PathVectors over 4 seconds on a Catmull-Rom curve
        // in full 3D, with path resolution 10 and a blue gizmo colour.
        transform.DOPath(PathVectors(), 4, PathType.CatmullRom, PathMode.Full3D, 10, Color.blue);
    }

    Vector3[] PathVectors()
    {
        List<Vector3> pathVectors = new List<Vector3>();

        Transform cubeTrans = cubeVisuals.cubeMap[currentCube].transform;

        RaycastHit hit;
        Ray ray = new Ray(transform.position, cubeTrans.position - transform.position);
        // The three points are added only if the ray hits the cube's own collider within 20 units;
        // otherwise the path is empty.
        if (Physics.Raycast(ray, out hit, 20) && hit.collider.transform == cubeTrans)
        {
            // hit.normal is unit length, so the path starts one unit from the orb against the
            // surface normal, passes one unit outside the cube's centre along that normal, and
            // ends at the centre.
            pathVectors.Add(transform.position - hit.normal);
            pathVectors.Add(cubeTrans.position + hit.normal);
            pathVectors.Add(cubeTrans.position);
        }
        return pathVectors.ToArray();
    }

    void Update()
    {
        if (ChangingCube)
        {
            childOrb.SetActive(false);
            currentCube.CanMove = false;
            // Cancels a pending trail shrink from an earlier arrival so the orb keeps its long
            // world-space trail while it travels.
            StopCoroutine("RemoveTrail");

            ParticleSystem ps = GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = ps.main;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.maxParticles = 5000;

            transform.SetParent(cubeVisuals.cubeMap[currentCube].transform);

            // MoveTowards lands exactly on local zero, so this world-position test eventually
            // fails and the arrival branch runs.
            if (transform.position != cubeVisuals.cubeMap[currentCube].transform.position)
            {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, Vector3.zero, GetOrbSpeed() * Time.deltaTime);
            }
            else
            {
                transform.localScale = Vector3.one;
                // orbColors and onEmissionColors are indexed by the CubeType value, so each needs
                // an entry for every cube type used.
                main.startColor = orbColors[(int)currentCube.CubeType];
                Material mat = cubeVisuals.cubeMap[currentCube].GetComponent<Renderer>().material;
                mat.EnableKeyword("_EMISSION");
                mat.SetColor("_EmissionColor", onEmissionColors[(int)currentCube.CubeType]);
                // Stops any running fade first so two coroutines do not pull the light toward
                // different colours.
                StopCoroutine("ChangeOrbLightColor");
                StartCoroutine("ChangeOrbLightColor", orbColors[(int)currentCube.CubeType]);
                StartCoroutine("RemoveTrail");
                // Resets the speed for the next change; GetOrbSpeed eases up from this value.
                speed = 9;
                currentCube.CanMove = true;
                ChangingCube = false;
            }
        }
        if (transform.parent == null)
        {
            transform.position = cubeVisuals.cubeMap[currentCube].transform.position;
            transform.SetParent(cubeVisuals.cubeMap[currentCube].transform);
        }
    }

    IEnumerator ChangeOrbLightColor(Color newColor)
    {
        // Each frame closes 6 × deltaTime of the remaining gap, about 10% at 60 fps. The loop runs
        // until the colour compares equal to the target.
        while (GetComponent<Light>().color != newColor)
        {
            GetComponent<Light>().color = Color.Lerp(GetComponent<Light>().color, newColor, 6 * Time.deltaTime);
            yield return null;
        }
    }

    public float GetOrbSpeed()
    {
        // Target speed is 1.5 × distance, clamped to 9–90. For example, 4 units gives 6, which is
        // raised to 9, and 100 units gives 150, which is capped at 90. The stored speed then moves
        // deltaTime of the way toward that target. At 60 fps, going from 9 toward 90 yields about
        // 10.35. Because the result is written back to speed, every call in a frame advances it
        // again.
        float dist = Vector3.Distance(transform.position, cubeVisuals.cubeMap[currentCube].transform.position);
        float speedMod = dist * 1.5f;
        return speed = Mathf.Lerp(speed, Mathf.Clamp(speedMod, 9, 90), 1 * Time.deltaTime);
    }

    IEnumerator RemoveTrail()
    {
        childOrb.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        ParticleSystem ps = GetComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps.main;
        main.simulationSpace = ParticleSystemSimulationSpace.Local;
        main.maxParticles = 20;
    }
    public void ResetOrbToWhite()
    {
        // Sets only the particle start colour and the light to the White entry. It leaves the cube
        // emission and any running light fade untouched.
        ParticleSystem ps = GetComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps.main;
        main.startColor = orbColors[(int)CubeType.White];
        GetComponent<Light>().color = orbColors[(int)CubeType.White];
    }
}
